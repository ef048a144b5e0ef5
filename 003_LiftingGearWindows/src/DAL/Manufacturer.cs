/*
 * Mirrors the server's manufacturers into the local SQLite Manufacturer table and pushes local
 * ones back. Fetch pulls manufacturers and BulkInsertUpdate stores them. InsertUpdate saves single
 * edits and matches on name and address when no Id is known, so the same manufacturer is not added
 * twice. Sync uploads the list, then for each accepted record repoints ItemMaster and
 * Item_Type_Manufacturer rows linked by the local key and clears IsNew. The remaining lookups open
 * their own connections and read single rows or values.
 */
using DORVERIX.Entities;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace LiftingGear_Windows.DAL
{
    public class Manufacturer
    {
        private const string TABLE_NAME = "Manufacturer";

        /// <summary>
        /// Before one BulkInsert, a missing SyncId takes ManufactureId as text and a null Address
        /// becomes an empty string. Any exception is logged and returns 0 with nothing inserted.
        /// </summary>
        public int BulkInsertUpdate(List<ManufacturerModel> list)
        {
            int count = 0;
            try
            {
                foreach (ManufacturerModel model in list)
                {
                    model.SyncId = model.SyncId != null ? model.SyncId : model.ManufactureId.ToString();
               
                    model.Address = model.Address == null ? "" : model.Address;
                }
                count = Zentanor.RennoVo.SQLiteManager.SQLite.BulkInsert(TABLE_NAME, list);

            }
            catch (Exception e)
            {
                string error = e.Message;
                Classes.CommonMethods.LogError(error, "Manufacturer.Sync()", false);
            }

            return count;
        }

        /// <summary>
        /// Returns 1 when the row is updated or inserted, and 0 otherwise or after a logged
        /// exception. IsUpdated is set to 1 on every call.
        /// </summary>
        public int InsertUpdate(ManufacturerModel model)
        {
            int count = 0;
            try
            {
                model.IsUpdated = 1;

                bool exists = false;

                // Check for existing record by Id if it's greater than 0
                if (model.Id > 0)
                {
                    exists = Zentanor.RennoVo.SQLiteManager.SQLite.Exists(TABLE_NAME, model.Id);
                }
                else
                {
                    // Check for existing record by ManufactureName and Address if Id is not greater than 0
                    var existingManufacturer = Zentanor.RennoVo.SQLiteManager.SQLite.GetManufactureByNameAndAddress(TABLE_NAME, model.ManufactureName, model.Address);


                    if (existingManufacturer != null)
                    {
                        // Set the existing model properties
                        model.Id = existingManufacturer.Id;
                        model.SyncId = Convert.ToString(existingManufacturer.SyncId);
                        model.ManufactureId = existingManufacturer.ManufactureId;
                    }
                }

                if (model.Id > 0)
                {
                    var update = Zentanor.RennoVo.SQLiteManager.SQLite.Update(TABLE_NAME, model);
                    if (update != null)
                        count++;
                }
                else
                {
                    // The key from Insert is written back into the model, and a non-positive
                    // result leaves the count at 0.
                    model.Id = Zentanor.RennoVo.SQLiteManager.SQLite.Insert(TABLE_NAME, model, true);
                    count = model.Id > 0 ? count + 1 : count;
                }
            }
            catch (Exception e)
            {
                string error = e.Message;
                Classes.CommonMethods.LogError(error, "Manufacturer.Sync()", false);
            }

            return count;
        }



        public int Clear()
        {
            return Zentanor.RennoVo.SQLiteManager.SQLite.ClearTable(TABLE_NAME);
        }

        public int Delete(int id)
        {
            // Rows are deleted by ManufactureId, not by the local Id column.
            int count = Zentanor.RennoVo.SQLiteManager.SQLite.Delete(new ManufacturerModel { ManufactureId = id });
            return count;
        }

        /// <summary>
        /// Returns the rows matching the optional filter model, or null when the read throws, so
        /// callers need a null check.
        /// </summary>
        public List<ManufacturerModel> Get(ManufacturerModel model = null)
        {
            try
            {
                List<ManufacturerModel> list = new List<ManufacturerModel>();
     
                    list = Zentanor.RennoVo.SQLiteManager.SQLite.GetAll<ManufacturerModel>(TABLE_NAME, model);

                return list;
            }
            catch (Exception e)
            {
                string error = e.Message;
                Classes.CommonMethods.LogError(error, "Manufacturer.Sync()", false);
                return null;
            }
        }

        /// <summary>
        /// Requests manufacturers with maxrecords, manufacturerId, orderBy and sortingMethod as
        /// parameters; the defaults ask for up to 10000 rows sorted by ManufactureId ascending. On
        /// failure the caller gets a response with an empty ManufactureList.
        /// </summary>
        public ApiManager.Response.ManufacturerListResponse Fetch(int pagenumber = 1, int maxrecords = 10000, int manufacturerId = 0
            , string orderBy = "ManufactureId", string sortingMethod = "ASC")
        {
            ApiManager.Response.ManufacturerListResponse list = new ApiManager.Response.ManufacturerListResponse()
            {
                ManufactureList = new List<ManufacturerModel>()
            };
            try
            {
                Dictionary<string, object> param = new Dictionary<string, object>();
                param.Add("maxrecords", maxrecords);
                param.Add("manufacturerId", manufacturerId);
                param.Add("orderBy", orderBy);
                param.Add("sortingMethod", sortingMethod);

                var response = Classes.ApiHelper.Execute<ApiManager.Response.ManufacturerListResponse>("api/manufacturer/getManufacturer", RestSharp.Method.GET, "", param);

                if (response.Success)
                {
                    list = response;
                }
            }
            catch (Exception e)
            {
                string err = e.Message;
                Classes.CommonMethods.LogError(err, "Manufacturer.Fetch()", false);
            }
            return list;
        }

        public int Sync(List<ApiManager.Requests.ManufacturerRequestModel> list)
        {
            int count = 0;
            try
            {
                // Entries flagged IsNew are sent with ManufactureId 0. The caller's objects are
                // changed in place and keep that value afterwards.
                foreach (var li in list)
                {
                    if (li.IsNew)
                    {
                        li.ManufactureId = 0;
                    }
                }

                // The list is sent wrapped in an object under the key SearchManufacturerList.
                var param = new Dictionary<string, List<ApiManager.Requests.ManufacturerRequestModel>>();
                param.Add("SearchManufacturerList", list);
                var temp = Newtonsoft.Json.JsonConvert.SerializeObject(param);

                var result = Classes.ApiHelper.Execute<List<Models.SyncResult>>("api/manufacturer/saveManufacturer", RestSharp.Method.POST, temp);
                foreach (var item in result)
                {
                    if (item.ErrorOccured)
                        item.Save();
                    else
                    {
                        count++;
                        List<Models.SyncResult> oldSyncList = new Models.SyncResult().GetAll();
                        // Keeps every stored sync result except those with this SyncId and entity
                        // name, then saves the list back even when nothing was removed.
                        oldSyncList = oldSyncList.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new Models.SyncResult().SaveAll(oldSyncList);


                        Zentanor.RennoVo.SQLiteManager.SQLite.UpdateSyncResult(TABLE_NAME, "ManufactureId", item.EntityId, item.SyncId);

                        // SyncId serves as the local key and EntityId as the server key. With
                        // SyncId 7 and EntityId 120, ItemMaster rows with LocalManufactureId 7 get
                        // ManufacturerId 120. Matching Item_Type_Manufacturer rows get
                        // manufacturerid 120, with itemtypemanufactureid copied from their own id,
                        // and Manufacturer row 7 has IsNew cleared.
                        string query = "UPDATE ItemMaster SET ManufacturerId = @EntityId WHERE LocalManufactureId = @SyncId";
                        Zentanor.RennoVo.SQLiteManager.SQLiteHelper.ExecuteQuery(query, false, true, new List<SQLiteParameter>
                        {
                            new SQLiteParameter("@EntityId", item.EntityId),
                            new SQLiteParameter("@SyncId", item.SyncId)
                        });

                        string updateQuery2 = "Update Item_Type_Manufacturer Set manufacturerid = @EntityId, itemtypemanufactureid = id where localmanid = @SyncId";
                        Zentanor.RennoVo.SQLiteManager.SQLiteHelper.ExecuteQuery(updateQuery2, false, true, new List<SQLiteParameter>
                        {
                            new SQLiteParameter("@EntityId", item.EntityId),
                            new SQLiteParameter("@SyncId", item.SyncId)
                        });

                        string updateQueryItem = "UPDATE Manufacturer SET IsNew = 0 WHERE Id = @SyncId";
                        Zentanor.RennoVo.SQLiteManager.SQLiteHelper.ExecuteQuery(updateQueryItem, false, true, new List<SQLiteParameter>
                        {
                            new SQLiteParameter("@SyncId", item.SyncId)
                        });
                    }

                }
            }
            catch (Exception e)
            {
                string err = e.Message;
                Classes.CommonMethods.LogError(err, "Manufacturer.Sync()", false);
                // Any exception returns -1, even when some results were already applied locally.
                count = -1;
            }
            return count;
        }



        /// <summary>
        /// Looks up a manufacturer by exact name and returns only ManufactureId and ManufactureName
        /// of the first row, or null when no row matches.
        /// </summary>
        public ManufacturerModel GetByName(string name)
        {
            using (SQLiteConnection conn = new SQLiteConnection(Classes.Connections.GetSqliteConnection()))
            {
                conn.Open();
                string query = "SELECT * FROM Manufacturer WHERE ManufactureName = @ManufactureName";
                using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@ManufactureName", name);
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            return new ManufacturerModel
                            {
                                ManufactureId = Convert.ToInt32(reader["ManufactureId"]),
                                ManufactureName = reader["ManufactureName"].ToString()
                            };
                        }
                    }
                }
            }

            return null;
        }


        public DORVERIX.Entities.ManufacturerModel GetExistingManufacturer(string manufacturerName)
        {
            using (SQLiteConnection conn = new SQLiteConnection(Classes.Connections.GetSqliteConnection()))
            {
                conn.Open();
                // Both sides are lower-cased, so the match ignores case, though SQLite's LOWER
                // folds only ASCII letters. LIMIT 1 picks one row when names repeat.
                string query = @"
            SELECT ManufactureId, Id, ItemtypeId, Address, SyncId, IsUpdated, IsDeleted
            FROM Manufacturer
            WHERE LOWER(ManufactureName) = @ManufacturerName
            LIMIT 1";

                using (SQLiteCommand command = new SQLiteCommand(query, conn))
                {
                    // manufacturerName must not be null, since ToLower is called on it here.
                    command.Parameters.AddWithValue("@ManufacturerName", manufacturerName.ToLower());

                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // The typed getters throw on a NULL column value, and nothing in this
                            // method catches, so such errors reach the caller.
                            return new DORVERIX.Entities.ManufacturerModel
                            {
                                ManufactureId = reader.GetInt32(reader.GetOrdinal("ManufactureId")),
                                Id = reader.GetInt32(reader.GetOrdinal("Id")),
                                ItemtypeId = reader.GetInt32(reader.GetOrdinal("ItemtypeId")),
                                Address = reader.GetString(reader.GetOrdinal("Address")),
                                SyncId = reader.GetString(reader.GetOrdinal("SyncId")),
                                IsUpdated = reader.GetInt32(reader.GetOrdinal("IsUpdated")),
                                IsDeleted = reader.GetInt32(reader.GetOrdinal("IsDeleted"))
                            };
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the largest ManufactureId, or 0 when the table is empty because of IFNULL. It
        /// also returns 0 when the query fails, after writing the error to the console. For ids 3
        /// and 9 it returns 9.
        /// </summary>
        public int GetMaxManufacturerID()
        {
            int nextId;
            using (SQLiteConnection conn = new SQLiteConnection(Classes.Connections.GetSqliteConnection()))
            {
                string query = "SELECT IFNULL(MAX(ManufactureId), 0) FROM Manufacturer";
                nextId = 0;
                using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                {
                    try
                    {
                        conn.Open();
                        object result = cmd.ExecuteScalar();
                        if (result != null && int.TryParse(result.ToString(), out int parsedResult))
                        {
                            nextId = parsedResult;
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error: " + ex.Message);
                    }
                }
            }
            return nextId;
        }

        /// <summary>
        /// Returns the SyncId stored for a ManufactureId, or an empty string when no row matches,
        /// the value is NULL, or the query fails.
        /// </summary>
        public string GetSyncIdByManufactureId(int manufactureId)
        {
            string syncId = string.Empty;
            using (SQLiteConnection conn = new SQLiteConnection(Classes.Connections.GetSqliteConnection()))
            {
                string query = "SELECT SyncId FROM Manufacturer WHERE ManufactureId = @ManufactureId";
                using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@ManufactureId", manufactureId);

                    try
                    {
                        conn.Open();
                        object result = cmd.ExecuteScalar();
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
    }
}
