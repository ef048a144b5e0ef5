/*
 * Keeps the local SOP table in step with the server. SOP rows from the server are bulk-stored with
 * a SyncId, and local edits are stamped and then inserted or updated. Sync posts SOP area requests
 * and rewrites local ids with the ids the server returns, matching rows by SyncId, which both
 * insert paths fill in when it is missing. Most methods catch and log their own exceptions and
 * return 0 or an empty list, but IsSOPExists lets errors propagate.
 */
using ApiManager.Requests;
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class SOPDAL
    {
        const string TABLE_NAME = "SOP";

        /// <summary>
        /// Returns the count SQLite.BulkInsert reports, or 0 if anything throws, since the
        /// exception is logged and not rethrown.
        /// </summary>
        public int BulkInsertUpdate(List<SOPModel> list)
        {
            int TotalCount = 0;
            try
            {
                foreach (var item in list)
                {
                    // A missing SyncId falls back to the SopId as text, so an item with SopId 15
                    // and no SyncId is stored with SyncId "15"; an existing SyncId is kept.
                    item.SyncId = item.SyncId != null ? item.SyncId : item.SopId.ToString();
                }

                TotalCount = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "SOP.BulkInsertUpdate()", false);
            }

            return TotalCount;
        }
        /// <summary>
        /// Routes on Id: an Id above 0 updates the row, and 0 or below inserts a new one. Either
        /// way the result is 1 on success and 0 otherwise, and IsUpdated is set to 1 on every save.
        /// </summary>
        public int InsertUpdate(SOPModel model)
        {
            int TotalCount = 0;
            try
            {
                model.ModifiedById = model.ModifiedById != null ? model.ModifiedById : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                // Unlike BulkInsertUpdate, this fallback uses Id rather than SopId, so a model
                // with Id 7 and no SyncId gets SyncId "7".
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                model.IsUpdated = 1;

                var RowsIfExists = SQLite.Exists(TABLE_NAME, model.Id);
                if (model.Id > 0)
                {
                    var rows = SQLite.Update(TABLE_NAME, model);
                    if (rows != null) TotalCount++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedById = model.CreatedById != null ? model.CreatedById : GetLoginParameter.UserId;
                    // The value Insert returns replaces Id on the caller's own model object, and
                    // the count only rises when that value is positive.
                    model.Id = SQLite.Insert(TABLE_NAME, model, true);
                    TotalCount =  model.Id > 0 ? TotalCount + 1 : TotalCount;
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "SOP.InsertUpdate()", false);
            }
            return TotalCount;
        }
        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public List<SOPModel> Get(SOPModel model = null)
        {
            List<SOPModel> list = new List<SOPModel>();
            try
            {
                list = SQLite.GetAll<SOPModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "SOP.Get()", false);
            }
            return list;
        }

        /// <summary>
        /// Asks the server for the SOPs of one job number. An unsuccessful reply, a null reply or
        /// any exception leaves the caller with a response whose sopList is empty rather than null.
        /// </summary>
        public SOPListResponse Fetch(int jobNo)
        {
            var list = new SOPListResponse() { sopList = new List<SOPModel>() };
            try
            {
                var param = new System.Collections.Generic.Dictionary<string, object>();
                param.Add("jobNo",jobNo);
                SOPListResponse response = ApiHelper.Execute<SOPListResponse>("api/ItemTypes/getSOPs", Method.GET, "", param);
                if (response.Success)
                {
                    list = response;
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "SOP.Fetch()", false);
            }
            return list;
        }
        /// <summary>
        /// Returns the number of results the server reports as successful. Any exception, including
        /// a null result list, resets the count to 0 even if some rows were already rewritten.
        /// </summary>
        public int Sync(List<SOPAreaRequestModel> list)
        {
            int TotalCount = 0;
            try
            {
                foreach (var item in list)
                {
                    // Every item is posted with SopId 0, and the results are matched back to local
                    // rows by SyncId alone.
                    item.SopId = 0;
                }

                Dictionary<string, List<SOPAreaRequestModel>> jsondata = new Dictionary<string, List<SOPAreaRequestModel>>();
                jsondata.Add("SOPList",list);
                string paramJSON_Details = Newtonsoft.Json.JsonConvert.SerializeObject(jsondata);
                List<SyncResult> result = ApiHelper.Execute<List<SyncResult>>("api/sop/savesop", Method.POST, paramJSON_Details);

                foreach (var item in result)
                {
                    // Failed results are only passed to Save; the SOP and ItemMaster rows are left
                    // unchanged for them.
                    if (item.ErrorOccured) item.Save();
                    else
                    {
                        TotalCount++;

                        // Reads all stored results and keeps all but the one of the same
                        // EntityName and SyncId. That set is saved back.
                        var oldData = new SyncResult().GetAll();
                        oldData = oldData.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(oldData);

                        // The subquery finds the SOP row's SopId through its SyncId, so this
                        // statement runs before UpdateSyncResult is called with the SopId column
                        // and the server's EntityId.
                        string query = "UPDATE ItemMaster SET SopId = @EntityId WHERE SopId = (SELECT SopId FROM SOP WHERE SyncId = @SyncId)";
                        var parameters = new List<SQLiteParameter> { new SQLiteParameter("@EntityId", item.EntityId), new SQLiteParameter("@SyncId", item.SyncId) };
                        SQLiteHelper.ExecuteQuery(query, false, true, parameters);

                        SQLite.UpdateSyncResult(TABLE_NAME, "SopId", item.EntityId, item.SyncId);
                    }
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "SOP.Sync()", false);
                TotalCount = 0;
            }
            return TotalCount;
        }

        /// <summary>
        /// Returns the highest SopId, or 0 when the table is empty because of IFNULL. It also
        /// returns 0 when the query fails, and that error goes to the console rather than to the
        /// log.
        /// </summary>
        public int GetMaxSOPID()
        {
            int sopId = 0;
            using (SQLiteConnection conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                string query = "SELECT IFNULL(MAX(SopId), 0) FROM SOP";
                using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                {
                    try
                    {
                        conn.Open();
                        object result = cmd.ExecuteScalar();
                        if (result != null && int.TryParse(result.ToString(), out int count))
                        {
                            sopId = count;
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error: " + ex.Message);
                    }
                }
            }
            return sopId;
        }
        /// <summary>
        /// Checks for an exact match on the SOP column through a parameter. Unlike the other
        /// methods here, connection or query errors are not caught and reach the caller.
        /// </summary>
        public bool IsSOPExists(string sopName)
        {
            bool sopExists = false;

            using (SQLiteConnection conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();
                string query = "SELECT COUNT(*) FROM SOP WHERE SOP = @SOP";
                using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@SOP", sopName);
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read() && reader.GetInt32(0) > 0)
                        {
                            sopExists = true;
                        }
                    }
                }
            }

            return sopExists;
        }
    }
}
