/*
 * Keeps the links between item types and manufacturers in the local Item_Type_Manufacturer table
 * and downloads the full list from the server. Before calling the SQLite helper, the write methods
 * fill any null ModifiedBy, ModifiedOn, CreatedBy and CreatedOn with GetLoginParameter.UserId and
 * DateTime.Now, and set a missing SyncId to the Id as text. InsertUpdate updates when Id is
 * positive and inserts otherwise. Rows can be read three ways: through the helper's GetAll, or
 * through two hand-written queries over differently named sources that read differently spelled id
 * columns. Several methods catch errors and return 0, null or an empty result instead of throwing.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using RestSharp;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class ItemTypeManufacturer
    {
        /// <summary>
        /// The hand-written query in GetByItemTypeId reads ItemTypeManufacturer, without
        /// underscores, instead of this constant; GetByItemTypeIdAndManufacturerId uses this table
        /// name literally.
        /// </summary>
        const string TABLE_NAME = "Item_Type_Manufacturer";

        public int BulkInsertUpdate(List<ItemTypeManufacturerModel> list)
        {
            int Result = 0;
            try
            {
                foreach (var item in list)
                {
                    // Only null fields are filled, so values that came from the server survive.
                    // DateTime.Now is read separately for ModifiedOn and CreatedOn, so the two
                    // stamps on one row can differ by a few ticks.
                    item.ModifiedBy = item.ModifiedBy != null ? item.ModifiedBy : GetLoginParameter.UserId;
                    item.ModifiedOn = item.ModifiedOn != null ? item.ModifiedOn : DateTime.Now;
                    item.SyncId = item.SyncId != null ? item.SyncId : item.Id.ToString();
                    item.CreatedOn = item.CreatedOn != null ? item.CreatedOn : DateTime.Now;
                    item.CreatedBy = item.CreatedBy != null ? item.CreatedBy : GetLoginParameter.UserId;
                }

                Result = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                // On any exception, including a null list, the error is logged and 0 is returned.
                CommonMethods.LogError(error, "Item_Type_Manufacturer.BulkInsertUpdate()");
            }

            return Result;
        }

        public int InsertUpdate(ItemTypeManufacturerModel model)
        {
            int Result = 0;

            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = model.ModifiedOn != null ? model.ModifiedOn : DateTime.Now;
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                // IsUpdated is set before the branch, so inserted rows are flagged as well as
                // updated ones.
                model.IsUpdated = 1;
                var IsUpdating = SQLite.Exists(TABLE_NAME, model.Id);
                // A positive Id selects Update; Id 0 or a negative Id selects Insert.
                if(model.Id > 0)
                {
                   
                    var x = SQLite.Update(TABLE_NAME, model);
                    if (x != null)
                        Result++;
                }
                else
                {
                    // CreatedOn and CreatedBy are filled only on the insert path; an update keeps
                    // whatever values the model carries, including null.
                    model.CreatedOn = model.CreatedOn != null ? model.CreatedOn : DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;

                    // Insert's return value becomes the new Id, and Result is 1 only if that Id is
                    // positive.
                    model.Id = SQLite.Insert(TABLE_NAME, model, true);
                    Result = model.Id > 0 ? Result + 1 : Result;
                }
               




            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "Item_Type_Manufacturer.InsertUpdate()");
            }

            return Result;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            // Builds a model with only Id set and passes no table name to the helper.
            return SQLite.Delete(new ItemTypeManufacturerModel { Id = id });
        }   
        public int Delete(int itemtypeid,int manid)
        {
            // Both ids are integers formatted into the SQL text; for example ids 5 and 9 give
            // "Delete from Item_Type_Manufacturer where ItemTypeId = 5 and ManufacturerId = 9".
            var query = "Delete from {0} where ItemTypeId = {1} and ManufacturerId = {2}";
            query = string.Format(query, TABLE_NAME, itemtypeid, manid);
            var result =  SQLite.RunQuery(query, true);
           
            // The value 1 is returned without looking at RunQuery's result, so it does not tell
            // the caller how many rows were removed.
            return 1;
        }


        /// <summary>
        /// Unlike ItemTypeCategory.Get, this method returns null on error, so callers must check
        /// for null before using the list.
        /// </summary>
        public List<ItemTypeManufacturerModel> Get(ItemTypeManufacturerModel model = null)
        {
            try
            {

                List<ItemTypeManufacturerModel> list = new List<ItemTypeManufacturerModel>();
                list = SQLite.GetAll<ItemTypeManufacturerModel>(TABLE_NAME, model);

                return list;


            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "Item_Type_Manufacturer.Get()");

                return null;
            }
        }

        /// <summary>
        /// The default response, holding an empty list, is returned unless the server reports
        /// success. A null result makes the Success check throw inside the try, where the error is
        /// logged.
        /// </summary>
        public ItemTypeManufacturerListResponse Fetch( int pagenumber = 1, int maxrecords = 10000)
        {
            ItemTypeManufacturerListResponse l = new ItemTypeManufacturerListResponse
            {
                ItemType_M_List = new List<ItemTypeManufacturerModel>()
            };
            try
            {
                
                Dictionary<string, object> fields = new Dictionary<string, object>();

                fields.Add("maxrecords", maxrecords);
                // Only maxrecords is sent, so the server decides the paging; the default asks for
                // up to 10000 records.
                var result = ApiHelper.Execute<ItemTypeManufacturerListResponse>("api/itemTypeManufacturer/getAllItemTypesManufacturer", Method.GET, "",fields);

                if (result.Success)
                {
                    l = result;
                }


            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "Item_Type_Manufacturer.Fetch()");
            }

            return l;
        }



        /// <summary>
        /// Errors here are written to the console rather than through CommonMethods.LogError, and
        /// any rows read before the failure are still returned.
        /// </summary>
        public List<ItemTypeManufacturerModel> GetByItemTypeId(int itemTypeId)
        {
            List<ItemTypeManufacturerModel> manufacturers = new List<ItemTypeManufacturerModel>();

            try
            {
                // This query reads ItemTypeManufacturer, the view of Item_Type_Manufacturer that
                // names the ItemTypeManufacturerId column read below, and filters on ItemTypeId.
                string query = "SELECT * FROM ItemTypeManufacturer WHERE ItemTypeId = @ItemTypeId";

                // Create a SQLiteCommand object
                using (SQLiteCommand command = new SQLiteCommand(query, Connections.GetSqliteConnection()))
                {
                    command.Parameters.AddWithValue("@ItemTypeId", itemTypeId);

                    // Execute the command and retrieve the data
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        // Iterate through the result set
                        while (reader.Read())
                        {
                            // Create a new ItemTypeManufacturerModel object and populate it with data from the result set
                            ItemTypeManufacturerModel manufacturer = new ItemTypeManufacturerModel
                            {
                                ItemTypeManufactureId = Convert.ToInt32(reader["ItemTypeManufacturerId"]),
                                ItemTypeId = Convert.ToInt32(reader["ItemTypeId"]),
                                ManufacturerId = Convert.ToInt32(reader["ManufacturerId"]),
                                LocalManId = Convert.ToInt32(reader["LocalManId"]),
                                SyncId = reader["SyncId"].ToString(),
                            };

                            // Add the manufacturer to the list
                            manufacturers.Add(manufacturer);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Handle any potential errors
                Console.WriteLine("Error fetching manufacturers: " + ex.Message);
            }

            // Return the list of manufacturers
            return manufacturers;
        }

        public ItemTypeManufacturerModel GetByItemTypeIdAndManufacturerId(int itemTypeId,int manufacturerId)
        {
            // This method opens and disposes its own connection, while GetByItemTypeId hands the
            // result of Connections.GetSqliteConnection straight to the command.
            using (SQLiteConnection connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                connection.Open();

                // The query reads the underscored table and expects a column named
                // ItemTypeManufactureId, whereas GetByItemTypeId reads ItemTypeManufacturerId from
                // the other source.
                string query = "SELECT * FROM Item_Type_Manufacturer WHERE ItemTypeId = @ItemTypeId AND ManufacturerId = @ManufacturerId";

                using (SQLiteCommand command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@ItemTypeId", itemTypeId);
                    command.Parameters.AddWithValue("@ManufacturerId", manufacturerId);

                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        // Only the first matching row is used. If no row matches, the connection
                        // is disposed and null is returned. LocalManId and SyncId are not filled
                        // on the returned model.
                        if (reader.Read())
                        {
                            return new ItemTypeManufacturerModel
                            {
                                ItemTypeManufactureId = Convert.ToInt32(reader["ItemTypeManufactureId"]),
                                ItemTypeId = Convert.ToInt32(reader["ItemTypeId"]),
                                ManufacturerId = Convert.ToInt32(reader["ManufacturerId"]),
                         
                            };
                        }
                    }
                }
            }

            return null;
        }


    }
}
