/*
 * Keeps the local SQLite table of performed tests and exchanges its rows with the server API.
 * EnsureTable creates the table and adds the SubCategoryId column when it is missing, and
 * InsertUpdate, BulkInsertUpdate, Get and Fetch call it first. InsertUpdate stamps audit fields
 * and sets IsUpdated to 1, while Delete only flags rows. Sync posts rows and writes returned
 * server ids into TestId, and SyncDelete posts deleted ids and removes the matching rows for good.
 * A failed result is saved as a SyncResult, and a success removes the stored entry with the same
 * SyncId and EntityName.
 */
using ApiManager.Response;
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
    public class TestPerformedDAL
    {
        /// <summary>
        /// Used by the helper calls; the SQL strings in this class spell the table name out
        /// themselves, so both must change together.
        /// </summary>
        const string TABLE_NAME = "TestsPerformed";

        /// <summary>
        /// Errors are only logged, so callers carry on even when the table could not be created or
        /// altered.
        /// </summary>
        public void EnsureTable()
        {
            try
            {
                using (var con = Connections.GetSqliteConnection())
                {
                    if (con.State != System.Data.ConnectionState.Open) con.Open();
                    using (var cmd = con.CreateCommand())
                    {
                        // IF NOT EXISTS makes repeated calls harmless but leaves an existing
                        // table's columns as they are, which is why the column check follows.
                        cmd.CommandText = @"
CREATE TABLE IF NOT EXISTS TestsPerformed (
    LocalTestId INTEGER PRIMARY KEY AUTOINCREMENT,
    TestId INTEGER,
    TestName TEXT NOT NULL,
    SyncId TEXT,
    IsUpdated INTEGER,
    IsDeleted INTEGER,
    SubCategoryId INTEGER,
    CreatedOn TEXT NOT NULL,
    ModifiedOn TEXT NOT NULL,
    CreatedBy TEXT NOT NULL,
    ModifiedBy TEXT NOT NULL
);";
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "SELECT COUNT(*) FROM pragma_table_info('TestsPerformed') WHERE name = 'SubCategoryId'";
                        var exists = System.Convert.ToInt64(cmd.ExecuteScalar());
                        if (exists == 0)
                        {
                            cmd.CommandText = "ALTER TABLE TestsPerformed ADD COLUMN SubCategoryId INTEGER";
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"TestsPerformed.EnsureTable()");
            }
        }

        /// <summary>
        /// Stores the whole list in one bulk call and returns the count the helper reports, or 0 if
        /// anything throws; audit fields and IsUpdated are left as they come.
        /// </summary>
        public int BulkInsertUpdate(List<TestsPerformedModel> list)
        {
            int count = 0;
            try
            {
                // Ensure table exists before touching it
                EnsureTable();

                foreach (var item in list)
                {
                    // A row without a SyncId takes its local id as text, so a row whose
                    // LocalTestId is 0 gets SyncId "0".
                    item.SyncId = item.SyncId != null ? item.SyncId : item.LocalTestId.ToString();
                }
                count = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"TestsPerformed.BulkInsertUpdate()");
            }
            return count;
        }

        /// <summary>
        /// Saves one row and returns 1 on success, 0 otherwise; a LocalTestId above 0 selects an
        /// update, anything else an insert.
        /// </summary>
        public int InsertUpdate(TestsPerformedModel model)
        {
            int count = 0;
            try
            {
                // Ensure table exists before touching it
                EnsureTable();

                // A ModifiedBy already set is kept; only null falls back to the logged-in user.
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                // On insert LocalTestId is not yet assigned, so a new row without a SyncId is
                // given its local id once the insert has assigned it.
                model.SyncId = model.SyncId != null ? model.SyncId : model.LocalTestId.ToString();
                model.IsUpdated = 1;
                if (model.LocalTestId > 0)
                {
                    var res = SQLite.Update(TABLE_NAME, model);
                    if (res != null) count++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    // Insert's return value is taken as the new local id; 0 or less leaves count
                    // at 0.
                    model.LocalTestId = SQLite.Insert(TABLE_NAME, model, true);
                    count = model.LocalTestId > 0 ? count + 1 : count;
                    // With no SyncId given, SyncId was built from the unassigned id as "0"; if
                    // Insert returns, say, 42, it becomes "42" and a second Update stores it. A
                    // SyncId supplied by the caller is left alone.
                    if (model.LocalTestId > 0 && model.SyncId == "0")
                    {
                        model.SyncId = model.LocalTestId.ToString();
                        SQLite.Update(TABLE_NAME, model);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"TestsPerformed.InsertUpdate()");
            }
            return count;
        }

        /// <summary>
        /// Empties the whole table without calling EnsureTable or catching errors.
        /// </summary>
        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

		/// <summary>
		/// Returns the number of rows changed, 0 when no LocalTestId matches; there is no try
		/// block, so database errors reach the caller.
		/// </summary>
		public int Delete(int localId)
		{
			using (var con = new System.Data.SQLite.SQLiteConnection(Classes.Connections.GetSqliteConnection()))
			{
				con.Open();
				// Soft delete: set IsDeleted = 1 and reset sync metadata so it can be synced later
				string sql = @"
            UPDATE TestsPerformed
            SET IsDeleted = 1,
                SyncId = NULL,
                IsUpdated = 1
            WHERE LocalTestId = @id";

				using (var cmd = new System.Data.SQLite.SQLiteCommand(sql, con))
				{
					cmd.Parameters.AddWithValue("@id", localId);
					return cmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Passes the optional filter model to the helper and sorts the result by TestName; if the
		/// query throws, the empty list is returned.
		/// </summary>
		public List<TestsPerformedModel> Get(TestsPerformedModel model = null)
        {
            List<TestsPerformedModel> list = new List<TestsPerformedModel>();
            try
            {
                // Ensure table exists before querying it
                EnsureTable();

                list = SQLite.GetAll<TestsPerformedModel>(TABLE_NAME, model);
                return list.OrderBy(x => x.TestName).ToList();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"TestsPerformed.Get()");
            }
            return list;
        }

        /// <summary>
        /// Requests one page from the server, up to 10000 records by default, and stores nothing
        /// locally. The caller gets the server's response only when Success is true; otherwise, or
        /// on an exception, a response with an empty TestsList.
        /// </summary>
        public TestsPerformedListResponse Fetch(int pagenumber = 1, int maxrecords = 10000)
        {
            TestsPerformedListResponse list = new TestsPerformedListResponse()
            {
                TestsList = new List<TestsPerformedModel>(),
            };
            try
            {
                // Ensure table exists
                EnsureTable();

                Dictionary<string, object> dict = new Dictionary<string, object>()
                {
                    { "pagenumber", pagenumber },
                    { "maxrecords", maxrecords }
                };
                TestsPerformedListResponse response = ApiHelper.Execute<TestsPerformedListResponse>("api/TestsPerformed/getTestsPerformed", RestSharp.Method.GET, "", dict);
                if (response.Success)
                {
                    list = response;
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"TestsPerformed.Fetch()");
            }
            return list;
        }

        /// <summary>
        /// Posts the rows under the key TestsList and handles one SyncResult per entity. Returns
        /// the number of successes, or 0 if anything throws, even when some results were already
        /// applied locally.
        /// </summary>
        public int Sync(List<TestsPerformedModel> list)
        {
            int syncCount = 0;
            try
            {
                foreach (var item in list)
                {
                    if (item.TestId == 0) item.TestId = 0;
                }

                Dictionary<string, List<TestsPerformedModel>> data = new Dictionary<string, List<TestsPerformedModel>>
                {
                    { "TestsList", list }
                };
                string strData = JsonConvert.SerializeObject(data);
                List<SyncResult> results = ApiHelper.Execute<List<SyncResult>>("api/TestsPerformed/saveTestsPerformed", RestSharp.Method.POST, strData);

                foreach (var item in results)
                {
                    if (item.ErrorOccured)
                    {
                        // A failed result is logged and saved, so it stays among the stored
                        // SyncResults.
                        CommonMethods.LogError($"Sync error for entity {item.EntityName}, SyncId {item.SyncId}", "TestPerformedDAL.Sync");
                        item.Save();
                    }
                    else
                    {
                        syncCount++;
                        // Delete old sync
                        var storedSyncResults = new SyncResult().GetAll();
                        // This keeps every entry except the one with the same EntityName and
                        // SyncId before SaveAll, so only the entry for the SyncId that just
                        // succeeded is dropped.
                        storedSyncResults = storedSyncResults.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(storedSyncResults);

                        // Update newly synced record with the returned TestId
                        int result = SQLite.UpdateSyncResult(TABLE_NAME, nameof(TestsPerformedModel.TestId), item.EntityId, item.SyncId);

                        // Give the matching newly inserted item in this batch (TestId == 0) the returned TestId
                        foreach (var o in list)
                        {
                            // Only the first item in the batch with this SyncId can match; if two
                            // items share SyncId "7", only the earlier one receives the EntityId,
                            // and only while its TestId is still 0.
                            var match = list.FirstOrDefault(x => x.SyncId == item.SyncId);
                            if (match == o && match.TestId == 0) o.TestId = Convert.ToInt32(item.EntityId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"TestsPerformed.Sync()");
                syncCount = 0;
            }
            return syncCount;
        }

        /// <summary>
        /// Posts the deleted items under the key Ids and returns the number of successful results,
        /// or -1 if anything throws, which keeps a failure apart from zero successes.
        /// </summary>
        public int SyncDelete(List<DeletedItem> list)
        {
            int syncCount = 0;
            try
            {
                Dictionary<string, object> data = new Dictionary<string, object>();
                data.Add("Ids", list);
                string strData = JsonConvert.SerializeObject(data);
                List<SyncResult> results = ApiHelper.Execute<List<SyncResult>>("api/TestsPerformed/deleteTestsPerformed", RestSharp.Method.POST, strData);
                foreach (var item in results)
                {
                    // Failed results are saved without being logged, unlike in Sync, and the local
                    // row stays.
                    if (item.ErrorOccured)
                        item.Save();
                    else
                    {
                        syncCount++;

                        // Delete all unwanted sync
                        var storedSyncResults = new SyncResult().GetAll();
                        storedSyncResults = storedSyncResults.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(storedSyncResults);

                        // The row is removed for good and matched by the server id in TestId, not
                        // by LocalTestId.
                        string sql = "DELETE FROM TestsPerformed where TestId = @id;";
                        var parameters = new List<SQLiteParameter> { new SQLiteParameter("@id", item.EntityId) };
                        int result = SQLiteHelper.ExecuteQuery(sql, false, true, parameters);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"TestsPerformed.SyncDelete()");
                syncCount = -1;
            }
            return syncCount;
        }
    }
}
