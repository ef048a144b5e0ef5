/*
 * Keeps UTM item inspections in the local SQLite table UTM_Item_Inspections and exchanges them
 * with the server API. Local writes go through InsertUpdate, which stamps audit fields, sets
 * IsUpdated and a fixed SubcategoryId, and then updates or inserts depending on UTMId. Delete
 * reuses InsertUpdate after setting IsDeleted, so a local delete is a flagged update that
 * Count(true) then counts as pending. Sync posts rows and, for each accepted result, drops the
 * matching stored SyncResult entries and records the server id locally. SyncDelete does the same
 * for deletions but removes the local row. Most methods log exceptions and return 0, null or an
 * empty list, while the two sync methods return -1.
 */
using ApiManager.Requests;
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class UTMInspectionDAL
    {
        private const string TABLE_NAME = "UTM_Item_Inspections";

        /// <summary>
        /// Fills a missing ModifiedBy or CreatedBy with the logged-in user before one bulk insert.
        /// Returns what BulkInsert reports, or 0 when an exception, such as one from a null list,
        /// is logged.
        /// </summary>
        public int BulkInsertUpdate(List<UTMInspectionModel> list)
        {
            int success = 0;
            try
            {
                foreach (var item in list)
                {
                    item.ModifiedBy = item.ModifiedBy != null ? item.ModifiedBy : GetLoginParameter.UserId;
                    // Only a null SyncId is replaced, so an empty string is kept. For example,
                    // UTMId 17 with no SyncId gets "17".
                    item.SyncId = item.SyncId != null ? item.SyncId : item.UTMId.ToString();
                    item.CreatedBy = item.CreatedBy != null ? item.CreatedBy : GetLoginParameter.UserId;
                }

                success = SQLite.BulkInsert<UTMInspectionModel>(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                var c = ex.Message;
                CommonMethods.LogError(c, $"UTM_Item_InspectionsUTMInspectionDAL.BulkInsertUpdate()");
            }
            return success;
        }

        /// <summary>
        /// Returns 1 on a successful update or insert, else 0. ModifiedOn is always reset to now
        /// and IsUpdated to 1, which marks the row for upload.
        /// </summary>
        public int InsertUpdate(UTMInspectionModel model)
        {
            int success = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                model.SyncId = model.SyncId != null ? model.SyncId : model.UTMId.ToString();
                model.IsUpdated = 1;
                // Any SubcategoryId the caller set is overwritten with this fixed value.
                model.SubcategoryId = 63;

                bool isExists = SQLite.Exists(TABLE_NAME, model.UTMId);
                // A positive UTMId is treated as an existing row to update. Otherwise a new row is
                // inserted with creation fields filled.
                if (model.UTMId > 0)
                {
                    var res = SQLite.Update(TABLE_NAME, model);
                    if (res != null) success++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    // The new id is stored on the model, so a later call with the same model
                    // updates that row instead of inserting again.
                    model.UTMId = SQLite.Insert(TABLE_NAME, model, true);
                    success = (model.UTMId > 0) ? success + 1 : success;
                }
            }
            catch (Exception ex)
            {
                var c = ex.Message;
                CommonMethods.LogError(c, $"UTM_Item_InspectionsUTMInspectionDAL.InsertUpdate()");
            }
            return success;
        }

        /// <summary>
        /// Empties the whole table and returns the count from ClearTable. Exceptions are not caught
        /// here.
        /// </summary>
        public int Clear()
        {
            var count = SQLite.ClearTable(TABLE_NAME);
            return count;
        }

        /// <summary>
        /// Soft delete: the row stays in the table with IsDeleted = 1 and IsUpdated = 1.
        /// </summary>
        public int Delete(UTMInspectionModel model)
        {
            model.IsDeleted = 1;
            return InsertUpdate(model);
        }

        /// <summary>
        /// The model is passed to GetAll as its filter argument. An empty list is returned after a
        /// logged exception.
        /// </summary>
        public List<UTMInspectionModel> Get(UTMInspectionModel model = null)
        {
            List<UTMInspectionModel> list = new List<UTMInspectionModel>();
            try
            {
                list = SQLite.GetAll<UTMInspectionModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                var c = ex.Message;
                CommonMethods.LogError(c, $"UTM_Item_InspectionsUTMInspectionDAL.Get()");
            }
            return list;
        }

        public UTMInspectionModel GetFirst(int subCategoryId)
        {
            try
            {
                // Picks the row with the smallest UTMId in the subcategory. Returns null when
                // there is none or on error.
                var data = SQLite.GetAll<UTMInspectionModel>(TABLE_NAME, $"SELECT * FROM UTM_Item_Inspections WHERE UTMId IN (SELECT MIN(UTMId) FROM UTM_Item_Inspections WHERE SubCategoryId = {subCategoryId})");
                if (data != null && data.Count > 0)
                    return data[0];
                else
                    return null;
            }
            catch (Exception ex)
            {
                var c = ex.Message;
                CommonMethods.LogError(c, $"UTM_Item_InspectionsUTMInspectionDAL.GetFirst()");
                return null;
            }
        }

        /// <summary>
        /// True when at least one row has this serial number in the subcategory. Quotes are doubled
        /// because the value is written into the SQL text, and a null serial is searched as empty.
        /// </summary>
        public bool IsExists(string serialNo, int subCategoryId)
        {
            int exists = 0;
            try
            {
                string escapedSerialNo = (serialNo ?? string.Empty).Replace("'", "''");
                string constr = $"SELECT COUNT(*) FROM UTM_Item_Inspections WHERE SerialNumber = '{escapedSerialNo}' AND SubCategoryId = {subCategoryId}";
                var res = SQLite.RunQuery(constr, true);
                if (res != null)
                    exists = Convert.ToInt32(res);
            }
            catch (Exception ex)
            {
                var c = ex.Message;
                CommonMethods.LogError(c, $"UTM_Item_InspectionsUTMInspectionDAL.Get()");
            }
            return Convert.ToBoolean(exists);
        }

        /// <summary>
        /// With unSync true, counts rows that have a null SyncId or an IsUpdated or IsDeleted flag
        /// set, which are the rows still to be sent. Otherwise counts every row.
        /// </summary>
        public int Count(bool unSync)
        {
            int count = 0;
            try
            {
                string constr = @"SELECT COUNT(*) FROM UTM_Item_Inspections";
                if (unSync)
                    constr = @"SELECT COUNT(*) FROM UTM_Item_Inspections WHERE SyncId IS NULL OR ISUPDATED = 1 OR ISDELETED = 1";
                var res = SQLite.RunQuery(constr, true);
                if (res != null)
                    count = Convert.ToInt32(res);
            }
            catch (Exception ex)
            {
                var c = ex.Message;
                CommonMethods.LogError(c, $"UTM_Item_InspectionsUTMInspectionDAL.Get()");
            }
            return count;
        }

        /// <summary>
        /// Reads only the first joined row. When several subcategories share this category type,
        /// the one returned depends on SQLite's row order, since there is no ORDER BY. Returns null
        /// when no row matches or on error.
        /// </summary>
        public CategoryModel GETCatIds(int CategoryTypeId)
        {
            CategoryModel data = null;
            try
            {
                using (var conn = new SQLiteConnection(Connections.GetSqliteConnection()))
                {
                    conn.Open();
                    string query = @"select sc.Id as SubCategoryId, cat.CategoryId 
                             from Category cat
                             INNER JOIN SubCategory sc on sc.CategoryId = cat.CategoryId
                             where cat.CategoryTypeId = @CategoryTypeId";

                    using (var cmd = new SQLiteCommand(query, conn))
                    {
                        cmd.Parameters.AddWithValue("@CategoryTypeId", CategoryTypeId);
                        using (var reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                data = new CategoryModel
                                {
                                    SubCategoryId = reader.GetInt32(reader.GetOrdinal("SubCategoryId")),
                                    CategoryId = reader.GetInt32(reader.GetOrdinal("CategoryId"))
                                };
                            }
                        }
                    }
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                var c = ex.Message;
                CommonMethods.LogError(c, $"UTM_Item_InspectionsUTMInspectionDAL.Get()");
            }
            return data;
        }

        #region API

        /// <summary>
        /// Starts from a response with an empty list. A failed, null or throwing call therefore
        /// still returns a usable object.
        /// </summary>
        public BulkUTMItemsListResponse Fetch(int rigId, int jobNo)
        {
            var resData = new BulkUTMItemsListResponse() { UTM_Item_InspectionsList = new List<BulkUTMItemResponse>() };
            try
            {
                var pars = new Dictionary<string, object>();
                pars.Add("rigId", rigId);
                pars.Add("jobNo", jobNo);

                var res = ApiHelper.Execute<BulkUTMItemsListResponse>("api/UTMItemInspections/getUTMItemInspections", RestSharp.Method.GET, "", pars);
                if (res.Success)
                {
                    resData = res;
                }
            }
            catch (Exception ex)
            {
                var c = ex.Message;
                CommonMethods.LogError(c, $"UTM_Item_InspectionsUTMInspectionDAL.Fetch()");
            }

            return resData;
        }

        /// <summary>
        /// Returns the number of accepted results, or -1 when the call or the handling of its
        /// results throws, for example on a null result.
        /// </summary>
        public int Sync(List<UTMInspectionModel> list, bool showLog = false)
        {
            int success = 0;
            try
            {
                var reqList = CommonMethods.CopyToList<UTMInspRequestModel>(list);
                foreach (var item in reqList)
                {
                    // A zero RigId or JobNo falls back to the current fetch parameters. For
                    // example, RigId 0 with FetchDataParam.rigId 5 is sent as 5. SyncId is always
                    // overwritten with the UTMId text.
                    item.RigId = item.RigId == 0 ? FetchDataParam.rigId : item.RigId;
                    item.JobNo = item.JobNo == 0 ? FetchDataParam.jobNo : item.JobNo;
                    item.SyncId = item.UTMId.ToString();
                    item.StandardId = item.StandardId == 0 ? 0 : item.StandardId;
                    item.SubcategoryId = 63;
                }

                var pars = new Dictionary<string, object>();
                pars.Add("UTMItemInspectionsList", reqList);
                var json = JsonConvert.SerializeObject(pars);

                var result = ApiHelper.Execute<List<SyncResult>>("/api/UTMItemInspections/saveUTMItemInspections", RestSharp.Method.POST, json);
                foreach (var item in result)
                {
                    // Failed results are saved, and the dialog appears only when showLog is set.
                    // For an accepted result, the stored results for this SyncId and EntityName are
                    // dropped.
                    if (item.ErrorOccured)
                    {
                        if (showLog)
                        {
                            MessageBox.Show(item.ErrorMessage);
                        }
                        item.Save();
                    }
                    else
                    {
                        success++;
                        var values = new SyncResult().GetAll();
                        // Keeps every stored result except those whose SyncId and EntityName both
                        // equal the accepted one.
                        values = values.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(values);
                        // Passes the server EntityId and the SyncId to UpdateSyncResult for the
                        // UTMInspectId column of this table.
                        SQLite.UpdateSyncResult(TABLE_NAME, "UTMInspectId", item.EntityId, item.SyncId);
                    }
                }
            }
            catch (Exception ex)
            {
                var c = ex.Message;
                CommonMethods.LogError(c, $"UTM_Item_InspectionsUTMInspectionDAL.Sync()");
                success = -1;
            }
            return success;
        }

        /// <summary>
        /// Posts the ids for deletion and returns the count of accepted results, or -1 on an
        /// exception. Failed results are saved without a dialog.
        /// </summary>
        public int SyncDelete(List<DeletedItem> list)
        {
            int success = 0;
            try
            {
                var pars = new Dictionary<string, object>();
                pars.Add("Ids", list);
                var json = JsonConvert.SerializeObject(pars);

                var result = ApiHelper.Execute<List<SyncResult>>("/api/UTMItemInspections/deleteUTMItemInspections", RestSharp.Method.POST, json);
                foreach (var item in result)
                {
                    if (item.ErrorOccured)
                        item.Save();
                    else
                    {
                        success++;
                        var values = new SyncResult().GetAll();
                        values = values.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(values);
                        // An accepted deletion removes the local row outright, matched by
                        // UTMInspectId against the returned EntityId. This differs from Delete,
                        // which only flags the row.
                        string query = "DELETE FROM  UTM_Item_Inspections where UTMInspectId = " + item.EntityId + ";";
                        var count = SQLiteHelper.ExecuteQuery(query, false, true, null);
                    }
                }
            }
            catch (Exception ex)
            {
                var c = ex.Message;
                CommonMethods.LogError(c, $"UTM_Item_InspectionsUTMInspectionDAL.Sync()");
                success = -1;
            }
            return success;
        }

        #endregion
    }
}
