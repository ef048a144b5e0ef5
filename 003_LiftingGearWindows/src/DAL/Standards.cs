/*
 * Handles the local Standard table the same way the StandardType class handles its table: audit
 * defaults before writes, reads, an API download and an upload sync, with most exceptions logged
 * through LogError and turned into 0 or null. InsertUpdate derives SyncId from the local Id, and
 * after an insert it writes the row again so the stored SyncId equals the new Id. Sync moves
 * ItemMaster rows to the server's id before the Standard row's own StandardID is rewritten, then
 * clears IsNew by Id. CheckIfStandardsExists tests for a duplicate name within an item type.
 */
using ApiManager.Requests;
using ApiManager.Response;
using LiftingGear_Windows.Classes;
using DORVERIX.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class Standards
    {
        #region TABLE NAME

        private const string TABLE_NAME = "Standard";

        #endregion TABLE NAME

        #region BulkInsertUpdate

        /// <summary>
        /// Fills missing audit fields and a missing SyncId for each model, then writes the list
        /// with one BulkInsert call. Returns 0 if anything throws.
        /// </summary>
        public int BulkInsertUpdate(List<StandardModel> list)
        {
            var insertedItems = 0;
            try
            {
                foreach (var model in list)
                {
                    model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : Models.GetLoginParameter.UserId;
                    var modifiedOn = model.ModifiedOn;
                    if (modifiedOn == null)
                    {
                        model.ModifiedOn = System.DateTime.Now;
                    }
                    // Here a missing SyncId defaults to the StandardID text, while InsertUpdate
                    // uses the local Id instead.
                    model.SyncId = model.SyncId != null ? model.SyncId : model.StandardID.ToString();

                    var createdOn = model.CreatedOn;
                    if (createdOn == null)
                    {
                        model.CreatedOn = System.DateTime.Now;
                    }
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : Models.GetLoginParameter.UserId;
                }

                insertedItems = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex) { string msg = ex.Message; Classes.CommonMethods.LogError(msg, "Standard.BulkInsertUpdate()", false); }
            finally { }

            return insertedItems;
        }

        #endregion BulkInsertUpdate

        #region InsertUpdate

        ///
        /// <summary>
        /// This will insert record if it does not exists otherwise update it
        ///
        /// </summary>
        ///
        /// <param name="model">model to save in db</param>
        ///
        /// <returns>return success count i.e 1 for success 0 for failure</returns>
        ///
        public int InsertUpdate(StandardModel model)
        {
            // Ends as 1 for a save judged successful, and 0 on failure or on a logged exception.
            var affectedRows = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : Models.GetLoginParameter.UserId;
                model.ModifiedOn = System.DateTime.Now;
                // A null or empty SyncId falls back to the text of the local Id. For a new model
                // with Id 0 that gives "0", which the insert branch then replaces.
                model.SyncId = !string.IsNullOrEmpty(model.SyncId) ? model.SyncId : model.Id.ToString();

                model.IsUpdated = 1;

                var exists = SQLite.Exists(TABLE_NAME, model.Id);
                // An Id above 0 updates the row, counted when Update returns non-null; an Id of 0
                // or below inserts a new row.
                if (model.Id > 0)
                {
                    var result = SQLite.Update(TABLE_NAME, model);
                    if (result != null)
                        affectedRows++;
                }
                else
                {
                    model.CreatedOn = System.DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : Models.GetLoginParameter.UserId;
                    // The returned key becomes Id, say 57, and SyncId is then set to "57". The
                    // second Update stores that SyncId on the row just inserted.
                    model.Id = SQLite.Insert(TABLE_NAME, model, insertWithPK: true);
                    model.SyncId = model.Id.ToString(); // Update syncId as that will be linked to Transaction tables

                    var result = SQLite.Update(TABLE_NAME, model);
                    // Success for an insert depends only on the returned Id being positive.
                    affectedRows = model.Id > 0 ? affectedRows + 1 : affectedRows;
                }
            }
            catch (Exception ex) { string msg = ex.Message; Classes.CommonMethods.LogError(msg, "Standard.InsertUpdate()", false); }
            finally { }

            return affectedRows;
        }

        #endregion InsertUpdate

        #region Clear

        ///
        /// <summary>
        /// Clear All records
        ///
        /// </summary>
        ///
        /// <returns>return success count for success, 0 for failure</returns>
        ///
        public int Clear()
        {
            // Exceptions from ClearTable are not caught here.
            return SQLite.ClearTable(TABLE_NAME);
        }

        #endregion Clear

        #region Delete

        ///
        /// <summary>
        /// Delete Method to delete records by id
        ///
        /// </summary>
        ///
        /// <param name="id">id to be deleted</param>
        ///
        /// <returns>return success count for success, 0 for failure</returns>
        ///
        public int Delete(int id)
        {
            // Removes by StandardID using a fresh model that holds only that key; exceptions reach
            // the caller.
            var deletedRows = Zentanor.RennoVo.SQLiteManager.SQLite.Delete(new DORVERIX.Entities.StandardModel { StandardID = id });
            return deletedRows;
        }

        #endregion Delete

        #region Get

        ///
        /// <summary>
        /// Get list of Standard
        ///
        /// </summary>
        ///
        /// <param name="model">Send model, filled with properties to filter the data. If null, all records will be returned</param>
        ///
        ///
        /// <returns>return list of Standard</returns>
        ///
        public List<StandardModel> Get(StandardModel model = null)
        {
            try
            {
                // Returns null, not an empty list, when GetAll throws; a null filter is passed
                // through to GetAll.
                var lstStandard = new List<StandardModel>();
                lstStandard = SQLite.GetAll<StandardModel>(TABLE_NAME, model); return lstStandard;
            }
            catch (Exception ex) { string msg = ex.Message; Classes.CommonMethods.LogError(msg, "Standard.Get()", false); return null; }
            finally { }
        }

        #endregion Get

        #region GetUnsync

        ///
        /// <summary>
        /// Get list of Standard
        ///
        /// </summary>
        ///
        /// <returns>return list of Standard</returns>
        ///
        public List<StandardModel> GetUnsync()
        {
            try
            {
                var lstStandard = new List<StandardModel>();
                // Returns null on an exception, as Get does.
                lstStandard = SQLite.GetUnsync<StandardModel>(TABLE_NAME);
                return lstStandard;
            }
            catch (Exception ex) { string msg = ex.Message; Classes.CommonMethods.LogError(msg, "Standard.GetUnsync()", false); return null; }
            finally { }
        }

        #endregion GetUnsync

        #region Fetch

        public StandardsListResponse Fetch(int pageNumber = 1, int maxRecords = 10, int standardTypeId = 0, DateTime? lastSynced = null, string searchWord = "")
        {
            // Starts with an empty Standards list so that failures still hand back a non-null
            // list. A response replaces it only when Success is true.
            var response = new StandardsListResponse { Standards = new List<StandardModel>() };
            if (lastSynced != null)
            {
                lastSynced = lastSynced.Value.AddDays(-1);
            }
            try
            {
                var keyValuePairs = new Dictionary<string, object>
                {
                    { "maxrecords", maxRecords }
                };
                var res = ApiHelper.Execute<StandardsListResponse>("api/Standards/GetStandards", RestSharp.Method.GET, parameters: keyValuePairs);
                if (res.Success)
                {
                    response = res;
                }
            }
            catch (Exception ex) { string msg = ex.Message; Classes.CommonMethods.LogError(msg, "Standard.Fetch()", false); }
            finally { }

            return response;
        }

        #endregion Fetch

        #region Sync

        /// <summary>
        /// Counts server-confirmed saves. An exception inside the try resets the count to 0, even
        /// after some results were applied.
        /// </summary>
        public int Sync(List<StandardRequestModel> list)
        {
            int savedRecords = 0;

            // This loop sits outside the try, so a null list throws NullReferenceException to the
            // caller instead of being logged. IsNew records go out with StandardID 0.
            foreach (var standard in list)
            {
                if (standard.IsNew)
                {
                    standard.StandardID = 0;
                }
            }

            try
            {
                var keyValuePairs = new Dictionary<string, List<StandardRequestModel>>
                {
                    { "SearchStandardList", list }
                };

                // Produces a JSON object whose only property, SearchStandardList, holds the
                // request array.
                var json = JsonConvert.SerializeObject(keyValuePairs);

                // One SyncResult per record is expected back. A null reply makes the loop below
                // throw, and the catch then returns 0.
                var res = ApiHelper.Execute<List<Models.SyncResult>>("api/Standards/SaveStandard", RestSharp.Method.POST, json);

                foreach (var item in res)
                {
                    // Failed results are persisted with Save and are not counted.
                    if (item.ErrorOccured)
                        item.Save();
                    else
                    {
                        savedRecords++;
                        // Remove note from table once synced successfully
                        var notes = new Models.SyncResult().GetAll();

                        // Keeps every note except the one for the synced record of this entity.
                        notes = notes.Where(x => !(x.SyncId == item.SyncId && x.EntityName == item.EntityName)).ToList();
                        // The full remaining list is written back through SaveAll.
                        new Models.SyncResult().SaveAll(notes);

                        // Also update the items in table having old standardId & mark isNew to false
                        var query = "UPDATE ItemMaster SET StandardId = @EntityId WHERE StandardId = (SELECT StandardID FROM Standard WHERE SyncId = @SyncId)";

                        // This must run before the StandardID rewrite below, because the subquery
                        // looks up the Standard row's current StandardID by SyncId. For example,
                        // if the row with SyncId "57" holds StandardID 9 and EntityId is 210,
                        // ItemMaster rows move from StandardId 9 to 210.
                        SQLiteHelper.ExecuteQuery(query, false, true, new List<SQLiteParameter> { new SQLiteParameter("@EntityId", item.EntityId), new SQLiteParameter("@SyncId", item.SyncId) });
                        SQLite.UpdateSyncResult(TABLE_NAME: TABLE_NAME, FIELD_NAME: "StandardID", newValue: item.EntityId, whereCondition: item.SyncId, retValue: null);

                        // This matches on Id rather than StandardID and relies on SyncId holding
                        // the Id text, as InsertUpdate sets it: SyncId "57" clears IsNew on the
                        // row with Id 57.
                        query = "UPDATE Standard SET IsNew = 0 WHERE Id = @SyncId";

                        SQLiteHelper.ExecuteQuery(query, false, true, new List<SQLiteParameter> { new SQLiteParameter("@SyncId", item.SyncId) });
                    }
                }
            }
            catch (Exception ex) { string msg = ex.Message; Classes.CommonMethods.LogError(msg, "Standard.Sync()", false); savedRecords = 0; }
            finally { }

            return savedRecords;
        }

        #endregion Sync

        #region CheckIfStandardsExists

        /// <summary>
        /// Both sides are lowercased, so Hook and HOOK count as the same name within one item type,
        /// while spacing and punctuation must match exactly. A null name throws, and database
        /// errors are not caught here.
        /// </summary>
        public bool CheckIfStandardsExists(string standardName, int itemTypeId)
        {
            string checkQuery = @"
        SELECT COUNT(1)
        FROM Standard
        WHERE LOWER(Name) = @Name
          AND ItemtypeId = @ItemtypeId
    ";

            using (var connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                connection.Open();
                using (var checkCommand = new SQLiteCommand(checkQuery, connection))
                {
                    checkCommand.Parameters.AddWithValue("@Name", standardName.ToLower());  // Pass search term
                    checkCommand.Parameters.AddWithValue("@ItemtypeId", itemTypeId);
                    // The scalar count is converted to int; any value above 0 means at least one
                    // row has that name and item type.
                    var exists = Convert.ToInt32(checkCommand.ExecuteScalar()) > 0;
                    return exists;
                }
            }
        }

        #endregion CheckIfStandardsExists

        #region GetMaxStandardID

        /// <summary>
        /// Follows the same pattern as GetMaxStandardTypeID on the Standard table: its own
        /// connection, 0 for an empty table, and errors printed to the console with 0 returned.
        /// </summary>
        public int GetMaxStandardID()
        {
            int maxId = 0;
            using (var connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                string query = "SELECT IFNULL(MAX(StandardID), 0) FROM Standard";  // Get the maximum StandardID or 0 if no records exist

                using (var command = new SQLiteCommand(query, connection))
                {
                    try
                    {
                        connection.Open();
                        var result = command.ExecuteScalar();

                        // If result is not null, convert to int
                        if (result != null && int.TryParse(result.ToString(), out int id))
                        {
                            maxId = id;
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error: " + ex.Message);
                    }
                }
            }

            return maxId;  // Return the maximum ID found, or 0 if none exist
        }

        #endregion GetMaxStandardID
    }
}
