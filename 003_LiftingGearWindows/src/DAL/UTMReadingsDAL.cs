/*
 * Keeps a local SQLite table of UTM readings and moves it to and from a web API, using the same
 * steps as the structure data. Local writes fill in audit fields and set the IsUpdated and
 * IsDeleted flags, and Count(true) uses them to find rows still to send. Sync posts the readings,
 * stores each accepted server id in ReadingId and clears IsNew. SyncDelete removes local rows
 * after the server accepts the delete. GetReadingByPanelId reads one reading for a panel and
 * report and maps its columns by hand. GetMaxReadingId returns the highest server reading id
 * stored locally.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class UTMReadingsDAL
    {
        /// <summary>
        /// Used by the helper calls only; IsExists, Count, Sync and the other raw SQL strings name
        /// UTMReadings directly.
        /// </summary>
        const string TABLE_NAME = "UTMReadings";

        /// <summary>
        /// Fills missing audit fields on the caller's objects, then bulk-inserts the whole list.
        /// Returns the helper's result, or 0 after logging an exception. It keeps an existing
        /// ModifiedOn and does not set IsUpdated.
        /// </summary>
        public int BulkInsertUpdate(List<UTMReadingModel> list)
        {
            var result = 0;
            try
            {
                foreach (var item in list)
                {
                    item.ModifiedBy = item.ModifiedBy != null ? item.ModifiedBy : GetLoginParameter.UserId;
                    if (item.ModifiedOn == null)
                    {
                        item.ModifiedOn = DateTime.Now.ToString();
                    }
                    // SyncId defaults to LocalReadingId as text, which gives "0" for an item that
                    // has not been stored yet.
                    item.SyncId = item.SyncId != null ? item.SyncId : item.LocalReadingId.ToString();

                    if (item.CreatedOn == null)
                    {
                        item.CreatedOn = DateTime.Now.ToString();
                    }
                    item.CreatedBy = item.CreatedBy != null ? item.CreatedBy : GetLoginParameter.UserId;
                }
                result = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "UTMReadingsUTMReadingsDAL.BulkInsertUpdate()");
            }
            return result;
        }

        /// <summary>
        /// A positive LocalReadingId updates the row; otherwise the model is inserted and gets the
        /// generated id. Returns 1 on success and 0 on failure or after a logged exception.
        /// </summary>
        public int InsertUpdate(UTMReadingModel model)
        {
            var result = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now.ToString();
                model.SyncId = model.SyncId != null ? model.SyncId : model.LocalReadingId.ToString();
                // Marks the row as pending, so Count(true) counts it until it is synced.
                model.IsUpdated = 1;

                var found = SQLite.Exists(TABLE_NAME, model.LocalReadingId);

                if (model.LocalReadingId > 0)
                {
                    var exc = SQLite.Update(TABLE_NAME, model);
                    // The update counts as a success whenever the helper returns a non-null value.
                    if (exc != null) result++;
                }
                else
                {
                    // Created fields are filled only when inserting, so updates keep the original
                    // creator and time.
                    model.CreatedOn = DateTime.Now.ToString();
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    model.LocalReadingId = SQLite.Insert<UTMReadingModel>(TABLE_NAME, model, returnInsertedId: true);
                    result = model.LocalReadingId > 0 ? result + 1 : result;
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "UTMReadingsUTMReadingsDAL.InsertUpdate()");
            }
            return result;
        }

        /// <summary>
        /// Has no try/catch, so any failure reaches the caller.
        /// </summary>
        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// Soft delete: the row is kept with IsDeleted and IsUpdated set to 1 until SyncDelete
        /// removes it after the server accepts the delete.
        /// </summary>
        public int Delete(UTMReadingModel model)
        {
            model.IsDeleted = 1;
            var result = InsertUpdate(model);
            return result;
        }

        /// <summary>
        /// The optional model goes straight to SQLite.GetAll; an exception leaves the result as an
        /// empty list.
        /// </summary>
        public List<UTMReadingModel> Get(UTMReadingModel model = null)
        {
            var list = new List<UTMReadingModel>();
            try
            {
                list = SQLite.GetAll<UTMReadingModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "UTMReadingsUTMReadingsDAL.Get()");
            }
            return list;
        }

        /// <summary>
        /// Counts UTMReadings rows whose StructureName column equals the given text, with single
        /// quotes doubled so the text stays one SQL literal.
        /// </summary>
        public bool IsExists(string StructureName)
        {
            var result = 0;
            try
            {
                string query = "SELECT COUNT(*) FROM UTMReadings WHERE StructureName = '" + StructureName?.Replace("'", "''") + "' ";
                var exc = SQLite.RunQuery(query, true);
                if (exc != null) result = Convert.ToInt32(exc);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "UTMReadingsStructuresDAL.Get()");
            }
            // Any non-zero count gives true.
            return Convert.ToBoolean(result);
        }

        public int Count(bool unSync)
        {
            var result = 0;
            try
            {
                string query = "SELECT COUNT(*) FROM UTMReadings";
                // Pending rows have no SyncId, or are flagged as updated or deleted.
                if (unSync) query = "SELECT COUNT(*) FROM UTMReadings WHERE SyncId IS NULL OR ISUPDATED = 1 OR ISDELETED = 1";
                var exc = SQLite.RunQuery(query, true);
                if (exc != null) result = Convert.ToInt32(exc);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "UTMReadingsUTMReadingsDAL.Get()");
            }
            return result;
        }

        /// <summary>
        /// The query-parameter dictionary is empty, so the GET carries no filter. On failure an
        /// empty response with a non-null UTMReadingList is returned.
        /// </summary>
        public BulkUTMReadingsListResponse Fetch()
        {
            var response = new BulkUTMReadingsListResponse { UTMReadingList = new List<BulkUTMReadingResponse>() };
            try
            {
                var queryParams = new Dictionary<string, object>();
                var resp = ApiHelper.Execute<BulkUTMReadingsListResponse>("api/UTMItemInspections/getUTMReadings", Method.GET, "", queryParams);

                if (resp.Success)
                {
                    response = resp;
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "UTMReadingsUTMReadingsDAL.Fetch()");
            }
            return response;
        }

        /// <summary>
        /// Returns the number of results the server accepted, or -1 if anything throws. Updates
        /// applied before the throw are kept.
        /// </summary>
        public int Sync(List<UTMReadingModel> list, bool showLog = false)
        {
            var result = 0;
            try
            {
                var copy = CommonMethods.CopyToList<UTMReadingModel>(list);

                foreach (var item in copy)
                {
                    // SyncId is always replaced with LocalReadingId as text in the payload. For
                    // example, local reading 7 is sent as "7", and the update after success finds
                    // it again through LocalReadingId = "7".
                    item.SyncId = item.LocalReadingId.ToString();
                    if (item.IsNew == true)
                    {
                        // Rows flagged IsNew are sent with ReadingId 0; the server id comes back
                        // as EntityId.
                        item.ReadingId = 0;
                    }
                }

                var dict = new Dictionary<string, object>();
                dict.Add("UTMReadingList", copy);
                // The body is a JSON object whose UTMReadingList key holds the rows.
                string json = JsonConvert.SerializeObject(dict);

                var response = ApiHelper.Execute<List<SyncResult>>("/api/UTMItemInspections/saveUTMReadings", Method.POST, json);
                foreach (var item in response)
                {
                    if (item.ErrorOccured)
                    {
                        // The message box is shown only with showLog; the failed result is always
                        // kept through Save.
                        if (showLog)
                        {
                            MessageBox.Show(item.ErrorMessage);
                        }
                        item.Save();
                    }
                    else
                    {
                        result++;
                        var allSyncResult = new SyncResult().GetAll();
                        // Removes only the stored result that has both this SyncId and this
                        // EntityName; entries for other entities with the same SyncId stay.
                        allSyncResult = allSyncResult.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(allSyncResult);

                        // Stores the server id in the ReadingId column of the row that this SyncId
                        // identifies.
                        SQLite.UpdateSyncResult(TABLE_NAME, "ReadingId", item.EntityId, item.SyncId);
                        // Clearing IsNew keeps a later Sync from sending this row's ReadingId as
                        // 0.
                        string Query = "UPDATE UTMReadings SET IsNew = 0 WHERE LocalReadingId = @SyncId";
                        var QResult = ExecuteNonQuery(Query, new SQLiteParameter("@SyncId", item.SyncId));
                    }
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "UTMReadingsUTMReadingsDAL.Sync()");
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Posts the items under the key Ids. Each accepted result deletes the local row whose
        /// ReadingId equals the returned EntityId.
        /// </summary>
        public int SyncDelete(List<DeletedItem> list)
        {
            var result = 0;
            try
            {
                var dict = new Dictionary<string, object>();
                dict.Add("Ids", list);
                string json = JsonConvert.SerializeObject(dict);

                var response = ApiHelper.Execute<List<SyncResult>>("/api/UTMItemInspections/deleteUTMReadings", Method.POST, json);
                foreach (var item in response)
                {
                    if (item.ErrorOccured)
                        item.Save();
                    else
                    {
                        result++;
                        var allSyncResult = new SyncResult().GetAll();
                        allSyncResult = allSyncResult.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(allSyncResult);

                        string Query = "DELETE FROM  UTMReadings where ReadingId = @EntityId;";
                        var QResult = ExecuteNonQuery(Query, new SQLiteParameter("@EntityId", item.EntityId));
                    }
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "UTMReadingsUTMInspectionDAL.Sync()");
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// ReportId defaults to 0, so a call without it matches only rows whose ReportId is 0, not
        /// rows for any report. With no ORDER BY, LIMIT 1 gives no set choice among several
        /// matches.
        /// </summary>
        public UTMReadingModel GetReadingByPanelId(int panelId, int ReportId = 0)
        {
            string query = "SELECT * FROM UTMReadings WHERE PanelId = @PanelId and ReportId = @ReportId  LIMIT 1";

            List<SQLiteParameter> parameters = new List<SQLiteParameter>()
    {
        new SQLiteParameter("@PanelId", panelId),
        new SQLiteParameter("@ReportId", ReportId)
    };
            // The parameters are bound by name, so panelId and ReportId never become part of the
            // SQL text.
            var Result = SQLiteHelper.ExecuteTable(query, false, parameters, Connections.GetSqliteConnection());

            // Null readings stay null and other null columns are read as 0; SyncId and Status come
            // back as empty text when they are DBNull. Returns null when no row matches.
            if (Result.Rows.Count > 0)
            {
                var row = Result.Rows[0];
                // Every column named below must exist in the result, because DataRow throws
                // ArgumentException for an unknown column name and this method has no catch.
                UTMReadingModel utmReading = new UTMReadingModel
                {
                    LocalReadingId = row["LocalReadingId"] != DBNull.Value ? Convert.ToInt32(row["LocalReadingId"]) : 0,
                    ReadingId = row["ReadingId"] != DBNull.Value ? Convert.ToInt32(row["ReadingId"]) : 0,
                    PanelId = row["PanelId"] != DBNull.Value ? Convert.ToInt32(row["PanelId"]) : 0,
                    ReportId = row["ReportId"] != DBNull.Value ? Convert.ToInt32(row["ReportId"]) : 0,
                    Thickness1 = row["Thickness1"] != DBNull.Value ? Convert.ToDecimal(row["Thickness1"]) : (decimal?)null,
                    Thickness2 = row["Thickness2"] != DBNull.Value ? Convert.ToDecimal(row["Thickness2"]) : (decimal?)null,
                    Thickness3 = row["Thickness3"] != DBNull.Value ? Convert.ToDecimal(row["Thickness3"]) : (decimal?)null,
                    Thickness4 = row["Thickness4"] != DBNull.Value ? Convert.ToDecimal(row["Thickness4"]) : (decimal?)null,
                    Thickness5 = row["Thickness5"] != DBNull.Value ? Convert.ToDecimal(row["Thickness5"]) : (decimal?)null,
                    Thickness6 = row["Thickness6"] != DBNull.Value ? Convert.ToDecimal(row["Thickness6"]) : (decimal?)null,
                    Thickness7 = row["Thickness7"] != DBNull.Value ? Convert.ToDecimal(row["Thickness7"]) : (decimal?)null,
                    Thickness8 = row["Thickness8"] != DBNull.Value ? Convert.ToDecimal(row["Thickness8"]) : (decimal?)null,
                    Thickness9 = row["Thickness9"] != DBNull.Value ? Convert.ToDecimal(row["Thickness9"]) : (decimal?)null,
                    Thickness10 = row["Thickness10"] != DBNull.Value ? Convert.ToDecimal(row["Thickness10"]) : (decimal?)null,
                    SyncId = row["SyncId"]?.ToString(),
                    LimitThickness = row["LimitThickness"] != DBNull.Value ? Convert.ToDecimal(row["LimitThickness"]) : 0,
                    AverageThickness = row["AverageThickness"] != DBNull.Value ? Convert.ToDecimal(row["AverageThickness"]) : 0,
                    AverageWastagePercent = row["AverageWastagePercent"] != DBNull.Value ? Convert.ToDecimal(row["AverageWastagePercent"]) : 0,
                    CorrosionAllowancePercent = row["CorrosionAllowancePercent"] != DBNull.Value ? Convert.ToDecimal(row["CorrosionAllowancePercent"]) : 0,
                    Status = row["Status"]?.ToString()
                };

                return utmReading;
            }
            else
                return null;
        }

        public int GetMaxReadingId()
        {
            // MAX returns NULL on an empty table, and the DBNull check below turns that into 0.
            string query = "SELECT MAX(ReadingId) FROM UTMReadings";
            var exc = SQLiteHelper.ExecuteScalar(query, false, Connections.GetSqliteConnection());
            return exc != DBNull.Value ? Convert.ToInt32(exc) : 0;
        }

        /// <summary>
        /// Opens a new connection for each statement and returns the affected row count. Exceptions
        /// go to the calling Sync or SyncDelete, which catches them and returns -1.
        /// </summary>
        private static int ExecuteNonQuery(string query, params SQLiteParameter[] parameters)
        {
            using (var connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                connection.Open();
                using (var command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddRange(parameters);
                    return command.ExecuteNonQuery();
                }
            }
        }


    }
}
