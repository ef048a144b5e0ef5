/*
 * Keeps the local SQLite ItemType table in step with the server, and answers name and id lookups
 * against it. Rows are saved locally through InsertUpdate or BulkInsertUpdate and pulled through
 * Fetch. Sync posts pending item types and, for each accepted row, rewrites the server id into
 * ItemMaster, Item_Type_Manufacturer, ItemTypeCategory and Standard rows that still hold the local
 * id. The lookup helpers (GetExistingItemType, CheckIfItemtypeExists, GetMaxItemTypeID,
 * GetSyncIdByItemTypeId) open their own connection for each call. GetMaxItemTypeID and
 * GetSyncIdByItemTypeId write errors to the console and return a default value.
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
using System.Data.SQLite;
using System.Linq;
using Zentanor.RennoVo.SQLiteManager;
using static LiftingGear_Windows.Classes.CommonMethods;

namespace LiftingGear_Windows.DAL
{
    /// <summary>
    /// Data-access class for the ItemType table; it holds no state beyond the table name.
    /// </summary>
    public class ItemType
    {
        #region Private Property

        private const string TABLE_NAME = "ItemType";

        #endregion

        #region Public Methods

        /// <summary>
        /// This method add or update from local DB
        /// </summary>
        /// <param name="list"></param>
        /// <returns>  1 if saved successfully, 0 otherwise</returns>
        public int BulkInsertUpdate(List<ItemTypeModel> list)
        {
            int result = 0;
            try
            {
                foreach (var model in list)
                {
                    // Defaults apply only to missing values. SyncId falls back to the server
                    // ItemTypeID, and both audit users fall back to the logged-in user.
                    model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                    if (model.ModifiedOn == null)
                        model.ModifiedOn = DateTime.Now;
                    model.SyncId = model.SyncId != null ? model.SyncId : model.ItemTypeID.ToString();
                    if (model.CreatedOn == null)
                        model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                }
                // The whole list is written in one BulkInsert call; on an exception the error is
                // logged and 0 is returned.
                result = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                LogError(message, "ItemType.BulkInsertUpdate()", false);
            }
            return result;
        }


        /// <summary>
        /// This method add or update from local DB
        /// </summary>
        /// <param name="model"></param>
        /// <returns>  1 if saved successfully, 0 otherwise</returns>
        public int InsertUpdate(ItemTypeModel model)
        {
            int result = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                // IsUpdated = 1 flags the row for the next Sync. SyncId is not defaulted in this
                // method, unlike BulkInsertUpdate.
                model.IsUpdated = 1;
                var exists = SQLite.Exists(TABLE_NAME, model.ItemTypeID);
                // The choice between update and insert depends on the local Id: a positive Id
                // means update, otherwise the row is inserted and the new row id is written back
                // to model.Id.
                if (model.Id > 0)
                {
                    object update = SQLite.Update(TABLE_NAME, model);
                    result = update != null ? ++result : result;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;

                    model.Id = SQLite.Insert(TABLE_NAME, model, true);
                    result = model.Id > 0 ? ++result : result;
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                LogError(message, "ItemType.InsertUpdate()", false);
            }
            return result;
        }


        /// <summary>
        /// Deleta All record from ItemType
        /// </summary>
        /// <returns>returns total number of records deleted</returns>
        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// This method deletes record from  based on id
        /// </summary>
        /// <param name="id">id to be deleted</param>
        /// <returns>  1 if successfully delete</returns>
        public int Delete(int id)
        {
            int result = SQLite.Delete(new ItemTypeModel { ItemTypeID = id });
            return result;
        }


        /// <summary>
        /// This method get all ItemType from local DB
        /// </summary>
        /// <param name="model">List results filter with model parameter</param>
        /// <returns> List of <see cref="ItemTypeModel"/></returns>
        public List<ItemTypeModel> Get(ItemTypeModel model = null)
        {
            try
            {
                var list = new List<ItemTypeModel>();
                // A null model means no filter.
                list = SQLite.GetAll<ItemTypeModel>(TABLE_NAME, model);
                return list;
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                LogError(message, "ItemType.Get()", false);
                // Unlike the other Get methods, this one returns null on failure, so callers must
                // check for null before iterating.
                return null;
            }
        }

        /// <summary>
        /// this method fetch all ItemType from Api
        /// </summary>
        /// <returns>false if faiels</returns>
        public ItemTypesListResponse Fetch(int pageNumber = 1, int maxRecords = 10, int typeId = 0, DateTime? lastSynced = null, string orderBy = "CreatedOn", string sortMethod = "DESC", string searchWord = "")
        {
            // The response starts with an empty ItemTypes list, so a failed or unsuccessful call
            // still returns a usable object.
            ItemTypesListResponse response = new ItemTypesListResponse { ItemTypes = new List<ItemTypeModel>() };
            if (lastSynced is DateTime plusTwoHoursDate)
            {
                //Minus 1 day to avoid sync issue & get all data.
                lastSynced = plusTwoHoursDate.AddDays(value: -1);
            }
            try
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("maxrecords", maxRecords);
                var result = ApiHelper.Execute<ItemTypesListResponse>("api/ItemTypes/GetItemTypes", Method.GET, parameters: parameters);
                if (result.Success)
                {
                    response = result;
                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                LogError(message, "ItemType.Fetch()", false);
            }
            return response;
        }

        /// <summary>
        /// Bulk Syncs provided list of ItemType to server and submit success and error status of each submit rows.
        /// </summary>
        /// <param name="list"></param>
        /// <returns> count of sent rows if success, -1 if failed, 0 if no pending items to sync</returns>
        public int Sync(List<ItemTypeRequestModel> list)
        {
            int count = 0;
            try
            {
                foreach (var item in list)
                {
                    // Rows flagged IsNew are sent with ItemTypeID 0, so their local numeric key is
                    // not sent as a server key. Each result is matched back to a local row through
                    // its SyncId.
                    if (item.IsNew)
                    {
                        item.ItemTypeID = 0;
                    }
                }
                //prepare payload so server can recognize
                Dictionary<string, List<ItemTypeRequestModel>> request = new Dictionary<string, List<ItemTypeRequestModel>>();
                // The list is wrapped under the key ItemTypeCategoryList before serialization.
                request.Add("ItemTypeCategoryList", list);

                string json = JsonConvert.SerializeObject(request);
                var result = ApiHelper.Execute<List<SyncResult>>("api/ItemTypes/SaveItemTypeForMobile", Method.POST, json);
                foreach (SyncResult item in result)
                {
                    // Failed results are saved for later review and skipped. Only accepted rows
                    // add to the count and get their ids rewritten.
                    if (item.ErrorOccured)
                    {
                        item.Save();
                        continue;
                    }
                    count++;
                    var errors = new SyncResult().GetAll();
                    errors = errors.Where(x => !(x.SyncId == item.SyncId && x.EntityName == item.EntityName)).ToList(); //deleting from local storage if success
                    new SyncResult().SaveAll(errors); // Safest approach is to remove it from our storage even if it is success or failed now
                    // The ItemType row identified by SyncId receives the server ItemTypeID through
                    // the shared helper.
                    SQLite.UpdateSyncResult(TABLE_NAME, "ItemTypeID", item.EntityId, item.SyncId);
                    // For example, if SyncId 12 is accepted as EntityId 345, ItemMaster rows with
                    // LocalItemTypeId 12 get ItemType 345. The next two queries do the same for
                    // Item_Type_Manufacturer and ItemTypeCategory.
                    string query = "UPDATE ItemMaster SET ItemType = @entityId WHERE LocalItemTypeId = @syncId";
                    SQLiteHelper.ExecuteQuery(query, false, true, new List<SQLiteParameter> { new SQLiteParameter("@entityId", item.EntityId), new SQLiteParameter("@syncId", item.SyncId) });
                    string query2 = "UPDATE Item_Type_Manufacturer SET ItemTypeId = @entityId WHERE LocalItemTypeId = @syncId";
                    SQLiteHelper.ExecuteQuery(query2, false, true, new List<SQLiteParameter> { new SQLiteParameter("@entityId", item.EntityId), new SQLiteParameter("@syncId", item.SyncId) });
                    string query3 = "Update ItemTypeCategory Set ItemtypeId = @entityId where LocalItemTypeId = @syncId";
                    SQLiteHelper.ExecuteQuery(query3, false, true, new List<SQLiteParameter> { new SQLiteParameter("@entityId", item.EntityId), new SQLiteParameter("@syncId", item.SyncId) });
                    // Standard rows that hold the local id (the SyncId) receive the server key.
                    string query4 = "Update Standard Set ItemtypeID = @entityId where ItemtypeID = @syncId";
                    SQLiteHelper.ExecuteQuery(query4, false, true, new List<SQLiteParameter> { new SQLiteParameter("@entityId", item.EntityId), new SQLiteParameter("@syncId", item.SyncId) });

                }
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                LogError(message, "ItemType.Sync()", false);
                // Any exception makes the method return -1, even after some rows were already
                // updated.
                count = -1;
            }
            return count;
        }

        /// <summary>
        /// Finds the first ItemType whose Name matches ignoring case, or returns null when there is
        /// no match.
        /// </summary>
        public ItemTypeModel GetExistingItemType(string itemTypeName)
        {
            using (var connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                connection.Open();

                var query = @"
                         SELECT ItemTypeID, Id, SyncId, CategoryTypeId, CreatedBy,IsNew
                         FROM ItemType
                         WHERE LOWER(Name) = LOWER(@Name)
                         LIMIT 1";

                using (var command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@Name", itemTypeName);

                    using (var reader = command.ExecuteReader())
                    {
                        // Only the first row is read, because the query has LIMIT 1.
                        if (reader.Read())
                        {
                            // ItemTypeID, Id and CategoryTypeId are read with GetInt32, which
                            // throws on NULL. SyncId maps NULL to null, and CreatedBy maps NULL to
                            // the logged-in user.
                            return new ItemTypeModel
                            {
                                ItemTypeID = reader.GetInt32(0),
                                Id = reader.GetInt32(1),
                                SyncId = reader.IsDBNull(2) ? null : reader.GetString(2),
                                CategoryTypeId = reader.GetInt32(3),
                                CreatedBy = reader.IsDBNull(4) ? GetLoginParameter.UserId : reader.GetString(4),
                                IsNew = reader.GetBoolean(5)

                            };
                        }
                    }
                }
            }
            return null; // No match found
        }

        /// <summary>
        /// Returns true when at least one ItemType name matches ignoring case.
        /// </summary>
        public bool CheckIfItemtypeExists(string ItemTypeName)
        {

            var query = @"
        SELECT COUNT(1)
        FROM ItemType
        WHERE LOWER(Name) = @Name";
            using (var connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                connection.Open();
                using (var command = new SQLiteCommand(query, connection))
                {
                    // The argument is lowercased in C# and compared with LOWER(Name) in SQL, so
                    // "Shackle" matches a stored "SHACKLE". A null argument throws on ToLower.
                    command.Parameters.AddWithValue("@Name", ItemTypeName.ToLower());
                    bool exists = Convert.ToInt32(command.ExecuteScalar()) > 0;
                    return exists;
                }
            }
        }

        /// <summary>
        /// Returns the largest ItemTypeID, or 0 when the table is empty or the query fails. For
        /// example, stored ids 3 and 7 give 7.
        /// </summary>
        public int GetMaxItemTypeID()
        {
            int maxItemTypeID = 0; // Default value in case there are no records

            using (var connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                // IFNULL turns the NULL that MAX returns on an empty table into 0.
                string query = "SELECT IFNULL(MAX(ItemTypeID), 0) FROM ItemType";

                using (var command = new SQLiteCommand(query, connection))
                {
                    try
                    {
                        connection.Open();
                        object result = command.ExecuteScalar();

                        // The scalar is parsed through its string form, so the result does not
                        // depend on which integer type SQLite hands back.
                        if (result != null && int.TryParse(result.ToString(), out int parsedResult))
                        {
                            maxItemTypeID = parsedResult;
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error: " + ex.Message);
                    }
                }
            }

            return maxItemTypeID;
        }

        /// <summary>
        /// Returns the SyncId stored for an ItemTypeID, or an empty string when no row matches or
        /// the query fails.
        /// </summary>
        public string GetSyncIdByItemTypeId(int itemTypeId)
        {
            string syncId = string.Empty;

            using (var connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                string query = "SELECT SyncId FROM ItemType WHERE ItemTypeID = @ItemTypeID";

                using (var command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@ItemTypeID", itemTypeId);

                    try
                    {
                        connection.Open();
                        object result = command.ExecuteScalar();

                        // ExecuteScalar returns null when no row matches, so syncId keeps its
                        // empty default. A NULL column comes back as DBNull, whose ToString is
                        // also empty.
                        if (result != null)
                        {
                            syncId = result.ToString();
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error: " + ex.Message);
                    }
                }
            }

            return syncId;
        }
        #endregion
    }
}
