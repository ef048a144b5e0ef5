/*
 * Keeps a local SQLite table of structures and moves it to and from a web API. Local writes fill
 * in audit fields and set the IsUpdated and IsDeleted flags, and Count(true) uses those flags to
 * find rows still waiting to be sent. Sync posts the rows and, for each result the server accepts,
 * stores the returned server id in Structures. It then copies that id into the UTMReports,
 * PanelGroups, Panels and ClassRules rows that point at the structure by LocalStructureId.
 * Rejected results are kept through SyncResult.Save, and accepted ones remove matching stored
 * SyncResult entries. SyncDelete removes local rows only after the server reports the delete as
 * done.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class StructuresDAL
    {
        /// <summary>
        /// Used by the helper calls only; IsExists, Count, Sync and the other raw SQL strings name
        /// Structures directly, so a rename must change both.
        /// </summary>
        const string TABLE_NAME = "Structures";

        /// <summary>
        /// Fills missing audit fields on the caller's objects, then passes the whole list to
        /// SQLite.BulkInsert. Returns the helper's result, or 0 after logging an exception. Unlike
        /// InsertUpdate, it keeps an existing ModifiedOn and does not set IsUpdated.
        /// </summary>
        public int BulkInsertUpdate(List<StructureModel> list)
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
                    // SyncId defaults to LocalStructureId as text, which is the key Sync later
                    // matches against LocalStructureId; an item whose LocalStructureId is 0 gets
                    // "0".
                    item.SyncId = item.SyncId != null ? item.SyncId : item.LocalStructureId.ToString();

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
                CommonMethods.LogError(message, "StructuresStructuresDAL.BulkInsertUpdate()");
            }
            return result;
        }

        /// <summary>
        /// A positive LocalStructureId means update, anything else means insert, and the generated
        /// id is written back onto the model. Returns 1 on success and 0 on failure or after a
        /// logged exception.
        /// </summary>
        public int InsertUpdate(StructureModel model)
        {
            var result = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now.ToString();
                // This runs before the insert, so a new model with no SyncId gets the text of its
                // current LocalStructureId (0), not the id the insert generates.
                model.SyncId = model.SyncId != null ? model.SyncId : model.LocalStructureId.ToString();
                // Marks the row as pending, so Count(true) counts it until a sync resets the flag.
                model.IsUpdated = 1;

                var found = SQLite.Exists(TABLE_NAME, model.LocalStructureId);

                if (model.LocalStructureId > 0)
                {
                    var exc = SQLite.Update(TABLE_NAME, model);
                    // The update counts as a success whenever the helper returns a non-null value.
                    if (exc != null) result++;
                }
                else
                {
                    // Created fields are set only on the insert path, so an update never
                    // overwrites who created the row or when.
                    model.CreatedOn = DateTime.Now.ToString();
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    model.LocalStructureId = SQLite.Insert<StructureModel>(TABLE_NAME, model, returnInsertedId: true);
                    result = model.LocalStructureId > 0 ? result + 1 : result;
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "StructuresUTMInspectionDAL.InsertUpdate()");
            }
            return result;
        }

        /// <summary>
        /// Has no try/catch, so unlike the other methods any failure reaches the caller.
        /// </summary>
        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// Soft delete: the row stays with IsDeleted and IsUpdated set to 1 and is counted as
        /// pending until SyncDelete removes it. The flag is set on the caller's model object.
        /// </summary>
        public int Delete(StructureModel model)
        {
            model.IsDeleted = 1;
            var result = InsertUpdate(model);
            return result;
        }

        /// <summary>
        /// The optional model goes straight to SQLite.GetAll; on an exception the empty list is
        /// returned.
        /// </summary>
        public List<StructureModel> Get(StructureModel model = null)
        {
            var list = new List<StructureModel>();
            try
            {
                list = SQLite.GetAll<StructureModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "StructuresUTMReportsDAL.Get()");
            }
            return list;
        }

        /// <summary>
        /// Doubling single quotes lets the name sit inside a SQL string literal. Returns true when
        /// at least one row has that exact StructureName.
        /// </summary>
        public bool IsExists(string StructureName)
        {
            var result = 0;
            try
            {
                string query = "SELECT COUNT(*) FROM Structures WHERE StructureName = '" + StructureName?.Replace("'", "''") + "' ";
                var exc = SQLite.RunQuery(query, true);
                if (exc != null) result = Convert.ToInt32(exc);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "StructuresStructuresDAL.Get()");
            }
            // Any non-zero count is true; for example, two rows with the same name give 2, which
            // gives true.
            return Convert.ToBoolean(result);
        }

        public int Count(bool unSync)
        {
            var result = 0;
            try
            {
                string query = "SELECT COUNT(*) FROM Structures";
                // Pending rows are those never given a SyncId, or flagged as updated or deleted by
                // InsertUpdate or Delete.
                if (unSync) query = "SELECT COUNT(*) FROM Structures WHERE SyncId IS NULL OR ISUPDATED = 1 OR ISDELETED = 1";
                var exc = SQLite.RunQuery(query, true);
                if (exc != null) result = Convert.ToInt32(exc);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "StructuresUTMInspectionDAL.Get()");
            }
            return result;
        }

        /// <summary>
        /// Sends a GET with JobNo as a query parameter. If the call fails or throws, an empty
        /// response with a non-null StructureList is returned, so callers can loop over it without
        /// a null check.
        /// </summary>
        public BulkStructuresResponse Fetch(int jobNo)
        {
            var response = new BulkStructuresResponse { StructureList = new List<BulkStructureResponse>() };
            try
            {
                var queryParams = new Dictionary<string, object>();
                queryParams.Add("JobNo", jobNo);
                var resp = ApiHelper.Execute<BulkStructuresResponse>("api/UTMItemInspections/getStructures", Method.GET, "", queryParams);

                if (resp.Success)
                {
                    response = resp;
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "StructuresStructuresDAL.Fetch()");
            }
            return response;
        }

        /// <summary>
        /// Returns the number of results the server accepted, or -1 if anything throws. Local
        /// updates applied before the throw stay in place.
        /// </summary>
        public int Sync(List<StructureModel> list, bool showLog = false)
        {
            var result = 0;
            try
            {
                var copy = CommonMethods.CopyToList<StructureModel>(list);

                foreach (var item in copy)
                {
                    if (item.IsNew == true)
                    {
                        // Rows flagged IsNew are sent with StructureId 0. The server's id comes
                        // back in each result's EntityId.
                        item.StructureId = 0;
                    }
                }

                var dict = new Dictionary<string, List<StructureModel>>();
                dict.Add("StructureList", copy);
                // The body is a JSON object with one key, StructureList, that holds the array of
                // rows.
                string json = JsonConvert.SerializeObject(dict);

                var response = ApiHelper.Execute<List<SyncResult>>("/api/UTMItemInspections/saveStructures", Method.POST, json);
                foreach (var item in response)
                {
                    if (item.ErrorOccured)
                    {
                        // A message box appears only when showLog is set; the failed result is
                        // always kept through Save.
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
                        // Keeps every stored result except the one with this SyncId and
                        // EntityName. For example, stored entries for entity A with "5" and entity
                        // B with "5" leave only B's entry after A's "5" succeeds.
                        allSyncResult = allSyncResult.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(allSyncResult);

                        // Writes the server id into StructureId on the local row that this SyncId
                        // identifies.
                        SQLite.UpdateSyncResult(TABLE_NAME, "StructureId", item.EntityId, item.SyncId);

                        // Child rows are matched by binding the SyncId text against
                        // LocalStructureId. For example, local structure 12 that comes back as
                        // EntityId 340 gives StructureId 340 to every UTMReports row with
                        // LocalStructureId 12. Each statement opens its own connection, and no
                        // transaction covers them.
                        string Query = "UPDATE UTMReports SET StructureId = @EntityId WHERE LocalStructureId = @SyncId";
                        var QResult = ExecuteNonQuery(Query, new SQLiteParameter("@EntityId", item.EntityId), new SQLiteParameter("@SyncId", item.SyncId));
                        // Clearing IsNew stops a later Sync from sending this row's StructureId as
                        // 0 again.
                        string Query2 = "UPDATE Structures SET IsNew = 0 WHERE LocalStructureId = @SyncId";
                        var QResult2 = ExecuteNonQuery(Query2, new SQLiteParameter("@SyncId", item.SyncId));
                        string Query3 = "UPDATE PanelGroups SET StructureId = @EntityId WHERE LocalStructureId = @SyncId";
                        var QResult3 = ExecuteNonQuery(Query3, new SQLiteParameter("@EntityId", item.EntityId), new SQLiteParameter("@SyncId", item.SyncId));
                        string Query4 = "UPDATE Panels SET StructureId = @EntityId WHERE LocalStructureId = @SyncId";
                        var QResult4 = ExecuteNonQuery(Query4, new SQLiteParameter("@EntityId", item.EntityId), new SQLiteParameter("@SyncId", item.SyncId));
                        string Query6 = "UPDATE ClassRules SET StructureId = @EntityId WHERE LocalStructureId = @SyncId";
                        var QResult6 = ExecuteNonQuery(Query6, new SQLiteParameter("@EntityId", item.EntityId), new SQLiteParameter("@SyncId", item.SyncId));
                    }
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "StructuresUTMInspectionDAL.Sync()");
                // -1 tells a thrown exception apart from a run where zero results were accepted.
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Posts the items as a JSON object under the key Ids. For each result the server accepts,
        /// deletes the local Structures row whose StructureId equals the returned EntityId.
        /// </summary>
        public int SyncDelete(List<DeletedItem> list)
        {
            var result = 0;
            try
            {
                var dict = new Dictionary<string, object>();
                dict.Add("Ids", list);
                string json = JsonConvert.SerializeObject(dict);

                var response = ApiHelper.Execute<List<SyncResult>>("/api/UTMItemInspections/deleteUTMItemInspections", Method.POST, json);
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

                        string Query = "DELETE FROM  Structures where StructureId = @EntityId;";
                        var QResult = ExecuteNonQuery(Query, new SQLiteParameter("@EntityId", item.EntityId));
                    }
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "StructuresUTMInspectionDAL.Sync()");
                result = -1;
            }
            return result;
        }
        /// <summary>
        /// Matches case-insensitively on all four fields by lowering both the columns and the
        /// parameters. A null argument throws on ToLower, and nothing here catches it.
        /// </summary>
        public bool CheckIfStructureExists(string structureName, string componentType, string code, string side)
        {
            string query = @"
        SELECT COUNT(1)
        FROM Structures
        WHERE LOWER(StructureName) = @StructureName
        AND LOWER(ComponentType) = @ComponentType
        AND LOWER(Code) = @Code
        AND LOWER(Side) = @Side
    ";

            using (var connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                connection.Open();
                using (var command = new SQLiteCommand(query, connection))
                {
                    // Add parameters
                    command.Parameters.AddWithValue("@StructureName", structureName.ToLower());
                    command.Parameters.AddWithValue("@ComponentType", componentType.ToLower());
                    command.Parameters.AddWithValue("@Code", code.ToLower());
                    command.Parameters.AddWithValue("@Side", side.ToLower());

                    // Execute the scalar query and check if a match exists
                    var exists = Convert.ToInt32(command.ExecuteScalar()) > 0;

                    return exists;
                }
            }
        }
        /// <summary>
        /// IFNULL makes an empty table return 0. Open and query errors are written to the console
        /// and 0 is returned.
        /// </summary>
        public int GetMaxStructureID()
        {
            int maxStructureId = 0;

            using (var connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                // Query to get the maximum StructureId
                string query = "SELECT IFNULL(MAX(StructureId), 0) FROM Structures";
                using (var command = new SQLiteCommand(query, connection))
                {
                    try
                    {
                        connection.Open();
                        object result = command.ExecuteScalar();
                        if (result != null && int.TryParse(result.ToString(), out int maxId))
                        {
                            maxStructureId = maxId;
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error: " + ex.Message);
                    }
                }
            }

            return maxStructureId;
        }

        /// <summary>
        /// Opens a new connection for each statement and returns the affected row count. Exceptions
        /// go to the caller, so a failure inside Sync or SyncDelete ends up in that method's catch.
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
