/*
 * Keeps the local SQLite table linking timesheets to asset inventory items and syncs it with the
 * server's timesheet endpoints. InsertUpdate stamps audit fields, sets IsUpdated to 1 and gives a
 * row its local id as SyncId when it has none, while Delete only flags rows. Sync sends one
 * request per local timesheet and writes the returned id onto that timesheet's pending rows;
 * SyncDelete sends one request per row and deletes the row locally on success. Failed results are
 * saved as SyncResults, and each success removes the stored entry with the same SyncId and
 * EntityName.
 */
using ApiManager.Requests;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    /// <summary>
    /// No method here creates the table, so it has to exist before any of them runs.
    /// </summary>
    public class TimeSheetAssetInventoryDAL
    {
        const string TABLE_NAME = "TimeSheetAssetInventory";

        /// <summary>
        /// Returns the count the bulk helper reports, or 0 if anything throws; audit fields and
        /// IsUpdated are left as they come.
        /// </summary>
        public int BulkInsertUpdate(List<TimeSheetAssetInventoryModel> list)
        {
            int count = 0;
            try
            {
                foreach (var item in list)
                {
                    // A row without a SyncId takes its local id as text, so one whose
                    // LocalTimeSheetAssetInventoryId is 0 gets "0".
                    item.SyncId = item.SyncId != null ? item.SyncId : item.LocalTimeSheetAssetInventoryId.ToString();
                }
                count = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                string str = ex.Message;
                CommonMethods.LogError(ex.Message, $"TimeSheetAssetInventory.BulkInsertUpdate()");
            }
            return count;
        }

        /// <summary>
        /// Saves one row and returns 1 on success, 0 otherwise; an id above 0 selects an update,
        /// anything else an insert.
        /// </summary>
        public int InsertUpdate(TimeSheetAssetInventoryModel model)
        {
            int count = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                model.IsUpdated = 1;
                if (model.LocalTimeSheetAssetInventoryId > 0)
                {
                    // Ensure SyncId is not null
                    if (string.IsNullOrEmpty(model.SyncId) || model.SyncId == "0")
                        model.SyncId = model.LocalTimeSheetAssetInventoryId.ToString();
                    // For example, a row with local id 12 and SyncId "0" is saved with SyncId
                    // "12"; any other non-empty SyncId is kept.
                    var res = SQLite.Update(TABLE_NAME, model);
                    if (res != null) count++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    // SyncId is cleared before the insert because the local id is only known once
                    // Insert returns it.
                    model.SyncId = null;
                    model.LocalTimeSheetAssetInventoryId = SQLite.Insert(TABLE_NAME, model, true);
                    if (model.LocalTimeSheetAssetInventoryId > 0)
                    {
                        // Update SyncId with the new LocalTimeSheetAssetInventoryId
                        model.SyncId = model.LocalTimeSheetAssetInventoryId.ToString();
                        // For a new id of 7 this sets SyncId to '7' on row 7, matching the value
                        // now on the model; count rises only here, so a failed insert returns 0.
                        string updateSql = $"UPDATE TimeSheetAssetInventory SET SyncId = '{model.LocalTimeSheetAssetInventoryId.ToString()}' WHERE LocalTimeSheetAssetInventoryId = {model.LocalTimeSheetAssetInventoryId.ToString()}";
                        SQLiteHelper.ExecuteQuery(updateSql);
                        count++;
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"TimeSheetAssetInventory.InsertUpdate()");
            }
            return count;
        }

        /// <summary>
        /// Empties the whole table without catching errors.
        /// </summary>
        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

		/// <summary>
		/// Returns the number of rows changed, 0 when no id matches; with no try block, database
		/// errors reach the caller.
		/// </summary>
		public int Delete(int localId)
        {
			using (var con = new System.Data.SQLite.SQLiteConnection(Classes.Connections.GetSqliteConnection()))
			{
				con.Open();
				// Soft delete: set IsDeleted = 1 and reset sync metadata
				string sql = @"
            UPDATE TimeSheetAssetInventory 
            SET IsDeleted = 1, 
                SyncId = NULL,
                IsUpdated = 1
            WHERE LocalTimeSheetAssetInventoryId = @id";

				using (var cmd = new System.Data.SQLite.SQLiteCommand(sql, con))
				{
					cmd.Parameters.AddWithValue("@id", localId);
					return cmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Passes the optional filter model to the helper and returns rows unsorted; if the query
		/// throws, the empty list is returned.
		/// </summary>
		public List<TimeSheetAssetInventoryModel> Get(TimeSheetAssetInventoryModel model = null)
        {
            List<TimeSheetAssetInventoryModel> list = new List<TimeSheetAssetInventoryModel>();
            try
            {
                list = SQLite.GetAll<TimeSheetAssetInventoryModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                string str = ex.Message;
                CommonMethods.LogError(ex.Message, $"TimeSheetAssetInventory.Get()");
            }
            return list;
        }

        /// <summary>
        /// Reads the asset rows of one server timesheet from the API and stores nothing locally; a
        /// null response or an exception yields an empty list.
        /// </summary>
        public List<TimeSheetAssetInventoryModel> Fetch(int timeSheetId)
        {
            List<TimeSheetAssetInventoryModel> list = new List<TimeSheetAssetInventoryModel>();
            try
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict.Add("timeSheetId", timeSheetId);
                List<TimeSheetAssetInventoryModel> response = ApiHelper.Execute<List<TimeSheetAssetInventoryModel>>("api/TimeSheet/getTimeSheetAssets", RestSharp.Method.GET, "", dict);
                if (response != null)
                {
                    list = response;
                }
            }
            catch (Exception ex)
            {
                string str = ex.Message;
                CommonMethods.LogError(str, $"TimeSheetAssetInventory.Fetch()");
            }
            return list;
        }

        /// <summary>
        /// Returns the number of local rows covered by successful results, so it can exceed the
        /// number of requests sent; a null result list leaves it at 0 and any exception resets it
        /// to 0.
        /// </summary>
        public int Sync(List<TimeSheetAssetInventoryModel> list)
        {
            int syncCount = 0;
            try
            {
                // Group by LocalTimeSheetId and collect unique AssetInventoryIds
                var timesheetGroups = list.GroupBy(x => x.LocalTimeSheetId).Select(g => new
                {
                    LocalTimeSheetId = g.Key,
                    Assets = g.ToList(),
                    FirstItem = g.First()
                }).ToList();

                // Build request list - one entry per TimeSheet with all its unique assets
                List<TimeSheetAssetInventoryRequestModel> modifiedList = timesheetGroups.Select(g => new TimeSheetAssetInventoryRequestModel
                {
                    TimeSheetAssetInventoryId = g.FirstItem.TimeSheetAssetInventoryId,
                    TimeSheetId = g.FirstItem.TimeSheetId,
                    AssetInventoryIds = g.Assets.Select(x => x.AssetInventoryId).Distinct().ToList(),
                    UserId = GetLoginParameter.UserId,
                    SyncId = g.LocalTimeSheetId.ToString(),
                    IsUpdated = 1,
                    IsDeleted = 0,
                    CreatedBy = g.FirstItem.CreatedBy,
                    CreatedOn = g.FirstItem.CreatedOn,
                    ModifiedBy = g.FirstItem.ModifiedBy,
                    ModifiedOn = g.FirstItem.ModifiedOn
                }).ToList();

                // For rows with LocalTimeSheetId and asset (5, 10), (5, 10), (5, 11) and (6, 12),
                // the list above holds two requests: SyncId "5" with AssetInventoryIds [10, 11]
                // and SyncId "6" with [12], each taking its ids and audit fields from its group's
                // first row.
                Dictionary<string, object> data = new Dictionary<string, object>();
                data.Add("TimeSheetAssetList", modifiedList);
                string strData = JsonConvert.SerializeObject(data);
                List<SyncResult> results = ApiHelper.Execute<List<SyncResult>>("api/TimeSheet/SaveTimeSheetAssets", RestSharp.Method.POST, strData);
                if (results != null)
                {
                    foreach (var item in results)
                    {
                        if (item.ErrorOccured)
                        {
                            // A failed result is logged and saved among the stored SyncResults,
                            // and that timesheet's rows keep IsUpdated = 1.
                            CommonMethods.LogError($"Sync error for entity {item.EntityName}, SyncId {item.SyncId}", "TimeSheetAssetInventoryDAL.Sync");
                            item.Save();
                        }
                        else
                        {
                            // Count the number of assets synced for this TimeSheet
                            syncCount += list.Count(x => x.LocalTimeSheetId.ToString() == item.SyncId);

                            // Delete old sync
                            var storedSyncResults = new SyncResult().GetAll();
                            storedSyncResults = storedSyncResults.Where(x => !(x.SyncId == item.SyncId && x.EntityName == item.EntityName)).ToList();
                            new SyncResult().SaveAll(storedSyncResults);

                            // Update all records for this TimeSheet with the returned EntityId (TimeSheetAssetInventoryId)
                            string sql = "UPDATE TimeSheetAssetInventory SET TimeSheetAssetInventoryId = @entityId, IsUpdated = 0 WHERE LocalTimeSheetId = @syncId AND IsDeleted = 0 AND IsUpdated = 1";
                            var parameters = new List<SQLiteParameter>
                            {
                                new SQLiteParameter("@entityId", item.EntityId),
                                new SQLiteParameter("@syncId", item.SyncId)
                            };
                            // Only rows not deleted and still pending are touched; in the example
                            // above, a success for "5" adds 3 to the count, duplicate asset
                            // included, and the matching pending rows get the returned EntityId
                            // with IsUpdated = 0.
                            SQLiteHelper.ExecuteQuery(sql, false, true, parameters);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"TimeSheetAssetInventory.Sync()");
                syncCount = 0;
            }
            return syncCount;
        }


        /// <summary>
        /// Sends one delete request per row, keyed by its server TimeSheetId and AssetInventoryId,
        /// and returns the number of successes. A null response is skipped without counting; an
        /// exception returns -1 although rows handled before it are already gone locally.
        /// </summary>
        public int SyncDelete(List<TimeSheetAssetInventoryModel> list)
        {
            int syncCount = 0;
            try
            {
                foreach (var item in list)
                {
                    Dictionary<string, object> data = new Dictionary<string, object>();
                    data.Add("TimeSheetId", item.TimeSheetId);
                    data.Add("AssetInventoryId", item.AssetInventoryId);
                    string strData = JsonConvert.SerializeObject(data);
                    SyncResult response = ApiHelper.Execute<SyncResult>("api/TimeSheet/deleteTimeSheetAsset", RestSharp.Method.POST, strData);
                    if (response != null)
                    {
                        // A failed response is saved without logging and the local row stays.
                        if (response.ErrorOccured)
                            response.Save();
                        else
                        {
                            syncCount++;

                            // Delete all unwanted sync
                            var storedSyncResults = new SyncResult().GetAll();
                            storedSyncResults = storedSyncResults.Where(x => !(x.SyncId == response.SyncId && x.EntityName == response.EntityName)).ToList();
                            new SyncResult().SaveAll(storedSyncResults);

                            // Permanently remove the item from SQLite after a successful sync delete
                            string deleteSql = $"DELETE FROM {TABLE_NAME} WHERE LocalTimeSheetAssetInventoryId = {item.LocalTimeSheetAssetInventoryId};";
                            SQLiteHelper.ExecuteQuery(deleteSql);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string str = ex.Message;
                CommonMethods.LogError(str, $"TimeSheetAssetInventory.SyncDelete()");
                syncCount = -1;
            }
            return syncCount;
        }
    }
}
