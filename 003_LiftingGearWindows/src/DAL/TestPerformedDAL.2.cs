/*
 * Works like the item tests class, but for the local TestsPerformed table. InsertUpdate and Delete
 * mark rows with IsUpdated 1. Sync posts the list, and each accepted server TestId is recorded
 * through SQLite.UpdateSyncResult. SyncDelete removes local rows once the server confirms them.
 * Unlike ItemTestsDAL, Sync sends each row's existing SyncId without resetting it, and Get returns
 * rows sorted by TestName.
 */
using ApiManager.Response;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using DORVERIX.Entities;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class TestPerformedDAL
    {
        private const string TABLE_NAME = "TestsPerformed";

        /// <summary>
        /// Adds new test performed, and updates existing test performed (according to TestId).
        /// </summary>
        /// <param name="list"></param>
        /// <returns>No. of records affected in database.</returns>
        public int BulkInsertUpdate(List<TestsPerformedModel> list)
        {
            int returnValue = 0;
            try
            {
                // A null SyncId becomes LocalTestId as text, so 9 gives "9" and 0 gives "0". An
                // existing SyncId, even an empty one, is kept.
                foreach (TestsPerformedModel item in list)
                {
                    item.SyncId = (item.SyncId != null) ? item.SyncId : item.LocalTestId.ToString();
                }
                returnValue = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "TestsPerformed.BulkInsertUpdate()");
            }
            return returnValue;
        }

        /// <summary>
        /// Sets the audit fields and IsUpdated 1, then updates when LocalTestId is above 0 and
        /// inserts otherwise. Returns 1 on success and 0 otherwise, with exceptions logged.
        /// </summary>
        public int InsertUpdate(TestsPerformedModel model)
        {
            int returnValue = 0;
            try
            {
                model.ModifiedBy = (model.ModifiedBy != null) ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                // A new model has LocalTestId 0 at this point, so its SyncId becomes "0" unless
                // one was already set. A "0" is replaced with the new key after the insert.
                model.SyncId = (model.SyncId != null) ? model.SyncId : model.LocalTestId.ToString();
                model.IsUpdated = 1;
                // Unlike ItemTestsDAL, an existing row keeps a SyncId of "0" on this path.
                if (model.LocalTestId > 0)
                {
                    var idx = SQLite.Update(TABLE_NAME, model);
                    // Only a null result from Update counts as failure.
                    if (idx != null)
                        returnValue++;
                }
                else
                {

                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = (model.CreatedBy != null) ? model.CreatedBy : GetLoginParameter.UserId;
                    model.LocalTestId = SQLite.Insert(TABLE_NAME, model,true);
                    // The count is taken before the follow-up Update, so that Update's outcome
                    // doesn't change the result.
                    returnValue = (model.LocalTestId > 0) ? returnValue + 1 : returnValue;
                    // Trace: a new model with a null SyncId carries "0"; if Insert returns 15,
                    // SyncId becomes "15" and the whole model is written again. A SyncId set by
                    // the caller is left alone.
                    if (model.LocalTestId > 0 && model.SyncId == "0")
                    {
                        model.SyncId = model.LocalTestId.ToString();
                        SQLite.Update(TABLE_NAME, model);
                    }

                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "TestsPerformed.InsertUpdate()");
            }
            return returnValue;
        }

        public int Clear() => SQLite.ClearTable(TABLE_NAME);

        /// <summary>
        /// Soft delete by LocalTestId: sets IsDeleted and IsUpdated to 1 and clears SyncId. Returns
        /// the affected row count, 0 for an unknown id. There is no catch, so database errors reach
        /// the caller.
        /// </summary>
        public int Delete(int localId)
        {
            using (var conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();
                string query = @"
            UPDATE TestsPerformed
            SET IsDeleted = 1,
                SyncId = NULL,
                IsUpdated = 1
            WHERE LocalTestId = @id";

                using (var cmd = new SQLiteCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@id", localId);
                    return cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// The optional model goes straight to GetAll, and the rows are sorted by TestName. On an
        /// exception the list is returned as it stood.
        /// </summary>
        public List<TestsPerformedModel> Get(TestsPerformedModel model = null)
        {
            var list = new List<TestsPerformedModel>();
            try
            {
                list =  SQLite.GetAll(TABLE_NAME, model);
                return list.OrderBy(x => x.TestName).ToList();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "TestsPerformed.Get()");
            }
            return list;
        }

        /// <summary>
        /// Only the paging values are sent; by default that is page 1 with up to 10000 records.
        /// </summary>
        public TestsPerformedListResponse Fetch(int pagenumber = 1, int maxrecords = 10000)
        {
            var returnValue = new TestsPerformedListResponse {TestsList = new List<TestsPerformedModel>()};
            try
            {
                var dictionary = new Dictionary<string, object>
                {
                    { "pagenumber", pagenumber},
                    { "maxrecords", maxrecords},
                };

                var apiResult = ApiHelper.Execute<TestsPerformedListResponse>("api/TestsPerformed/getTestsPerformed", Method.GET, "", dictionary);
                // If Success is false, or an exception is caught (a null result also throws here),
                // the caller gets the empty TestsList created above.
                if (apiResult.Success)
                {
                    returnValue = apiResult;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "TestsPerformed.Fetch()");
            }
            return returnValue;
        }

        /// <summary>
        /// Returns the number of rows the server accepted. An exception returns 0, even when
        /// earlier rows were already recorded locally.
        /// </summary>
        public int Sync(List<TestsPerformedModel> list)
        {
            var returnValue = 0;
            try
            {
                foreach (TestsPerformedModel item in list)
                {
                        if(item.TestId == 0)
                        item.TestId = 0;
                }
                var dictionary = new Dictionary<string, List<TestsPerformedModel>>
                    {{"TestsList", list}};
                string json = JsonConvert.SerializeObject(dictionary);

                var apiResult = ApiHelper.Execute<List<SyncResult>>("api/TestsPerformed/saveTestsPerformed",
                    Method.POST, json);

                // Saving item of new Ids.
                foreach (var item in apiResult)
                {
                    // A rejected row is logged and its result handed to Save. Its local row keeps
                    // the state InsertUpdate or Delete left it in.
                    if (item.ErrorOccured)
                    {
                        CommonMethods.LogError("Sync error for entity " + item.EntityName + ", SyncId " + item.SyncId, "TestPerformedDAL.Sync");
                        item.Save();
                    }
                    else
                    {
                        returnValue++;
                        //Delete previous error logs of this item before this successful syncing.
                        var prevErrors = new SyncResult().GetAll();
                        // Same condition as in ItemTestsDAL, written in De Morgan form: an entry
                        // is dropped only when both SyncId and EntityName match.
                        prevErrors = prevErrors.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(prevErrors);

                        // Passes the table, the key column TestId, the server id and the SyncId to
                        // UpdateSyncResult for the local write-back. This method does not set
                        // IsUpdated itself.
                        SQLite.UpdateSyncResult(TABLE_NAME, "TestId", item.EntityId, item.SyncId);
                        foreach (TestsPerformedModel model in list)
                        {
                            // Only a row found by SyncId that still holds TestId 0 takes the
                            // server id, so a known TestId is never overwritten. Convert.ToInt32
                            // throws on a non-numeric EntityId, which ends in the catch.
                            var obj = list.FirstOrDefault(x => x.SyncId == item.SyncId);
                            if (obj != null && obj.TestId == 0)
                                obj.TestId = Convert.ToInt32(item.EntityId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "TestsPerformed.Sync()");
                returnValue = 0;
            }
            return returnValue;
        }

        /// <summary>
        /// Returns the number of confirmed deletions, or -1 on an exception.
        /// </summary>
        public int SyncDelete(List<DeletedItem> list)
        {
            var returnValue = 0;
            try
            {
                var dictionary = new Dictionary<string, object>
                    {{"Ids", list}};
                string json = JsonConvert.SerializeObject(dictionary);

                var apiResult = ApiHelper.Execute<List<SyncResult>>("api/TestsPerformed/deleteTestsPerformed",
                    Method.POST, json);

                foreach (var item in apiResult)
                {
                    // A failed deletion is handed to Save and its local row stays.
                    if (item.ErrorOccured)
                        item.Save();
                    else
                    {
                        returnValue++;

                        //Delete previous error logs of this item before this successful syncing.
                        var prevErrors = new SyncResult().GetAll();
                        prevErrors = prevErrors.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(prevErrors);

                        // Removes the local row matched by the server key TestId, not by
                        // LocalTestId.
                        string query = "DELETE FROM TestsPerformed where TestId = @entityId;";
                        int result = SQLiteHelper.ExecuteQuery(query, false, true,
                            new List<SQLiteParameter> { new SQLiteParameter("@entityId", item.EntityId) });
                        
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "TestsPerformed.SyncDelete()");
                returnValue = -1;
            }
            return returnValue;
        }
    }
}
