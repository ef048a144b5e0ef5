/*
 * Keeps the local SQLite StandardType table in step with the remote API. BulkInsertUpdate and
 * InsertUpdate fill the audit fields and SyncId before writing, using the logged-in user as the
 * default author. Get and GetUnsync read rows back, and Fetch downloads types from the API. Sync
 * uploads request models and, for each record the server accepts, removes its stored sync note,
 * moves the local row and its Standard children to the server's EntityId, and clears IsNew. Most
 * methods log exceptions through CommonMethods.LogError and return 0, null or an empty response
 * instead of throwing.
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
    public class StandardType
    {
        #region TABLE NAME

        private const string TABLE_NAME = "StandardType";

        #endregion TABLE NAME

        #region BulkInsertUpdate

        /// <summary>
        /// Fills only the audit fields that are missing, so values the models already carry are
        /// kept. It then writes the whole list in one BulkInsert call and returns the count
        /// BulkInsert reports, or 0 if any step throws.
        /// </summary>
        public int BulkInsertUpdate(List<StandardTypeModel> list)
        {
            var insertedItems = 0;
            try
            {
                foreach (var model in list)
                {
                    // ModifiedBy and CreatedBy fall back to the logged-in user's id only when they
                    // are null.
                    model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : Models.GetLoginParameter.UserId;
                    var modifiedOn = model.ModifiedOn;
                    if (modifiedOn == null)
                    {
                        model.ModifiedOn = DateTime.Now;
                    }
                    // A missing SyncId becomes the text of StandardID: StandardID 12 gives SyncId
                    // "12". Sync later matches server results by SyncId.
                    model.SyncId = model.SyncId != null ? model.SyncId : model.StandardID.ToString();

                    var createdOn = model.CreatedOn;
                    if (createdOn == null)
                    {
                        model.CreatedOn = DateTime.Now;
                    }
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : Models.GetLoginParameter.UserId;
                }

                insertedItems = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex) { string msg = ex.Message; CommonMethods.LogError(msg, "StandardType.BulkInsertUpdate()", false); }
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
        public int InsertUpdate(StandardTypeModel model)
        {
            // Ends as 1 when the update or insert is judged successful and stays 0 otherwise; a
            // logged exception also leaves 0.
            var affectedRows = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : Models.GetLoginParameter.UserId;
                // Unlike BulkInsertUpdate, this overwrites ModifiedOn with the current time on
                // every save.
                model.ModifiedOn = DateTime.Now;
                model.SyncId = model.SyncId != null ? model.SyncId : model.StandardID.ToString();

                model.IsUpdated = 1;

                var exists = SQLite.Exists(TABLE_NAME, model.StandardID);
                // The branch depends only on Id. An Id above 0 updates the existing row, while 0
                // or a negative Id inserts a new one.
                if (model.Id > 0)
                {
                    var result = SQLite.Update<StandardType>(TABLE_NAME, model);
                    // The update counts as a success whenever Update returns a non-null result.
                    if (result != null)
                        affectedRows++;
                }
                else
                {
                    // Creation stamps are set only on the insert path. CreatedOn is always reset
                    // to now, while CreatedBy keeps any value already present.
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : Models.GetLoginParameter.UserId;
                    // The value Insert returns becomes the model's Id, and only a positive Id
                    // counts as a successful insert.
                    model.Id = SQLite.Insert<StandardType>(TABLE_NAME, model, insertWithPK: true);
                    affectedRows = model.Id > 0 ? affectedRows + 1 : affectedRows;
                }
            }
            catch (Exception ex) { string msg = ex.Message; CommonMethods.LogError(msg, "StandardType.InsertUpdate()", false); }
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
            // Exceptions from ClearTable are not caught here, unlike in the other writers.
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
            // Deletes by StandardID, not by the local Id, using a fresh model that carries only
            // the given StandardID. Exceptions reach the caller.
            var deletedRows = Zentanor.RennoVo.SQLiteManager.SQLite.Delete(new StandardTypeModel { StandardID = id });
            return deletedRows;
        }

        #endregion Delete

        #region Get

        ///
        /// <summary>
        /// Get list of Standard Types
        ///
        /// </summary>
        ///
        /// <param name="model">Send model, filled with properties to filter the data. If null, all records will be returned</param>
        ///
        ///
        /// <returns>return list of Standard Types</returns>
        ///
        public List<StandardTypeModel> Get(StandardTypeModel model = null)
        {
            try
            {
                // A null filter is passed straight to GetAll. On an exception the method returns
                // null rather than an empty list, so callers must check for null.
                var lstStandardType = new List<StandardTypeModel>();
                lstStandardType = SQLite.GetAll<StandardTypeModel>(TABLE_NAME, model); return lstStandardType;
            }
            catch (Exception ex) { string msg = ex.Message; CommonMethods.LogError(msg, "StandardType.Get()", false); return null; }
            finally { }
        }

        #endregion Get

        #region GetUnsync

        ///
        /// <summary>
        /// Get list of Standard Types
        ///
        /// </summary>
        ///
        /// <returns>return list of Standard Types</returns>
        ///
        public List<StandardTypeModel> GetUnsync()
        {
            try
            {
                var lstStandardType = new List<StandardTypeModel>();
                // Follows the same null-on-exception rule as Get; which rows count as unsynced is
                // decided inside SQLite.GetUnsync.
                lstStandardType = SQLite.GetUnsync<StandardTypeModel>(TABLE_NAME);
                return lstStandardType;
            }
            catch (Exception ex) { string msg = ex.Message; CommonMethods.LogError(msg, "StandardType.GetUnsync()", false); return null; }
            finally { }
        }

        #endregion GetUnsync

        #region Fetch

        public StandardTypesListResponse Fetch(int pageNumber = 1, int maxRecords = 10, int standardTypeId = 0, DateTime? lastSynced = null, string searchWord = "")
        {
            // The response starts with an empty StandardTypes list, so a failed or throwing call
            // still returns a non-null list.
            var response = new StandardTypesListResponse { StandardTypes = new List<StandardTypeModel>() };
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
                // Sends a GET to the standard-types endpoint with maxrecords as its parameter. The
                // result replaces the empty default only when it reports Success.
                var res = ApiHelper.Execute<StandardTypesListResponse>("api/StandardType/GetStandardTypes", RestSharp.Method.GET, parameters: keyValuePairs);
                if (res.Success)
                {
                    response = res;
                }
            }
            catch (Exception ex) { string msg = ex.Message; CommonMethods.LogError(msg, "StandardType.Fetch()", false); }
            finally { }

            return response;
        }

        #endregion Fetch

        #region Sync

        /// <summary>
        /// Returns the number of records the server reported as saved. Any exception resets that
        /// count to 0, even when some results were already applied locally.
        /// </summary>
        public int Sync(List<StandardTypeRequestModel> list)
        {
            int savedRecords = 0;
            try
            {
                foreach (var standardType in list)
                {
                    // Records flagged IsNew are sent with StandardID 0 instead of their local id;
                    // the server's reply is tied back to the local row through SyncId.
                    if (standardType.IsNew)
                    {
                        standardType.StandardID = 0;
                    }
                }

                var keyValuePairs = new Dictionary<string, List<StandardTypeRequestModel>>
                {
                    { "StandardTypeList", list }
                };

                // Serializes to a JSON object with a single StandardTypeList property holding the
                // array of request models.
                var json = JsonConvert.SerializeObject(keyValuePairs);

                // The reply is expected to hold one SyncResult per processed record. If it comes
                // back null, the foreach below throws and the catch reports 0.
                var res = ApiHelper.Execute<List<Models.SyncResult>>("api/StandardType/SaveStandardType", RestSharp.Method.POST, json);

                foreach (var item in res)
                {
                    // Failed records are not counted; their result is persisted through Save
                    // instead of being applied.
                    if (item.ErrorOccured)
                        item.Save();
                    else
                    {
                        savedRecords++;
                        // Remove note from table once synced successfully
                        var notes = new Models.SyncResult().GetAll();

                        // Drops only the synced note.
                        notes = notes.Where(x => !(x.SyncId == item.SyncId && x.EntityName == item.EntityName)).ToList();
                        // SaveAll receives the whole filtered list, so the note store is rewritten
                        // as a whole rather than losing one entry.
                        new Models.SyncResult().SaveAll(notes);

                        // Also update the standards in table having old standardTypeId & mark isNew to false
                        SQLite.UpdateSyncResult(TABLE_NAME: TABLE_NAME, FIELD_NAME: $"{nameof(StandardTypeModel.StandardID)}", newValue: item.EntityId, whereCondition: item.SyncId, retValue: null);
                        // Standard rows that still point at the old id are repointed. With SyncId
                        // "12" and EntityId 340, every Standard row whose Standardtypeid is 12
                        // becomes 340.
                        var query = "UPDATE Standard SET Standardtypeid = @EntityId WHERE Standardtypeid = @SyncId";

                        SQLiteHelper.ExecuteQuery(query, false, true, new List<SQLiteParameter> { new SQLiteParameter("@EntityId", item.EntityId), new SQLiteParameter("@SyncId", item.SyncId) });

                        // Clears the new flag on the row now holding the returned StandardID.
                        query = "UPDATE StandardType SET IsNew = 0 WHERE StandardID = @EntityId";

                        SQLiteHelper.ExecuteQuery(query, false, true, new List<SQLiteParameter> { new SQLiteParameter("@EntityId", item.EntityId) });
                    }
                }
            }
            catch (Exception ex) { string msg = ex.Message; CommonMethods.LogError(msg, "StandardType.Sync()", false); savedRecords = 0; }
            finally { }

            return savedRecords;
        }

        #endregion Sync

        #region GetMaxStandardTypeID

        /// <summary>
        /// Opens its own connection rather than going through the SQLite manager. IFNULL makes an
        /// empty table return 0, and any error is written to the console and also returns 0.
        /// </summary>
        public int GetMaxStandardTypeID()
        {
            int maxId = 0;
            using (var connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                string query = "SELECT IFNULL(MAX(StandardID), 0) FROM StandardType";  // Get the maximum StandardID or 0 if no records exist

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

        #endregion GetMaxStandardTypeID
    }
}
