/*
 * Holds the same local-table and server-sync logic for PanelGroups, keyed locally by Id and on the
 * server side by PanelGroupId. InsertUpdate fills audit fields and sets IsUpdated. Delete sets
 * IsDeleted and saves through InsertUpdate, so Count(true) reports rows still waiting to be sent.
 * Sync posts groups to the savePanelGroup endpoint and, for each accepted result, clears stored
 * errors, passes the server id to the library and clears IsNew. SyncDelete removes the local rows
 * of accepted deletions, and the name checks and max-id lookup query the table directly.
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
    public class PanelGroupDAL
    {
        /// <summary>
        /// Table that the library calls target; the raw SQL below names PanelGroups directly.
        /// </summary>
        const string TABLE_NAME = "PanelGroups";

        /// <summary>
        /// Before the single BulkInsert call, fills empty ModifiedBy and CreatedBy with the
        /// logged-in user id. It also fills an empty SyncId with Id as text (Id 7 gives "7"). It
        /// returns BulkInsert's result, or 0 after a logged exception.
        /// </summary>
        public int BulkInsertUpdate(List<PanelGroupModel> list)
        {
            int res = 0;
            try
            {
                foreach (PanelGroupModel item in list)
                {
                    item.ModifiedBy = item.ModifiedBy != null ? item.ModifiedBy : GetLoginParameter.UserId;
                    item.SyncId = item.SyncId != null ? item.SyncId : item.Id.ToString();
                    item.CreatedBy = item.CreatedBy != null ? item.CreatedBy : GetLoginParameter.UserId;
                }
                res = Zentanor.RennoVo.SQLiteManager.SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception e)
            {
                string msg = e.Message;
                CommonMethods.LogError(msg, "PanelGroupsClassRuleDAL.BulkInsertUpdate()");
            }
            return res;
        }

        /// <summary>
        /// Returns 1 on a reported save, else 0, and a logged exception also gives 0. Id above 0
        /// updates the row; otherwise the row is inserted and the new id is written back to
        /// model.Id. ModifiedOn and CreatedOn are stored here as DateTime values, not text as in
        /// the panel version.
        /// </summary>
        public int InsertUpdate(PanelGroupModel model)
        {
            int res = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                // IsUpdated = 1 is what Count(true) uses to treat this row as pending.
                model.IsUpdated = 1;

                var Exists = Zentanor.RennoVo.SQLiteManager.SQLite.Exists(TABLE_NAME, model.Id);
                if (model.Id > 0)
                {
                    var x = Zentanor.RennoVo.SQLiteManager.SQLite.Update(TABLE_NAME, model);
                    if (x != null) res++;
                }
                else
                {
                    // CreatedOn and CreatedBy are set only when inserting, so updates keep the
                    // first values.
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    model.Id = Zentanor.RennoVo.SQLiteManager.SQLite.Insert<PanelGroupModel>(TABLE_NAME, model, true);
                    // Insert returning 0 or less counts as failure and leaves res at 0.
                    res = model.Id > 0 ? res + 1 : res;
                }
            }
            catch (Exception e)
            {
                string msg = e.Message;
                CommonMethods.LogError(msg, "PanelGroupsUTMInspectionDAL.InsertUpdate()");
            }
            return res;
        }

        /// <summary>
        /// Empties PanelGroups through the library; exceptions are not caught here.
        /// </summary>
        public int Clear()
        {
            return Zentanor.RennoVo.SQLiteManager.SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// Soft delete: sets IsDeleted = 1 and saves through InsertUpdate, so the row stays, is
        /// flagged IsUpdated and is counted by Count(true).
        /// </summary>
        public int Delete(PanelGroupModel model)
        {
            model.IsDeleted = 1;
            int res = this.InsertUpdate(model);
            return res;
        }

        /// <summary>
        /// Uses the optional model as GetAll's filter; an exception is logged and leaves the empty
        /// list created at the start.
        /// </summary>
        public List<PanelGroupModel> Get(PanelGroupModel model = null)
        {
            List<PanelGroupModel> res = new List<PanelGroupModel>();

            try
            {
                res = Zentanor.RennoVo.SQLiteManager.SQLite.GetAll<PanelGroupModel>(TABLE_NAME, model);
            }
            catch (Exception e)
            {
                string msg = e.Message;
                CommonMethods.LogError(msg, "PanelGroupsClassRuleDAL.Get()");
            }
            return res;
        }

        /// <summary>
        /// Checks the Class column for an exact match, not a group name. Quotes are doubled to keep
        /// the value one SQL literal. Any count above 0 gives true, and a logged failure gives
        /// false.
        /// </summary>
        public bool IsExists(string className)
        {
            int count = 0;
            try
            {
                string query = $"SELECT COUNT(*) FROM PanelGroups WHERE Class = '{className?.Replace("'", "''")}' ";

                var result = SQLite.RunQuery(query);
                if (result != null)
                    count = Convert.ToInt32(result);
            }
            catch (Exception e)
            {

                var msg = e.Message;
                CommonMethods.LogError(msg, "PanelGroupsClassRuleDAL.Get()");
            }
            return Convert.ToBoolean(count);
        }

        /// <summary>
        /// Counts all groups, or with unSync true only those with no SyncId or flagged updated or
        /// deleted; it returns 0 on failure or when there is no result.
        /// </summary>
        public int Count(bool unSync)
        {
            int res = 0;
            try
            {
                string query = "SELECT COUNT(*) FROM PanelGroups";

                if (unSync)
                    query = "SELECT COUNT(*) FROM PanelGroups WHERE SyncId IS NULL OR ISUPDATED = 1 OR ISDELETED = 1";

                var result = SQLite.RunQuery(query);
                if (result != null)
                    res = Convert.ToInt32(result);
            }
            catch (Exception e)
            {
                string msg = e.Message;
                CommonMethods.LogError(msg, "PanelGroupsUTMInspectionDAL.Get()");
            }
            return res;
        }

        /// <summary>
        /// Returns the server's group list only when Success is set. In every other case, including
        /// an exception or a null response, it returns a fresh object with an empty PanelGroupList.
        /// </summary>
        public BulkPanelGroupListResponse Fetch()
        {
            var resp = new BulkPanelGroupListResponse();
            resp.PanelGroupList = new List<PanelGroupResponse>();
            try
            {
                Dictionary<string, object> dict_params = new Dictionary<string, object>();

                BulkPanelGroupListResponse response = LiftingGear_Windows.Classes.ApiHelper.Execute<BulkPanelGroupListResponse>("api/UTMItemInspections/getPanelGroups", RestSharp.Method.GET, "", dict_params);
                if (response.Success)
                {
                    resp = response;
                }
            }
            catch (Exception e)
            {
                string msg = e.Message;
                CommonMethods.LogError(msg, "PanelGroupsStructuresDAL.Fetch()");
            }

            return resp;
        }

        /// <summary>
        /// Sends groups and applies each server result locally, returning the accepted count. Any
        /// exception returns -1, and results applied earlier in the loop stay applied.
        /// </summary>
        public int Sync(List<PanelGroupModel> list, bool showLog = false)
        {
            int res = 0;

            try
            {
                // Changes below are made to the list from CopyToList, not to the argument.
                List<PanelGroupModel> modelList = CommonMethods.CopyToList<PanelGroupModel>(list);

                // Only PanelGroupId is reset here, and SyncId goes out as the model holds it. The
                // IsNew update below reads each result's SyncId as the local Id.
                foreach (var item in modelList)
                {
                    if (item.IsNew)
                    {
                        // New groups are sent with PanelGroupId 0.
                        item.PanelGroupId = 0;
                    }
                }

                Dictionary<string, object> dict = new Dictionary<string, object>();
                // Body shape: {"PanelGroupList":[...]}.
                dict.Add("PanelGroupList", modelList);

                string jsonData = Newtonsoft.Json.JsonConvert.SerializeObject(dict);

                List<SyncResult> SyncResult = Classes.ApiHelper.Execute<List<SyncResult>>("/api/UTMItemInspections/savePanelGroup", RestSharp.Method.POST, jsonData);

                // A null result list throws here and the method returns -1.
                foreach (var item in SyncResult)
                {
                    if (item.ErrorOccured)
                    {
                        if (showLog)
                        {
                            MessageBox.Show(item.ErrorMessage);
                        }
                        // A rejected result is stored through Save and not counted; with showLog
                        // true its message is shown first.
                        item.Save();
                    }
                    else
                    {
                        res++;

                        // Drops any saved result for this SyncId of this entity, keeping all
                        // other results.
                        List<SyncResult> currentSyncResult = new SyncResult().GetAll().Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(currentSyncResult);

                        // Passes the PanelGroupId column, the server's EntityId and the SyncId to
                        // the library, then clears IsNew on the row whose Id equals that SyncId. A
                        // non-numeric SyncId makes Convert.ToInt64 throw, and the sync ends with
                        // -1.
                        SQLite.UpdateSyncResult(TABLE_NAME, "PanelGroupId", item.EntityId, item.SyncId);
                        string query = "UPDATE PanelGroups SET IsNew = 0 WHERE Id = " + Convert.ToInt64(item.SyncId);
                        int executedQuery = SQLiteHelper.ExecuteQuery(query);
                    }
                }
            }
            catch (Exception e)
            {
                string msg = e.Message;
                CommonMethods.LogError(msg, "PanelGroupsUTMInspectionDAL.Sync()");
                res = -1;
            }
            return res;
        }

        /// <summary>
        /// Sends the deleted ids, then removes the matching PanelGroups rows by EntityId
        /// for each one the server accepts. Returns the count, or -1 on an exception.
        /// </summary>
        public int SyncDelete(List<DeletedItem> list)
        {
            int res = 0;

            try
            {

                Dictionary<string, object> dict = new Dictionary<string, object>();
                // Posts {"Ids":[...]} with the list unchanged.
                dict.Add("Ids", list);

                string jsonData = Newtonsoft.Json.JsonConvert.SerializeObject(dict);

                List<SyncResult> syncResult = Classes.ApiHelper.Execute<List<SyncResult>>("/api/UTMItemInspections/deleteUTMItemInspections", RestSharp.Method.POST, jsonData);

                foreach (var item in syncResult)
                {
                    // A rejected deletion is saved through Save and its local row stays in place.
                    if (item.ErrorOccured)
                        item.Save();
                    else
                    {
                        res++;

                        List<SyncResult> currentSyncResult = new SyncResult().GetAll().Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(currentSyncResult);

                        // EntityId is bound as a parameter and compared with PanelGroupId.
                        string query = "DELETE FROM  PanelGroups where PanelGroupId = @EntityId;";
                        int executedQuery = SQLiteHelper.ExecuteQuery(query, new List<SQLiteParameter> { new SQLiteParameter("@EntityId", item.EntityId) });
                    }
                }
            }
            catch (Exception e)
            {
                string msg = e.Message;
                CommonMethods.LogError(msg, "PanelGroupsUTMInspectionDAL.Sync()");
                res = -1;
            }
            return res;
        }

        /// <summary>
        /// Case-insensitive match on GroupName within one structure. The argument is lowered in C#
        /// and again by LOWER in SQL, so "Bay Left" and "bay left" in structure 3 match. There is
        /// no try, so a null groupName or a database error propagates, and each call opens and
        /// disposes its own connection.
        /// </summary>
        public bool CheckIfStructureExists(string groupName , int structureId)
        {
            const string query = @"
        SELECT COUNT(1)
        FROM PanelGroups
        WHERE LOWER(GroupName) = LOWER(@GroupName) and StructureId = @StructureId  ";

            using (var conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();
                using (var cmd = new SQLiteCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@GroupName", groupName.ToLower());
                    cmd.Parameters.AddWithValue("@StructureId", structureId);
                    return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
                }
            }
        }

        /// <summary>
        /// Returns the highest PanelGroupId, and IFNULL gives 0 for an empty table. The scalar is
        /// parsed as int, so a value past int range leaves 0. Errors are printed to the console and
        /// also return 0.
        /// </summary>
        public int GetMaxPanelGroupID()
        {
            int maxPanelGroupId = 0;

            using (var conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                string query = "SELECT IFNULL(MAX(PanelGroupId), 0) FROM PanelGroups";

                using (var cmd = new SQLiteCommand(query, conn))
                {
                    try
                    {
                        conn.Open();
                        object result = cmd.ExecuteScalar();
                        if (result != null && int.TryParse(result.ToString(), out int parsedValue))
                        {
                            maxPanelGroupId = parsedValue;
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error: " + ex.Message);
                    }
                }
            }

            return maxPanelGroupId;
        }

    }
}
