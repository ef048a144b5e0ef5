/*
 * Keeps the local SQLite Panels table and the server's panel list in step. Local edits go through
 * InsertUpdate, which fills audit fields and sets IsUpdated. Delete only sets IsDeleted and saves
 * through InsertUpdate, so Count(true) can report rows that still need sending. Sync posts panels
 * to the savePanel endpoint and, for each accepted result, clears stored errors for that panel,
 * passes the server id to the library and clears IsNew. SyncDelete drops the local rows of
 * accepted deletions, and Fetch reads the server's panel list.
 */
using ApiManager.Response;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using DORVERIX.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class PanelDAL
    {
        /// <summary>
        /// Table that the library calls here target; the raw SQL strings below spell out Panels
        /// directly.
        /// </summary>
        const string TABLE_NAME = "Panels";

        /// <summary>
        /// Fills any missing SyncId with the local id as text (LocalPanelId 42 gives "42"), then
        /// hands the whole list to the library's BulkInsert in one call. It returns whatever
        /// BulkInsert returns, or 0 after a logged exception, so 0 can mean either nothing written
        /// or a failure.
        /// </summary>
        public int BulkInsertUpdate(List<PanelModel> list)
        {
            int res = 0;
            try
            {
                foreach (PanelModel item in list)
                {
                    item.SyncId = item.SyncId != null ? item.SyncId : item.LocalPanelId.ToString();
                }
                res = Zentanor.RennoVo.SQLiteManager.SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception e)
            {
                string msg = e.Message;
                CommonMethods.LogError(msg, "PanelsPanelDAL.BulkInsertUpdate()");
            }
            return res;
        }

        /// <summary>
        /// Saves one panel and returns 1 when the library reports success, else 0; exceptions are
        /// logged and also give 0. LocalPanelId picks the path: above 0 updates the existing row,
        /// while 0 or less inserts a new row and writes the new id back into the model, so the
        /// caller's object holds that id afterwards.
        /// </summary>
        public int InsertUpdate(PanelModel model)
        {
            int res = 0;
            try
            {
                // Audit fields are filled from the logged-in user only when empty, so an existing
                // ModifiedBy is kept; ModifiedOn is stored as text in the current culture's date
                // format.
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now.ToString();
                model.SyncId = model.SyncId != null ? model.SyncId : model.LocalPanelId.ToString();
                // Setting IsUpdated flags the row for Count(true), which counts rows with
                // ISUPDATED = 1 as not yet synced.
                model.IsUpdated = 1;

                var Exists = Zentanor.RennoVo.SQLiteManager.SQLite.Exists(TABLE_NAME, model.LocalPanelId);
                if (model.LocalPanelId > 0)
                {
                    var x = Zentanor.RennoVo.SQLiteManager.SQLite.Update(TABLE_NAME, model);
                    if (x != null) res++;
                }
                else
                {
                    // Creation fields are set only on the insert path, so an update never changes
                    // them.
                    model.CreatedOn = DateTime.Now.ToString();
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    model.LocalPanelId = Zentanor.RennoVo.SQLiteManager.SQLite.Insert<PanelModel>(TABLE_NAME, model, true);
                    // An id of 0 or less from Insert is taken as failure and leaves res at 0.
                    res = model.LocalPanelId > 0 ? res + 1 : res;
                }
            }
            catch (Exception e)
            {
                string msg = e.Message;
                CommonMethods.LogError(msg, "PanelsUTMInspectionDAL.InsertUpdate()");
            }
            return res;
        }

        /// <summary>
        /// Empties Panels through the library and returns its result; there is no try here, so
        /// exceptions reach the caller.
        /// </summary>
        public int Clear()
        {
            return Zentanor.RennoVo.SQLiteManager.SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// Soft delete: the row stays in Panels with IsDeleted = 1 and is saved through
        /// InsertUpdate, so it is stamped, flagged IsUpdated and counted by Count(true).
        /// </summary>
        public int Delete(PanelModel model)
        {
            model.IsDeleted = 1;
            int res = this.InsertUpdate(model);
            return res;
        }

        /// <summary>
        /// Passes the optional model to the library's GetAll as the filter, or null when none is
        /// given; an exception is logged and leaves the empty list created at the start.
        /// </summary>
        public List<PanelModel> Get(PanelModel model = null)
        {
            List<PanelModel> res = new List<PanelModel>();

            try
            {
                res = Zentanor.RennoVo.SQLiteManager.SQLite.GetAll<PanelModel>(TABLE_NAME, model);
            }
            catch (Exception e)
            {
                string msg = e.Message;
                CommonMethods.LogError(msg, "PanelsUTMInspectionDAL.Get()");
            }
            return res;
        }

        /// <summary>
        /// Panels carry no job column, so this gives every panel. Its one caller (the report list's
        /// LoadData) puts them only into AttachedPanels, which no screen of this version shows.
        /// </summary>
        public List<PanelModel> GetByJob(int jobNo)
        {
            return Get();
        }

        /// <summary>
        /// Panels carry no location column, so this gives every panel, as GetByJob does.
        /// </summary>
        public List<PanelModel> GetByLocation(int locationId)
        {
            return Get();
        }

        /// <summary>
        /// Tells whether any panel has exactly this name. Single quotes are doubled so the name
        /// stays one SQL string literal, e.g. Bay's end becomes 'Bay''s end'. Any count above 0
        /// gives true, and a logged failure gives false.
        /// </summary>
        public bool IsExists(string panelName)
        {
            int count = 0;
            try
            {
                string query = $"SELECT COUNT(*) FROM Panels WHERE PanelName = '{panelName?.Replace("'", "''")}' ";

                var result = SQLite.RunQuery(query);
                if (result != null)
                    count = Convert.ToInt32(result);
            }
            catch (Exception e)
            {

                var msg = e.Message;
                CommonMethods.LogError(msg, "PanelsStructuresDAL.Get()");
            }
            return Convert.ToBoolean(count);
        }

        /// <summary>
        /// With unSync false this counts every row. With true it counts rows never synced (SyncId
        /// NULL) or flagged by InsertUpdate or Delete. It returns 0 when the query fails or gives
        /// no result.
        /// </summary>
        public int Count(bool unSync)
        {
            int res = 0;
            try
            {
                string query = "SELECT COUNT(*) FROM Panels";

                if (unSync)
                    query = "SELECT COUNT(*) FROM Panels WHERE SyncId IS NULL OR ISUPDATED = 1 OR ISDELETED = 1";

                var result = SQLite.RunQuery(query);
                if (result != null)
                    res = Convert.ToInt32(result);
            }
            catch (Exception e)
            {
                string msg = e.Message;
                CommonMethods.LogError(msg, "PanelsUTMInspectionDAL.Get()");
            }
            return res;
        }

        /// <summary>
        /// Requests the server's panel list with no parameters. The returned object starts with an
        /// empty PanelList and is replaced only when the server reports Success. A failed call or
        /// an exception, including a null response, still yields a non-null object with an empty
        /// list.
        /// </summary>
        public BulkPanelListResponse Fetch()
        {
            var resp = new BulkPanelListResponse();
            resp.PanelList = new List<PanelListResponse>();
            try
            {
                Dictionary<string, object> dict_params = new Dictionary<string, object>();

                BulkPanelListResponse response = LiftingGear_Windows.Classes.ApiHelper.Execute<BulkPanelListResponse>("api/UTMItemInspections/getPanels", RestSharp.Method.GET, "", dict_params);
                if (response.Success)
                {
                    resp = response;
                }
            }
            catch (Exception e)
            {
                string msg = e.Message;
                CommonMethods.LogError(msg, "PanelsPanelDAL.Fetch()");
            }

            return resp;
        }

        /// <summary>
        /// Posts panels to the server and applies each result locally, returning the number of
        /// accepted results. Any exception returns -1, and rows already handled earlier in the loop
        /// keep their local changes. With showLog true, a message box appears for each rejected
        /// panel.
        /// </summary>
        public int Sync(List<PanelModel> list, bool showLog = false)
        {
            int res = 0;

            try
            {
                // The loop below edits the list returned by CopyToList rather than the argument.
                List<PanelModel> modelList = CommonMethods.CopyToList<PanelModel>(list);

                foreach (var item in modelList)
                {
                    // Each SyncId is set to the local id. The IsNew update below reads each
                    // result's SyncId back as a LocalPanelId through Convert.ToInt64, and a
                    // non-numeric value throws and ends the sync with -1.
                    item.SyncId = item.LocalPanelId.ToString();
                    if (item.IsNew)
                    {
                        // New panels go out with PanelId 0 instead of whatever id they hold
                        // locally.
                        item.PanelId = 0;
                    }
                }

                Dictionary<string, object> dict = new Dictionary<string, object>();
                // The body is a JSON object with one array, e.g. {"PanelList":[...]}.
                dict.Add("PanelList", modelList);

                string jsonData = Newtonsoft.Json.JsonConvert.SerializeObject(dict);

                List<SyncResult> SyncResult = Classes.ApiHelper.Execute<List<SyncResult>>("/api/UTMItemInspections/savePanel", RestSharp.Method.POST, jsonData);

                // A null result list makes this foreach throw, which the catch turns into -1.
                foreach (var item in SyncResult)
                {
                    if (item.ErrorOccured)
                    {
                        if (showLog)
                        {
                            MessageBox.Show(item.ErrorMessage);
                        }
                        // Rejected results are stored through SyncResult.Save and not counted.
                        item.Save();
                    }
                    else
                    {
                        res++;

                        // Keeps every stored result except the one for this entity and
                        // SyncId, which removes any earlier error recorded for it.
                        List<SyncResult> currentSyncResult = new SyncResult().GetAll().Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(currentSyncResult);

                        // The library call receives the PanelId column, the server's EntityId and
                        // this result's SyncId; IsNew is then cleared on the row whose
                        // LocalPanelId equals that SyncId.
                        SQLite.UpdateSyncResult(TABLE_NAME, "PanelId", item.EntityId, item.SyncId);
                        string query = "UPDATE Panels SET IsNew = 0 WHERE LocalPanelId = " + Convert.ToInt64(item.SyncId);
                        int executedQuery = SQLiteHelper.ExecuteQuery(query);
                    }
                }
            }
            catch (Exception e)
            {
                string msg = e.Message;
                CommonMethods.LogError(msg, "PanelsUTMInspectionDAL.Sync()");
                res = -1;
            }
            return res;
        }

        /// <summary>
        /// Sends the deleted ids and, for each one the server accepts, removes the local row from
        /// Panels by EntityId. Returns the number accepted, or -1 if an exception is
        /// thrown.
        /// </summary>
        public int SyncDelete(List<DeletedItem> list)
        {
            int res = 0;

            try
            {

                Dictionary<string, object> dict = new Dictionary<string, object>();
                // Posts {"Ids":[...]} with the deleted items exactly as given; nothing is changed
                // before sending.
                dict.Add("Ids", list);

                string jsonData = Newtonsoft.Json.JsonConvert.SerializeObject(dict);

                List<SyncResult> syncResult = Classes.ApiHelper.Execute<List<SyncResult>>("/api/UTMItemInspections/deleteUTMItemInspections", RestSharp.Method.POST, jsonData);

                foreach (var item in syncResult)
                {
                    if (item.ErrorOccured)
                        item.Save();
                    else
                    {
                        res++;

                        List<SyncResult> currentSyncResult = new SyncResult().GetAll().Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(currentSyncResult);

                        // EntityId is bound as a parameter and matched against PanelId, not
                        // LocalPanelId.
                        string query = "DELETE FROM  Panels where PanelId = @EntityId;";
                        int executedQuery = SQLiteHelper.ExecuteQuery(query, new List<SQLiteParameter> { new SQLiteParameter("@EntityId", item.EntityId) });
                    }
                }
            }
            catch (Exception e)
            {
                string msg = e.Message;
                CommonMethods.LogError(msg, "PanelsUTMInspectionDAL.Sync()");
                res = -1;
            }
            return res;
        }

        /// <summary>
        /// Case-insensitive name check within one structure: both the stored PanelName and the
        /// argument are lowered, so "Panel A" and "panel a" in structure 5 match. There is no try,
        /// so a null panelName (ToLower throws) or a database error reaches the caller. Each call
        /// opens and disposes its own connection.
        /// </summary>
        public bool CheckIfStructureExists(string panelName , int structureId)
        {
            const string query = @"
        SELECT COUNT(1)
        FROM Panels
        WHERE LOWER(PanelName) = @PanelName AND StructureId = @StructureId
    ";

            using (var conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();
                using (var cmd = new SQLiteCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@PanelName", panelName.ToLower());
                    cmd.Parameters.AddWithValue("@StructureId", structureId);
                    return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
                }
            }
        }

        /// <summary>
        /// Returns the highest PanelId stored locally, and IFNULL makes an empty table give 0. The
        /// scalar goes through ToString and int.TryParse, so a value beyond int range leaves 0. Any
        /// error is written to the console and also gives 0.
        /// </summary>
        public int GetMaxPanelID()
        {
            int maxPanelId = 0;

            using (var conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                string query = "SELECT IFNULL(MAX(PanelId), 0) FROM Panels";

                using (var cmd = new SQLiteCommand(query, conn))
                {
                    try
                    {
                        conn.Open();
                        object result = cmd.ExecuteScalar();
                        if (result != null && int.TryParse(result.ToString(), out int parsedValue))
                        {
                            maxPanelId = parsedValue;
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error: " + ex.Message);
                    }
                }
            }

            return maxPanelId;
        }

    }
}
