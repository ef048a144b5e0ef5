/*
 * Keeps a local SQLite table of item tests in step with a remote API. Local edits go through
 * InsertUpdate and Delete, which set IsUpdated to 1 and give SyncId the text of LocalTestId when
 * it has none. BulkInsertUpdate and Clear load or empty the table wholesale. Fetch pulls pages of
 * rows from the server, Sync posts changed rows and writes back the server ItemTestId for each
 * accepted row, and SyncDelete asks the server to delete ids and then removes the matching local
 * rows. Most methods catch exceptions, log them and return a neutral value; Delete lets them reach
 * the caller.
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
    public class ItemTestsDAL
    {
        private const string TABLE_NAME = "ItemTests";

        /// <summary>
        /// Adds new item tests, and updates existing item tests (according to ItemTestId).
        /// </summary>
        /// <param name="list"></param>
        /// <returns>No. of records affected in database.</returns>
        public int BulkInsertUpdate(List<ItemTestsModel> list)
        {
            int returnValue = 0;
            try
            {
                // A row without SyncId gets its LocalTestId as text, so LocalTestId 12 gives "12"
                // and a row with LocalTestId 0 gets "0". A SyncId that is already set, even an
                // empty string, is kept.
                foreach (ItemTestsModel item in list)
                {
                   item.SyncId = (item.SyncId != null) ? item.SyncId : item.LocalTestId.ToString();
                }
				// The result is whatever BulkInsert reports; an exception is logged and leaves 0.
				returnValue = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "ItemTests.BulkInsertUpdate()");
            }
            return returnValue;
        }
        /// <summary>
        /// Saves one model: LocalTestId above 0 means update, anything else means insert. Returns 1
        /// when the row was written and 0 otherwise, including after a logged exception. IsUpdated
        /// is set to 1 on both paths, and only Sync sets it back to 0.
        /// </summary>
        public int InsertUpdate(ItemTestsModel model)
        {
            int returnValue = 0;
            try
            {
                model.ModifiedBy = (model.ModifiedBy != null) ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                model.IsUpdated = 1;
                if (model.LocalTestId > 0)
                {
                    // An existing row whose SyncId is missing or "0" takes its own key, so
                    // LocalTestId 7 gives SyncId "7".
                    if (string.IsNullOrEmpty(model.SyncId) || model.SyncId == "0")
                        model.SyncId = model.LocalTestId.ToString();
                    var idx = SQLite.Update(TABLE_NAME, model);
                    // Only a null result from Update counts as failure here.
                    if (idx != null)
                        returnValue++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = (model.CreatedBy != null) ? model.CreatedBy : GetLoginParameter.UserId;
                    // The key isn't known before the insert, so SyncId starts out null and is
                    // filled in once Insert returns the new LocalTestId.
                    model.SyncId = null;
                    model.LocalTestId = SQLite.Insert(TABLE_NAME, model, true);
                    if (model.LocalTestId > 0)
                    {
                        model.SyncId = model.LocalTestId.ToString();
                        // Trace: Insert returns 42, so SyncId becomes "42" in memory and this
                        // UPDATE writes the same value to the stored row.
                        SQLiteHelper.ExecuteQuery("UPDATE ItemTests SET SyncId = @syncId WHERE LocalTestId = @id", false, true,
                            new List<SQLiteParameter>
                            {
                                new SQLiteParameter("@syncId", model.LocalTestId.ToString()),
                                new SQLiteParameter("@id", model.LocalTestId)
                            });
                        returnValue++;
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "ItemTests.InsertUpdate()");
            }
            return returnValue;
        }
        public int Clear() => SQLite.ClearTable(TABLE_NAME);
        /// <summary>
        /// Soft delete by LocalTestId. The row stays with IsDeleted 1 and IsUpdated 1 and loses its
        /// SyncId. Returns the affected row count, which is 0 for an unknown id. This method has no
        /// catch, so database errors reach the caller.
        /// </summary>
        public int Delete(int localId)
        {
            using (var conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();
                string query = @"
            UPDATE ItemTests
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
        /// The optional model is passed straight to GetAll, and the rows come back sorted by
        /// ItemId, then TestId. On an exception the list is returned as it stood when the error
        /// occurred.
        /// </summary>
        public List<ItemTestsModel> Get(ItemTestsModel model = null)
        {
            var list = new List<ItemTestsModel>();
            try
            {
                list = SQLite.GetAll(TABLE_NAME, model);
                return list.OrderBy(x => x.ItemId).ThenBy(x => x.TestId).ToList();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "ItemTests.Get()");
            }
            return list;
        }
        /// <summary>
        /// All four values are sent as request parameters under the names shown. Zero for itemId or
        /// testId is sent as is.
        /// </summary>
        public ItemTestsListResponse Fetch(int itemId = 0, int testId = 0, int pagenumber = 1, int maxrecords = 10000)
        {
            var returnValue = new ItemTestsListResponse {ItemTestsList = new List<ItemTestsModel>()};
            try
            {
                var dictionary = new Dictionary<string, object>
                {
                    { "ItemId", itemId},
                    { "TestId", testId},
                    { "pagenumber", pagenumber},
                    { "maxrecords", maxrecords},
                };

                var apiResult = ApiHelper.Execute<ItemTestsListResponse>("api/TestsPerformed/getItemTests", Method.GET, "", dictionary);
                // If Success is false, or an exception is caught (a null result also throws here),
                // the caller gets the empty list created above.
                if (apiResult.Success)
                {
                    returnValue = apiResult;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "ItemTests.Fetch()");
            }
            return returnValue;
        }
        /// <summary>
        /// Returns the number of rows the server accepted. An exception ends the loop and returns
        /// 0, even when earlier rows were already written back locally.
        /// </summary>
        public int Sync(List<ItemTestsModel> list)
        {
            var returnValue = 0;
            try
            {
                // Every SyncId is overwritten with LocalTestId as text, including one cleared by
                // Delete. Each returned SyncResult.SyncId can then be matched against LocalTestId
                // in the UPDATE below.
                foreach (ItemTestsModel item in list)
                {
                    item.SyncId = item.LocalTestId.ToString();
                }
                var dictionary = new Dictionary<string, List<ItemTestsModel>> {{"ItemTestsList", list}};
                string json = JsonConvert.SerializeObject(dictionary);

                var apiResult = ApiHelper.Execute<List<SyncResult>>("api/TestsPerformed/saveItemTests",
                    Method.POST, json);

                // Saving item of new Ids.
                foreach (var item in apiResult)
                {
                    // A rejected row is logged and its result handed to Save. Its local row is
                    // left unchanged, so IsUpdated stays 1.
                    if (item.ErrorOccured)
                    {
                        CommonMethods.LogError("Sync error for entity " + item.EntityName + ", SyncId " + item.SyncId, "ItemTestsDAL.Sync");
                        item.Save();
                    }
                    else
                    {
                        returnValue++;
                        //Delete previous error logs of this item before this successful syncing.
                        var prevErrors = new SyncResult().GetAll();
                        // Keeps every logged error except those of this entity type with this SyncId,
                        // then rewrites the log with them. This drops earlier errors for the item
                        // that has just synced.
                        prevErrors = prevErrors.Where(x => !(x.SyncId == item.SyncId && x.EntityName == item.EntityName)).ToList();
                        new SyncResult().SaveAll(prevErrors);

                        // Stores the server key in ItemTestId and clears IsUpdated for the row
                        // whose LocalTestId equals the returned SyncId.
                        SQLiteHelper.ExecuteQuery("UPDATE ItemTests SET ItemTestId = @entityId, IsUpdated = 0 WHERE LocalTestId = @syncId", false, true,
                            new List<SQLiteParameter>
                            {
                                new SQLiteParameter("@entityId", item.EntityId),
                                new SQLiteParameter("@syncId", item.SyncId)
                            });
                        // Mirrors the write-back in the caller's list. Convert.ToInt32 throws on a
                        // non-numeric EntityId, which sends control to the catch and makes the
                        // result 0.
                        var obj = list.FirstOrDefault(x => x.SyncId == item.SyncId);
                        if (obj != null)
                        {
                            obj.ItemTestId = Convert.ToInt32(item.EntityId);
                            obj.IsUpdated = 0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "ItemTests.Sync()");
                returnValue = 0;
            }
            return returnValue;
        }
        /// <summary>
        /// Returns the number of deletions the server confirmed. On an exception it returns -1,
        /// where Sync returns 0.
        /// </summary>
        public int SyncDelete(List<DeletedItem> list)
        {
            var returnValue = 0;
            try
            {
                var dictionary = new Dictionary<string, object>
                    { {"Ids", list}};
                string json = JsonConvert.SerializeObject(dictionary);

                var apiResult = ApiHelper.Execute<List<SyncResult>>("api/TestsPerformed/deleteItemTests",
                    Method.POST, json);

                foreach (var item in apiResult)
                {
                    // A failed deletion is handed to Save and its local row is kept.
                    if (item.ErrorOccured)
                        item.Save();
                    else
                    {
                        returnValue++;
                        //Delete previous error logs of this item before this successful syncing.
                        var prevErrors = new SyncResult().GetAll();
                        // Same filter as in Sync: an entry survives unless both SyncId and
                        // EntityName match this result.
                        prevErrors = prevErrors.Where(x => !(x.SyncId == item.SyncId && x.EntityName == item.EntityName)).ToList();
                        new SyncResult().SaveAll(prevErrors);

                        // The local row is matched by the server key ItemTestId, not by
                        // LocalTestId.
                        string query = "DELETE FROM ItemTests where ItemTestId = @entityId;";
                        int result = SQLiteHelper.ExecuteQuery(query, false, true,
                            new List<SQLiteParameter> { new SQLiteParameter("@entityId", item.EntityId) });
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "ItemTests.SyncDelete()");
                returnValue = -1;
            }
            return returnValue;
        }
    }
}
