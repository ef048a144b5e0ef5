/*
 * Keeps the local SQLite TimeSheet table in step with the server's TimeSheet API. Local reads and
 * writes go through the SQLite helper: edits are flagged IsUpdated = 1 and deletions are soft,
 * flagged IsDeleted = 1. Fetch pulls a job's sheets from the server for BulkInsertUpdate to store,
 * and Sync and SyncDelete push local changes and deletions up. After each successful server
 * result, the stored sync failure for that record is dropped and the local row gets its server id
 * or is removed. Most methods catch and log exceptions and return a default; Delete and Clear let
 * exceptions propagate.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using System.Data;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class TimeSheetDAL
    {
        /// <summary>
        /// Table name passed to every helper call; the raw SQL in Delete and Sync spells the table
        /// out instead.
        /// </summary>
        private const string TABLE_NAME = "TimeSheet";
        /// <summary>
        /// Returns the count reported by SQLite.BulkInsert, or 0 when anything throws; ModifiedOn
        /// and IsUpdated are not set here, unlike InsertUpdate.
        /// </summary>
        public int BulkInsertUpdate(List<TimeSheetModel> list)
        {
            int count = 0;
            try
            {
                foreach (var item in list)
                {
                    // A fetched record without a SyncId uses its server TimeSheetId, as its
                    // LocalId is not sent and is still 0 here.
                    item.SyncId = item.SyncId != null ? item.SyncId : item.TimeSheetId.ToString();
                  
                }

                count = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "TimeSheet.BulkInsertUpdate()");
            }

            return count;
        }
        /// <summary>
        /// LocalId picks the path: above 0 updates the existing row, otherwise a new row is
        /// inserted and its generated id is written back into model.LocalId. Returns 1 on success
        /// and 0 on failure, so callers can test the result without reading the model.
        /// </summary>
        public int InsertUpdate(TimeSheetModel model)
        {
            int count = 0;
            try
            {
                // Existing author and SyncId values are kept, so replaying an edit does not
                // overwrite who made it or the id the server matches it by.
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                model.SyncId = model.SyncId != null ? model.SyncId : model.LocalId.ToString();
                // IsUpdated = 1 marks the row as pending upload for the next sync.
                model.IsUpdated = 1;
                var existingRecord = SQLite.Exists(TABLE_NAME, model.LocalId);
                if (model.LocalId > 0)
                {
                    var updateResult = SQLite.Update(TABLE_NAME, model);
                    if (updateResult != null)
                        count++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId; ;
                    // The true argument makes Insert return the new key, which becomes LocalId; a
                    // result of 0 or less counts as a failed insert.
                    model.LocalId = SQLite.Insert(TABLE_NAME, model, true);
                    count = model.LocalId > 0 ? count + 1 : count;
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "TimeSheet.InsertUpdate()");
            }

            return count;
        }
        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }
        /// <summary>
        /// Soft delete: the row stays so SyncDelete can report it to the server. Returns the number
        /// of rows changed, 0 when no row has that LocalId.
        /// </summary>
        public int Delete(int localId)
        {
            using (var conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();
                string sql = @"
            UPDATE TimeSheet 
            SET IsDeleted = 1, 
                SyncId = NULL,
                IsUpdated = 1
            WHERE LocalId = @id";

                using (var cmd = new SQLiteCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("@id", localId);
                    return cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// The model, null by default, is passed unchanged to GetAll as the filter; on error an
        /// empty list is returned rather than null.
        /// </summary>
        public List<TimeSheetModel> Get(TimeSheetModel model = null)
        {
            List<TimeSheetModel> list = new List<TimeSheetModel>();
            try
            {
                list = SQLite.GetAll<TimeSheetModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "TimeSheet.Get()");
            }
            return list;
        }

        /// <summary>
        /// Returns a response holding an empty list unless the server reports Success; a null
        /// response throws on .Success, which is caught and logged.
        /// </summary>
        public TimeSheetResponse Fetch(int jobNo)
        {
            var timeSheetResponse = new TimeSheetResponse() { TimeSheetList = new List<TimeSheetModel>() };
            try
            {
                var obj = new Dictionary<string, object>();
                obj.Add("jobNo", jobNo);
                var response = ApiHelper.Execute<TimeSheetResponse>("api/TimeSheet/GetTimeSheetList", Method.GET, "", obj);
                if (response.Success)
                {
                    timeSheetResponse = response;
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "TimeSheet.Fetch()");
            }

            return timeSheetResponse;
        }

        /// <summary>
        /// Returns how many server results came back without error; any exception resets it to 0
        /// even if some records were already applied locally.
        /// </summary>
        public int Sync(List<TimeSheetModel> list)
        {
            int syncCount = 0;
            try
            {
                foreach (var item in list)
                {
                    if (item.TimeSheetId == 0)
                        item.TimeSheetId = 0;
                }

                var obj = new Dictionary<string, List<TimeSheetModel>>();
                obj.Add("TimeSheetList", list);

                // The records are sent wrapped as {"TimeSheetList": [...]}, and the reply carries
                // one SyncResult per record.
                var response = ApiHelper.Execute<List<SyncResult>>("api/TimeSheet/SaveTimeSheet", Method.POST, JsonConvert.SerializeObject(obj), null);

                foreach (var item in response)
                {
                    if (item.ErrorOccured)
                    {
                        CommonMethods.LogError("Sync error for entity " + item.EntityName + ", SyncId " + item.SyncId, "TimeSheetDAL.Sync");
                        // Failed results are saved so the failure is kept for a later attempt.
                        item.Save();
                    }
                    else
                    {
                        syncCount++;

                        var results = new SyncResult().GetAll();
                        // On success, all stored failures except the one for this entity and
                        // SyncId are kept and saved back, so the earlier error for this record
                        // goes away.
                        results = results.Where(x => !(x.SyncId == item.SyncId && x.EntityName == item.EntityName)).ToList();
                        new SyncResult().SaveAll(results);

                        // This must run before the asset update, whose subquery finds the sheet
                        // row by TimeSheetId = @entityId.
                        SQLite.UpdateSyncResult(TABLE_NAME, "TimeSheetId", item.EntityId, item.SyncId);
                        // Asset links made before the sheet had a server id take it now, so their
                        // own sync sends them under it.
                        SQLiteHelper.ExecuteQuery("UPDATE TimeSheetAssetInventory SET TimeSheetId = @entityId WHERE (TimeSheetId IS NULL OR TimeSheetId = 0) AND LocalTimeSheetId IN (SELECT LocalId FROM TimeSheet WHERE TimeSheetId = @entityId)",
                            false, true, new List<SQLiteParameter> { new SQLiteParameter("@entityId", item.EntityId) });

                        // Update TimeSheetId in list
                        var updated = list.FirstOrDefault(x => x.SyncId == item.SyncId);
                        // Only a sheet still at 0 takes the server id; e.g. SyncId "12" returned
                        // with EntityId 340 sets that list item's TimeSheetId to 340.
                        if (updated != null && updated.TimeSheetId == 0)
                            updated.TimeSheetId = Convert.ToInt32(item.EntityId);
                    }
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "TimeSheet.Sync()");
                syncCount = 0;
            }

            return syncCount;
        }

        /// <summary>
        /// Returns the number of successful deletions, or -1 when an exception occurs, so a failure
        /// can be told apart from zero deletions.
        /// </summary>
        public int SyncDelete(List<DeletedItem> list)
        {
            int syncCount = 0;
            try
            {
                var obj = new Dictionary<string, object>();
                obj.Add("Ids", list);

                var response = ApiHelper.Execute<List<SyncResult>>("api/TimeSheet/deleteTimeSheet", Method.POST, JsonConvert.SerializeObject(obj), null);

                foreach (var item in response)
                {
                    if (item.ErrorOccured)
                        item.Save();
                    else
                    {
                        syncCount++;

                        var results = new SyncResult().GetAll();
                        results = results.Where(x => !(x.SyncId == item.SyncId && x.EntityName == item.EntityName)).ToList();
                        new SyncResult().SaveAll(results);

                        // After the server confirms, the row is removed for good, matched by
                        // server id rather than LocalId.
                        var queryDel = "DELETE FROM TimeSheet where TimeSheetId = @entityId;";
                        var parameters = new List<SQLiteParameter> { new SQLiteParameter("@entityId", item.EntityId) };
                        var result = SQLiteHelper.ExecuteQuery(queryDel, false, true, parameters);
                    }
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "TimeSheet.Sync()");
                syncCount = -1;
            }

            return syncCount;
        }
    }
}
