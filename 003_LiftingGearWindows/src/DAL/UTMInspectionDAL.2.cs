/*
 * Stores UTM item inspection records in the local table UTM_Item_Inspections and exchanges them
 * with the server API. The local write methods fill in the audit fields (user, timestamps, SyncId)
 * before writing through the SQLite helper. InsertUpdate flags rows with IsUpdated=1, and Delete
 * soft-deletes by setting IsDeleted=1; Count(true) counts rows with either flag or with no SyncId.
 * Fetch pulls the server list for a rig and job. Sync and SyncDelete push local rows or deleted
 * ids; each successful result drops matching saved SyncResult entries and updates or deletes the
 * local row, while failed results are saved. Most methods log exceptions and return a default
 * instead of throwing.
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
using System.Windows;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class UTMInspectionDAL
    {
        #region "Local Variables"

        /// <summary>
        /// The one table every local query and write in this class targets.
        /// </summary>
        const string TABLE_NAME = "UTM_Item_Inspections";

        #endregion "Local Variables"

        #region "Protected Methods"
        /// <summary>
        /// Changes the caller's objects in place. It fills ModifiedBy and CreatedBy with the
        /// logged-in user when null, fills ModifiedOn and CreatedOn with now when they equal
        /// DateTime.MinValue (the unset value), and fills SyncId from UTMId. All rows then go
        /// through a single SQLite.BulkInsert call. Any exception is logged and the method returns
        /// 0.
        /// </summary>
        public int BulkInsertUpdate(List<UTMInspectionModel> list)
        {
            int rowsAffected = 0;
            try
            {
                foreach (var item in list)
                {
                    item.ModifiedBy = item.ModifiedBy != null ? item.ModifiedBy : Models.GetLoginParameter.UserId;

                    if (DateTime.MinValue == item.ModifiedOn)
                    {
                        item.ModifiedOn = DateTime.Now;
                    }

                    // For example, UTMId 42 gives SyncId "42". Rows written here therefore never
                    // fall under the SyncId IS NULL part of Count(true).
                    item.SyncId = item.SyncId != null ? item.SyncId : item.UTMId.ToString();

                    if (DateTime.MinValue == item.CreatedOn)
                    {
                        item.CreatedOn = DateTime.Now;
                    }

                    item.CreatedBy = item.CreatedBy != null ? item.CreatedBy : Models.GetLoginParameter.UserId;
                }
                rowsAffected = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "UTM_Item_InspectionsUTMInspectionDAL.BulkInsertUpdate()", false);
            }

            return rowsAffected;
        }

        /// <summary>
        /// A positive UTMId means update the existing row. Otherwise the model is inserted and
        /// receives the new id back in UTMId. Every save sets ModifiedOn to now, IsUpdated to 1 and
        /// SubcategoryId to 63, so each saved row counts as unsynced in Count(true). Returns 1 on
        /// success and 0 on failure or exception.
        /// </summary>
        public int InsertUpdate(UTMInspectionModel model)
        {
            int rowsAffected = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : Models.GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                // For a new model UTMId is still 0 here, so a null SyncId becomes "0", not the id
                // assigned by the insert below.
                model.SyncId = model.SyncId != null ? model.SyncId : model.UTMId.ToString();
                model.IsUpdated = 1;
                model.SubcategoryId = 63;

                bool isExists = SQLite.Exists(TABLE_NAME, model.UTMId);

                if (model.UTMId > 0)
                {
                    var response = SQLite.Update(TABLE_NAME, model);
                    // Counts one row whenever Update returns non-null, without checking how many
                    // rows actually matched.
                    if (response != null)
                        rowsAffected++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : Models.GetLoginParameter.UserId;
                    model.UTMId = SQLite.Insert(TABLE_NAME, model, true);
                    // The insert counts only when it returns a positive id.
                    rowsAffected = model.UTMId > 0 ? rowsAffected + 1 : rowsAffected;
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "UTM_Item_InspectionsUTMInspectionDAL.InsertUpdate()", false);
            }

            return rowsAffected;
        }

        /// <summary>
        /// Removes every row. There is no try/catch here, so exceptions reach the caller.
        /// </summary>
        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// A soft delete: the row stays in the table with IsDeleted=1 and IsUpdated=1 through
        /// InsertUpdate. It is removed locally only when SyncDelete gets a successful server result
        /// for it.
        /// </summary>
        public int Delete(UTMInspectionModel model)
        {
            model.IsDeleted = 1;
            var rowsAffected = InsertUpdate(model);
            return rowsAffected;
        }

        /// <summary>
        /// Passes model to GetAll as the filter object, null included. On exception it logs and
        /// returns an empty list, never null.
        /// </summary>
        public List<UTMInspectionModel> Get(UTMInspectionModel model = null)
        {
            List<UTMInspectionModel> list = new List<UTMInspectionModel>();
            try
            {
                list = SQLite.GetAll<UTMInspectionModel>(TABLE_NAME, (object)model);
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "UTM_Item_InspectionsUTMInspectionDAL.Get()", false);
            }

            return list;
        }

        /// <summary>
        /// Returns the row with the smallest UTMId in the given subcategory. Returns null when
        /// there is no such row or when an error occurs. The int argument is joined into the SQL as
        /// a plain number.
        /// </summary>
        public UTMInspectionModel GetFirst(int subCategoryId)
        {
            try
            {
                List<UTMInspectionModel> list = SQLite.GetAll<UTMInspectionModel>(TABLE_NAME, "SELECT * FROM UTM_Item_Inspections WHERE UTMId IN (SELECT MIN(UTMId) FROM UTM_Item_Inspections WHERE SubCategoryId = " + subCategoryId + ")");
                if (list != null && list.Count > 0)
                {
                    return list[0];
                }
                else return null;
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "UTM_Item_InspectionsUTMInspectionDAL.GetFirst()", false);
                return null;
            }
        }

        /// <summary>
        /// Counts rows with this serial number and subcategory; any non-zero count gives true.
        /// Single quotes are doubled before the value is joined into the SQL, so A'1 becomes
        /// 'A''1'. A null serial is matched as an empty string. Errors give false.
        /// </summary>
        public bool IsExists(string serialNo, int subCategoryId)
        {
            int isExists = 0;

            try
            {
                string query = "SELECT COUNT(*) FROM UTM_Item_Inspections WHERE SerialNumber = '" + (serialNo ?? string.Empty).Replace("'", "''") + "' AND SubCategoryId = " + subCategoryId;
                var result = SQLite.RunQuery(query, true);
                if (result != null)
                    isExists = Convert.ToInt32(result);
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "UTM_Item_InspectionsUTMInspectionDAL.Get()", false);
            }
            return Convert.ToBoolean(isExists);
        }

        /// <summary>
        /// With unSync false it counts all rows. With true it counts only rows that still need
        /// pushing: no SyncId, or flagged as updated or deleted. Errors give 0.
        /// </summary>
        public int Count(bool unSync)
        {
            int totalCount = 0;
            try
            {
                string query = "SELECT COUNT(*) FROM UTM_Item_Inspections";
                if (unSync)
                    query = "SELECT COUNT(*) FROM UTM_Item_Inspections WHERE SyncId IS NULL OR ISUPDATED = 1 OR ISDELETED = 1";

                var result = SQLite.RunQuery(query, true);
                if (result != null)
                    totalCount = Convert.ToInt32(result);
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "UTM_Item_InspectionsUTMInspectionDAL.Get()", false);
            }
            return totalCount;
        }

        /// <summary>
        /// Opens its own connection instead of going through the SQLite helper. It returns the
        /// SubCategoryId and CategoryId from the first joined row for the category type. The query
        /// has no ORDER BY, so with several subcategories the row picked is whichever SQLite
        /// returns first. Returns null when nothing matches or an error occurs.
        /// </summary>
        public CategoryModel GETCatIds(int CategoryTypeId)
        {
            CategoryModel apiToken = null;

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection(Connections.GetSqliteConnection()))
                {
                    conn.Open();

                    string query = @"select sc.Id as SubCategoryId, cat.CategoryId 
                             from Category cat
                             INNER JOIN SubCategory sc on sc.CategoryId = cat.CategoryId
                             where cat.CategoryTypeId = @CategoryTypeId";

                    using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                    {
                        cmd.Parameters.AddWithValue("@CategoryTypeId", CategoryTypeId);
                        using (SQLiteDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                apiToken = new CategoryModel
                                {
                                    SubCategoryId = reader.GetInt32(reader.GetOrdinal("SubCategoryId")),
                                    CategoryId = reader.GetInt32(reader.GetOrdinal("CategoryId")),
                                };
                            }
                        }
                    }
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "UTM_Item_InspectionsUTMInspectionDAL.Get()", false);
            }

            return apiToken;
        }

        #endregion "Protected Methods"

        #region "API Helper Methods"

        /// <summary>
        /// Sends a GET with rigId and jobNo as parameters. The server response is returned only
        /// when it reports Success. On failure or exception the caller gets a response holding an
        /// empty list.
        /// </summary>
        public BulkUTMItemsListResponse Fetch(int rigId, int jobNo)
        {
            int NETWORK_ERR = 1;
            BulkUTMItemsListResponse response = new BulkUTMItemsListResponse { UTM_Item_InspectionsList = new List<BulkUTMItemResponse>() };
            try
            {
                var reqParams = new Dictionary<string, object>();
                reqParams.Add("rigId", rigId);
                reqParams.Add("jobNo", jobNo);
                var baseResponse = ApiHelper.Execute<BulkUTMItemsListResponse>("api/UTMItemInspections/getUTMItemInspections", Method.GET, "", reqParams);

                if (baseResponse.Success)
                {
                    response = baseResponse;
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "UTM_Item_InspectionsUTMInspectionDAL.Fetch()", false);
            }
            return response;
        }

        /// <summary>
        /// Copies the models into request objects. RigId and JobNo fall back to FetchDataParam when
        /// 0, SyncId is set from UTMId and SubcategoryId is fixed at 63. Everything is posted in
        /// one request. Returns the number of successful results, or -1 on any exception, even if
        /// some successes were already applied locally.
        /// </summary>
        public int Sync(List<UTMInspectionModel> list, bool showLog = false)
        {
            int rowsAffected = 0;
            try
            {
                var requestList = CommonMethods.CopyToList<UTMInspRequestModel>(list);
                foreach (var item in requestList)
                {
                    item.RigId = item.RigId == 0 ? FetchDataParam.rigId : item.RigId;
                    item.JobNo = item.JobNo == 0 ? FetchDataParam.jobNo : item.JobNo;
                    item.SyncId = item.UTMId.ToString();
                    item.StandardId = item.StandardId == 0 ? 0 : item.StandardId;
                    item.SubcategoryId = 63;
                }

                var reqParams = new Dictionary<string, object>();
                reqParams.Add("UTMItemInspectionsList", requestList);
                var jsonReq = JsonConvert.SerializeObject(reqParams);
                var results = ApiHelper.Execute<List<SyncResult>>("/api/UTMItemInspections/saveUTMItemInspections", Method.POST, jsonReq, null);

                // A null results list makes this loop throw, which lands in the catch block and
                // returns -1.
                foreach (var item in results)
                {
                    if (item.ErrorOccured)
                    {
                        if (showLog)
                        {
                            // MessageBox.Show blocks until dismissed, so with showLog each failed
                            // item pauses the loop.
                            MessageBox.Show(item.ErrorMessage);
                        }
                        item.Save();
                    }
                    else
                    {
                        rowsAffected++;
                        // Reads and rewrites the whole saved SyncResult list once per success,
                        // dropping only entries with the same SyncId and EntityName.
                        var savedResultList = new SyncResult().GetAll();
                        savedResultList = savedResultList.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(savedResultList);

                        SQLite.UpdateSyncResult(TABLE_NAME, "UTMInspectId", item.EntityId, item.SyncId);
                    }
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "UTM_Item_InspectionsUTMInspectionDAL.Sync()", false);
                rowsAffected = -1;
            }

            return rowsAffected;
        }

        /// <summary>
        /// Posts the deleted items under the key "Ids". For each successful result it drops the
        /// matching saved SyncResult entries and hard-deletes the local row whose UTMInspectId
        /// equals the returned EntityId. Failed results are saved for later. Returns the number of
        /// successes, or -1 on exception.
        /// </summary>
        public int SyncDelete(List<DeletedItem> list)
        {
            int rowsAffected = 0;
            try
            {
                var reqParams = new Dictionary<string, object>();
                reqParams.Add("Ids", list);
                var jsonReq = JsonConvert.SerializeObject(reqParams);
                var results = ApiHelper.Execute<List<SyncResult>>("/api/UTMItemInspections/deleteUTMItemInspections", Method.POST, jsonReq, null);

                foreach (var item in results)
                {
                    if (item.ErrorOccured)
                        item.Save();
                    else
                    {
                        rowsAffected++;
                        var savedResultList = new SyncResult().GetAll();
                        savedResultList = savedResultList.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(savedResultList);

                        var query = "DELETE FROM  UTM_Item_Inspections where UTMInspectId = " + item.EntityId + ";";
                        // The count returned here is not checked, so a delete that matches no row
                        // still counts as a success.
                        int ret = SQLiteHelper.ExecuteQuery(query, false, true, null);
                    }
                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                CommonMethods.LogError(msg, "UTM_Item_InspectionsUTMInspectionDAL.Sync()", false);
                rowsAffected = -1;
            }

            return rowsAffected;
        }

        #endregion "API Helper Methods"
    }
}
