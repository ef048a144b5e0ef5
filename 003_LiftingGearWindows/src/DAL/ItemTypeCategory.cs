/*
 * Reads and writes item-type-to-category rows, both in the local SQLite table through the static
 * SQLite helper and on the server through ApiHelper. BulkInsertUpdate and InsertUpdate first give
 * any row with a null SyncId its Id as text. InsertUpdate then updates the row when Id is positive
 * and inserts it otherwise, copying the new key back onto the model. Get and Fetch log failures
 * through CommonMethods.LogError and return an empty list instead of throwing.
 * GetCategoriesByItemTypeId skips the helper: it opens its own connection and maps four integer
 * columns per row by hand.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using System;
using System.Collections.Generic;
using RestSharp;
using System.Data.SQLite;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class ItemTypeCategory
    {
        /// <summary>
        /// Every helper call in this class uses this constant, but GetCategoriesByItemTypeId writes
        /// the table name literally in its SQL, so renaming the table means changing both places.
        /// </summary>
        const string TABLE_NAME = "ItemTypeCategory";

        public int BulkInsertUpdate(List<ItemTypeCategoryModel> list)
        {
            int Result = 0;
            try
            {
                foreach (var item in list)
                {
                    // Only a null SyncId is replaced, so an existing value, even an empty string,
                    // is kept; for example a row with Id 42 and no SyncId gets "42".
                    item.SyncId = item.SyncId != null ? item.SyncId : item.Id.ToString();
                }

                // If the list is null, the foreach throws and the catch below logs the error. On
                // any exception the method returns 0.
                Result = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "ItemTypeCategory.BulkInsertUpdate()");
            }

            return Result;
        }

        public int InsertUpdate(ItemTypeCategoryModel model)
        {
            int Result = 0;

            try
            {
                // SyncId is filled before the insert branch runs, so a new row arriving with Id 0
                // gets SyncId "0", not the key that Insert assigns.
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();

              bool IsUpdateing =  SQLite.Exists(TABLE_NAME, model.Id);
                // Any positive Id counts as an existing row and is sent to Update; Id 0 or a
                // negative Id is inserted.
                if(model.Id >0)
                {
                    // IsUpdated is set to 1 only on this update path; a new row keeps whatever
                    // IsUpdated value it came with.
                    model.IsUpdated = 1;
                    var x = SQLite.Update(TABLE_NAME, model);
                    // Update's result is only checked against null, so any non-null return counts
                    // as one saved row.
                    if (x != null)
                        Result++;
                }
                else
                {
                    // Insert's return value becomes the model's Id and is also copied to
                    // ItemtypeCategoryId, so after an insert both fields hold the same key. Result
                    // becomes 1 only if that key is positive.
                    model.Id = SQLite.Insert(TABLE_NAME, model, true);
                    model.ItemtypeCategoryId = model.Id;

                    Result = model.Id > 0 ? Result + 1 : Result;
                }






            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "ItemTypeCategory.InsertUpdate()");
            }

            return Result;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(ItemTypeCategoryModel model)
        {
            // No table name is passed here, unlike DeleteAll, which names TABLE_NAME and a column
            // explicitly.
            return SQLite.Delete(model);
        } 
        
        public int DeleteAll(int itemtypeid)
        {
            // Removes every row whose ItemtypeId column equals the given id; the id is passed to
            // the helper as a string.
            return SQLite.Delete(TABLE_NAME,"ItemtypeId",itemtypeid.ToString());
        }



        /// <summary>
        /// A null model is passed straight to GetAll, and the helper decides how it filters. On
        /// error the empty list created above is returned.
        /// </summary>
        public List<ItemTypeCategoryModel> Get(ItemTypeCategoryModel model = null)
        {
            List<ItemTypeCategoryModel> list = new List<ItemTypeCategoryModel>();
            try
            {


                list = SQLite.GetAll<ItemTypeCategoryModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "ItemTypeCategory.Get()");
            }

            

            return list;
        }

        /// <summary>
        /// The request path always carries itemTypeId=0 and CategoryId=0; the two arguments travel
        /// only in the fields dictionary, under the keys "itmetypeid" and "categoryid". The
        /// deserialized list is returned as received.
        /// </summary>
        public List<ItemTypeCategoryModel> Fetch(int ItemTypeId = 0,int CategoryId=0)
        {
            List<ItemTypeCategoryModel> list = new List<ItemTypeCategoryModel>();
            try
            {


                Dictionary<string, object> fields = new Dictionary<string, object>();
                fields.Add("itmetypeid", ItemTypeId);
                fields.Add("categoryid", CategoryId);


                var result = ApiHelper.Execute<List<ItemTypeCategoryModel>>("api/itemTypes/getItemTypesCategory?itemTypeId=0&CategoryId=0", Method.GET, "",fields);
                list = result;
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "ItemTypeCategory.Fetch()");
            }
            return list;
        }


        public List<ItemTypeCategoryModel> GetCategoriesByItemTypeId(int itemTypeId)
        {

            List<ItemTypeCategoryModel> categoryList = new List<ItemTypeCategoryModel>();

            // The connection, command and reader each sit in a using block, so all three are
            // closed when the method returns or throws. Nothing here catches exceptions, so errors
            // reach the caller.
            using (SQLiteConnection connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                connection.Open();

                string query = "SELECT * FROM ItemTypeCategory WHERE ItemtypeId = @ItemTypeId";

                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@ItemTypeId", itemTypeId);

                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // GetInt32 throws if any of these four columns holds NULL or a
                            // non-integer value. Fields not listed here keep their defaults.
                            ItemTypeCategoryModel category = new ItemTypeCategoryModel
                            {


                                CategoryId = reader.GetInt32(reader.GetOrdinal("CategoryId")),
                                ItemtypeId = reader.GetInt32(reader.GetOrdinal("ItemtypeId")),
                                ItemtypeCategoryId = reader.GetInt32(reader.GetOrdinal("ItemtypeCategoryId")),
                                LocalItemTypeId = reader.GetInt32(reader.GetOrdinal("LocalItemTypeId")),
                            };

                            categoryList.Add(category);
                        }
                    }
                }
            }

            return categoryList;
        }


    }
}
