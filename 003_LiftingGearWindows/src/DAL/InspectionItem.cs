/*
 * Keeps the local SQLite ItemMaster table of inspection items and moves its rows to and from a
 * server API. Local writes first turn null text into empty strings and dates into yyyy-MM-dd, then
 * hand the models to the SQLite helper. InsertUpdate flags rows with IsUpdated so that Count(true)
 * reports them as pending. Fetch pulls a page of items from the server. Sync posts local rows and,
 * for each accepted row, replaces the local id held in child tables with the server's ItemId;
 * SyncDelete removes local rows once the server confirms their deletion. Unit links are reconciled
 * locally by SaveInspectionItemsUnits and pushed by SyncInspectionItemsUnits, which writes the
 * server id back onto each link row.
 */
using ApiManager.Requests;
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using Newtonsoft.Json;
using MaterialDesignThemes.Wpf;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Data;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    /// <summary>
    /// Every method catches its own exceptions and logs them, so callers get 0, null, an empty list
    /// or -1 instead of an exception.
    /// </summary>
    public class InspectionItem
    {
        /// <summary>
        /// Used by the SQLite helper calls for insert, update, clear and read. The raw SQL strings
        /// below name ItemMaster directly, so renaming the table means changing both places.
        /// </summary>
        private const string TABLE_NAME = "ItemMaster";

        /// <summary>
        /// Normalizes each model in place, then inserts the whole list with one BulkInsert call.
        /// Returns the helper's count, or 0 if that call throws. An exception for a single model is
        /// swallowed, so a model with a bad date keeps only the fields set before the failure and
        /// is still inserted.
        /// </summary>
        public int BulkInsertUpdate(List<InspectionItemModel> list)
        {
            int rowsEffected = 0;
            try
            {
                foreach (InspectionItemModel model in list)
                {
                    try
                    {
                        // Null or empty text fields become "" so their columns hold empty strings
                        // rather than nulls.
                        model.MinimumRequirements = string.IsNullOrEmpty(model.MinimumRequirements) ? "" : model.MinimumRequirements;
                        model.SafeLoad = string.IsNullOrEmpty(model.SafeLoad) ? "" : model.SafeLoad;
                        model.DPIS = string.IsNullOrEmpty(model.DPIS) ? "" : model.DPIS;
                        model.Description = string.IsNullOrEmpty(model.Description) ? "" : model.Description;
                        model.AssetID = string.IsNullOrEmpty(model.AssetID) ? "" : model.AssetID;
                        model.Defects = string.IsNullOrEmpty(model.Defects) ? "" : model.Defects;
                        model.Invoice = string.IsNullOrEmpty(model.Invoice) ? "" : model.Invoice;
                        model.InternalId = string.IsNullOrEmpty(model.InternalId) ? "" : model.InternalId;
                        model.Norm = string.IsNullOrEmpty(model.Norm) ? "" : model.Norm;
                        model.OrderNo = string.IsNullOrEmpty(model.OrderNo) ? "" : model.OrderNo;
                        model.TestCertNum = string.IsNullOrEmpty(model.TestCertNum) ? "" : model.TestCertNum;

                        // Empty values and the literal text "null" become "". Any other value is
                        // parsed with the current culture and reformatted; under en-US, "3/15/2024
                        // 10:00 AM" becomes "2024-03-15". Unparseable text throws, and the
                        // remaining fields of that model, including the user defaults below, are
                        // then skipped.
                        model.InspectDate = string.IsNullOrEmpty(model.InspectDate) || model.InspectDate == "null" ? "" : Convert.ToDateTime(model.InspectDate).ToString("yyyy-MM-dd");
                        model.DateRemovedFromService = string.IsNullOrEmpty(model.DateRemovedFromService) || model.DateRemovedFromService == "null" ? "" : Convert.ToDateTime(model.DateRemovedFromService).ToString("yyyy-MM-dd");
                        model.CalibrationDueDate = string.IsNullOrEmpty(model.CalibrationDueDate) || model.CalibrationDueDate == "null" ? "" : Convert.ToDateTime(model.CalibrationDueDate).ToString("yyyy-MM-dd");
                        model.IssueDate = string.IsNullOrEmpty(model.IssueDate) || model.IssueDate == "null" ? "" : Convert.ToDateTime(model.IssueDate).ToString("yyyy-MM-dd");
                        model.ServiceDate = string.IsNullOrEmpty(model.ServiceDate) || model.ServiceDate == "null" ? "" : Convert.ToDateTime(model.ServiceDate).ToString("yyyy-MM-dd");
                        model.TestCertDate = string.IsNullOrEmpty(model.TestCertDate) || model.TestCertDate == "null" ? "" : Convert.ToDateTime(model.TestCertDate).ToString("yyyy-MM-dd");

                        // ✅ Handle DateLastThInspection strictly
                        if (string.IsNullOrWhiteSpace(model.DateLastThInspection) || model.DateLastThInspection.Trim().ToLower() == "null")
                        {
                            model.DateLastThInspection = ""; // 👈 For string fields
                        }
                        else
                        {
                            // Parsed with en-US whatever the machine culture is, so "03/04/2024"
                            // means March 4 and becomes "2024-03-04". Blank text and "null" in any
                            // letter case are cleared, and unparseable text becomes "" instead of
                            // throwing.
                            if (DateTime.TryParse(model.DateLastThInspection, new CultureInfo("en-US"), DateTimeStyles.None, out DateTime parsedDate))
                            {
                                model.DateLastThInspection = parsedDate.ToString("yyyy-MM-dd");
                            }
                            else
                            {
                                model.DateLastThInspection = ""; // 👈 Fallback for invalid data
                            }
                        }

                        // The defaults apply only when the value is null. A model with Id 57 and
                        // no SyncId gets SyncId "57". Unlike InsertUpdate, this path leaves
                        // ModifiedOn and IsUpdated exactly as they arrived.
                        model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                        model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();

                        model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;

                    }
                    catch (Exception)
                    {
                    }
                }
                // Runs once, after the loop, so every model in the list is passed, including ones
                // whose normalization failed partway.
                rowsEffected = SQLite.BulkInsert<InspectionItemModel>(TABLE_NAME, list);
            }
            catch(Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "ItemMaster.BulkInsertUpdate()",false);
            }
            return rowsEffected;
        }

        /// <summary>
        /// Saves one model and returns 1 on success, or 0 if nothing was written or an exception
        /// was logged. Dates are parsed with en-US. Unlike the bulk path, the text "null" is not
        /// checked here, so it throws and the whole save is skipped.
        /// </summary>
        public int InsertUpdate(InspectionItemModel model)
        {
            int rowsEffected = 0;
            try
            {
                model.InspectDate = string.IsNullOrEmpty(model.InspectDate) ? "" : Convert.ToDateTime(model.InspectDate, new CultureInfo("en-US")).ToString("yyyy-MM-dd");
                model.DateRemovedFromService = string.IsNullOrEmpty(model.DateRemovedFromService) ? "" : Convert.ToDateTime(model.DateRemovedFromService, new CultureInfo("en-US")).ToString("yyyy-MM-dd");
                model.CalibrationDueDate = string.IsNullOrEmpty(model.CalibrationDueDate) ? "" : Convert.ToDateTime(model.CalibrationDueDate, new CultureInfo("en-US")).ToString("yyyy-MM-dd");
                model.IssueDate = string.IsNullOrEmpty(model.IssueDate) ? "" : Convert.ToDateTime(model.IssueDate, new CultureInfo("en-US")).ToString("yyyy-MM-dd");
                model.ServiceDate = string.IsNullOrEmpty(model.ServiceDate) ? "" : Convert.ToDateTime(model.ServiceDate, new CultureInfo("en-US")).ToString("yyyy-MM-dd");
                model.TestCertDate = string.IsNullOrEmpty(model.TestCertDate) ? "" : Convert.ToDateTime(model.TestCertDate, new CultureInfo("en-US")).ToString("yyyy-MM-dd");

                // ✅ Handle DateLastThInspection for single insert
                if (string.IsNullOrWhiteSpace(model.DateLastThInspection) || model.DateLastThInspection.Trim().ToLower() == "null")
                {
                    model.DateLastThInspection = ""; // 👈 For string fields
                }
                else
                {
                    if (DateTime.TryParse(model.DateLastThInspection, new CultureInfo("en-US"), DateTimeStyles.None, out DateTime parsedDate))
                    {
                        model.DateLastThInspection = parsedDate.ToString("yyyy-MM-dd");
                    }
                    else
                    {
                        model.DateLastThInspection = ""; // 👈 Fallback for invalid data
                    }
                }

                // The current time in ModifiedOn and IsUpdated = 1 make Count(true) include this
                // row. The SyncId default runs before Insert assigns an Id, so a new model with a
                // null SyncId is stored with SyncId "0".
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                model.IsUpdated = 1;

                var exists = SQLite.Exists(TABLE_NAME, model.Id);

                // A positive Id means an update; an Id of 0 or less means an insert. The update
                // counts 1 when Update returns non-null. The insert writes the returned Id back to
                // the model and counts 1 when that Id is positive.
                if (model.Id > 0)
                {
                    var result = SQLite.Update<InspectionItemModel>(TABLE_NAME, model);
                    if (result != null) rowsEffected++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    model.Id = SQLite.Insert<InspectionItemModel>(TABLE_NAME, model, true);
                    rowsEffected = model.Id > 0 ? rowsEffected + 1 : rowsEffected;
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "ItemMaster.InsertUpdate()",false);
            }
            return rowsEffected;
        }
        /// <summary>
        /// Returns whatever ClearTable reports. Unlike the other methods, this one does not catch
        /// exceptions.
        /// </summary>
        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }
        /// <summary>
        /// Soft delete: the row stays in the table with IsDeleted = 1, and because it goes through
        /// InsertUpdate it also gets IsUpdated = 1. Count(true) therefore reports it as pending.
        /// </summary>
        public int Delete(InspectionItemModel model)
        {
            model.IsDeleted = 1;
            int rowsEffected = InsertUpdate(model);
            return rowsEffected;
        }

        /// <summary>
        /// The optional model is passed to GetAll as its argument. On an exception the empty list
        /// is returned, so callers cannot tell a failure from an empty table.
        /// </summary>
        public List<InspectionItemModel> Get(InspectionItemModel model = null)
        {
            List<InspectionItemModel> list = new List<InspectionItemModel>();
            try
            {
                list = SQLite.GetAll<InspectionItemModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "ItemMaster.Get()", false);
            }
            return list;
        }

        /// <summary>
        /// Returns the row with the lowest Id in the given subcategory. Returns null when that
        /// subcategory has no rows or the query fails.
        /// </summary>
        public InspectionItemModel GetFirst(int subCategoryId)
        {
            try
            {
                List<InspectionItemModel> result = SQLite.GetAll<InspectionItemModel>(TABLE_NAME, "SELECT * FROM ITEMMASTER WHERE Id IN (SELECT MIN(ID) FROM ITEMMASTER WHERE SubCategoryId = " + subCategoryId + ")");
                if (result != null && result.Count > 0) return result[0];
                else return null;
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "ItemMaster.GetFirst()", false);
                return null;
            }
        }

        /// <summary>
        /// Checks whether a serial number exists in a subcategory, ignoring letter case, outer
        /// whitespace and inner spaces, so " ab 12" matches "AB12". A null serial is compared as
        /// "". Doubling each apostrophe keeps the value inside its SQL string literal. Any count of
        /// 1 or more is true, and a failed query gives false.
        /// </summary>
        public bool IsExists(string serialNo, int subCategoryId)
        {
            int count = 0;
            try
            {
                string safeSerialNo = (serialNo ?? "").Replace("'", "''");
                string query = "SELECT COUNT(*) FROM ItemMaster WHERE LOWER(REPLACE(TRIM(SerialNo), ' ', ''))  = LOWER(REPLACE(TRIM('" + safeSerialNo + "'), ' ', ''))  AND SubCategoryId = " + subCategoryId;
                object val = SQLite.RunQuery(query, true);
                if (val != null) count = Convert.ToInt32(val);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "ItemMaster.Get()",false);
            }
            return Convert.ToBoolean(count);
        }
        
        /// <summary>
        /// With unSync false, all rows are counted. With true, only rows with no SyncId, or flagged
        /// as updated or deleted, are counted. Returns 0 on error.
        /// </summary>
        public int Count(bool unSync)
        {
            int count = 0;
            try
            {
                string query = "SELECT COUNT(*) FROM ItemMaster";
                if (unSync) query = "SELECT COUNT(*) FROM ItemMaster WHERE SyncId IS NULL OR ISUPDATED = 1 OR ISDELETED = 1";
                object val = SQLite.RunQuery(query, true);
                if (val != null) count = Convert.ToInt32(val);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "ItemMaster.Get()", false);
            }
            return count;
        }

        /// <summary>
        /// Returns the SubCategoryId and CategoryId from the first joined row for the category
        /// type, or null when there is none. If the type has several subcategories, only the row
        /// the reader yields first is used, because the query has no ORDER BY.
        /// </summary>
        public CategoryModel GETCatIds(int CategoryTypeId)
        {
            CategoryModel model = null;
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
                                model = new CategoryModel
                                {
                                    SubCategoryId = reader.GetInt32(reader.GetOrdinal("SubCategoryId")),
                                    CategoryId = reader.GetInt32(reader.GetOrdinal("CategoryId"))
                                };
                            }
                        }
                    }
                    conn.Close();
                }

            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "ItemMaster.Get()", false);
            }
            return model;
        }


        /// <summary>
        /// Requests one page from the server; by default that is page 1 with up to 10000 records.
        /// The server response is returned only when Success is set. Otherwise, or on an exception
        /// such as a null result, the caller gets a response with an empty InspectionItems list,
        /// never null.
        /// </summary>
        public BulkItemsListResponse Fetch(int rigId, int jobNo, int pagenumber = 1, int maxrecords = 10000)
        {
            BulkItemsListResponse backlog = new BulkItemsListResponse() { InspectionItems = new List<BulkItemResponse>() };
            try
            {
                var param = new Dictionary<string, object>()
                {
                    { "rigId", rigId },
                    { "jobNo", jobNo },
                    { "pageNumber", pagenumber },
                    { "maxRecords", maxrecords },
                };

                var result = ApiHelper.Execute<BulkItemsListResponse>
                    ("api/InspectionItems/GetItemsInBulk", Method.GET, "", param);
                if (result.Success)
                {
                    backlog = result;
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "ItemMaster.Fetch()", false);
            }
            return backlog;
        }


        /// <summary>
        /// Converts the models to request models, posts them all in one request, then handles each
        /// result. Returns the number of accepted rows, or -1 on any exception. A -1 can come after
        /// earlier results have already been written locally.
        /// </summary>
        public int Sync(List<InspectionItemModel> list,bool showLog =false)
        {
            int rowsEffected = 0;
            try
            {
                var created = CommonMethods.CopyToList<InspectionItemRequestModel>(list);
                foreach (InspectionItemRequestModel item in created)
                {
                    // SyncId is always replaced with the local Id as text, so the server sends the
                    // local id back and the result loop can parse it as localItemId. The other
                    // lines fill server-side defaults: a rig of 0 takes the current fetch rig,
                    // StandardId "0" becomes "", ManufacturerId 0 becomes null, and missing
                    // creation fields copy the modification fields.
                    item.RigId = item.RigId == 0 ? FetchDataParam.rigId : item.RigId;
                    item.SyncId = item.Id.ToString();
                    item.StandardId = item.StandardId == "0" ? "" : item.StandardId;
                    item.ManufacturerId = item.ManufacturerId == 0 ? null : item.ManufacturerId;
                    item.CreatedBy = string.IsNullOrEmpty(item.CreatedBy) ? item.ModifiedBy : item.CreatedBy;
                    item.CreatedOn = item.CreatedOn == DateTime.MinValue ? item.ModifiedOn : item.CreatedOn;
                }

                var param = new Dictionary<string, object>()
                {
                    { "InspectionItemList", created }
                };
                string jsonString = JsonConvert.SerializeObject(param);
                // A null result list makes the foreach throw, and the method then returns -1.
                List<SyncResult> syncResults = ApiHelper.Execute<List<SyncResult>>("api/inspectionItems/saveInspectionItems", Method.POST, jsonString);

                foreach (SyncResult item in syncResults)
                {
                    // For a rejected row, the message box is shown only when showLog is true,
                    // through Dispatcher.Invoke so it opens on the UI thread. The result is saved
                    // either way, so it stays among the pending SyncResult entries.
                    if (item.ErrorOccured)
                    {
                        if (showLog)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                frmMessageBox messageBox = new frmMessageBox
                                {
                                    Message = item.ErrorMessage,
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok",
                                    CancelText = "Cancel"
                                };
                                messageBox.ShowDialog();
                            }));
                        }
                        item.Save();
                    }
                    else
                    {
                        // Counts the row as accepted and removes its pending entry from any
                        // earlier failed attempt before repointing child rows.
                        rowsEffected += 1;
                        //Update SyncId - Remove pending SyncId
                        List<SyncResult> syncResultAll = new SyncResult().GetAll();
                        // Keeps every pending result except this item's entry of this entity type,
                        // so the retry entry for this item is dropped; pending entries of other
                        // entity types are kept.
                        syncResultAll = syncResultAll.Where(x => !(x.SyncId == item.SyncId && x.EntityName == item.EntityName)).ToList();
                        new SyncResult().SaveAll(syncResultAll);
                        SQLite.UpdateSyncResult(TABLE_NAME, "ItemId", item.EntityId, item.SyncId);

                        // Update newly created child frkeys
                        InspectionItemModel existingRow = list.FirstOrDefault(r => r.SyncId == item.SyncId);
                        if (existingRow != null)
                        {
                            existingRow.ItemId = Convert.ToInt32(item.EntityId);
                        }

                        // Both ids are parsed with the invariant culture. A non-numeric SyncId or
                        // EntityId throws, which ends the whole loop and returns -1.
                        long entityId = Convert.ToInt64(item.EntityId, CultureInfo.InvariantCulture);
                        long localItemId = Convert.ToInt64(item.SyncId, CultureInfo.InvariantCulture);

                        // Pictures, results, lifting media, corrective actions, units, container
                        // equipment, UTI readings and item tests rows hold the local id as ItemMasterId or
                        // LocalItemId; each is repointed to the server id here so later syncs of
                        // those children send the server's ItemId.
                        string query = $"Update Inspection_Item_Pictures Set ItemId = {entityId} where ItemMasterId = {localItemId};";
                        // A positive AutoNumber from the server is stored as CertID on the local
                        // row, which is matched by its local id.
                        if (item.AutoNumber > 0)
                        {
                            query += "Update ItemMaster Set CertID = " + item.AutoNumber + " where id = " + localItemId + ";";
                        }

                        // Only result rows still holding ItemId 0 are changed, so results that
                        // already carry a server id keep it.
                        string insResQuery = "UPDATE Inspection_Results SET ItemId = " + entityId + " WHERE ItemId = 0 AND ItemMasterId = " + localItemId + ";";
                        SQLiteHelper.ExecuteQuery(insResQuery);

                        string liftMedQuery = "UPDATE CraneLiftingMedia SET ItemId = " + entityId + " WHERE ItemMasterId = " + localItemId + ";";
                        SQLiteHelper.ExecuteQuery(liftMedQuery);

                        query += $"Update Corrective_Actions Set ItemID = {entityId} where LocalItemId = {localItemId};";
                        // The pictures, CertID and corrective-action statements are sent as one
                        // batch. The results and lifting-media updates have already run on their
                        // own.
                        int rs = SQLiteHelper.ExecuteQuery(query);

                        string itemIdUnitsUpdateQuery = $"UPDATE InspectionItems_Units SET ItemId = {entityId} WHERE LocalItemId = {localItemId};";
                        SQLiteHelper.ExecuteQuery(itemIdUnitsUpdateQuery);

                        string itemIdContainerEquipmentUpdateQuery = $"UPDATE ContainerEquipment SET ItemId = {entityId} WHERE LocalItemId = {localItemId};";
                        SQLiteHelper.ExecuteQuery(itemIdContainerEquipmentUpdateQuery);

                        // These two updates use parameters. ItemTests receives the local id as
                        // text, while UTIReadings receives it as a number.
                        SQLiteHelper.ExecuteQuery("UPDATE UTIReadings SET ItemId = @itemId WHERE LocalItemId = @localItemId;",
                            new List<SQLiteParameter> { new SQLiteParameter("@itemId", entityId), new SQLiteParameter("@localItemId", localItemId) });
                        SQLiteHelper.ExecuteQuery("UPDATE ItemTests SET ItemId = @itemId WHERE LocalItemId = @localItemId;",
                            new List<SQLiteParameter> { new SQLiteParameter("@itemId", entityId), new SQLiteParameter("@localItemId", localItemId.ToString()) });

                    }
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "ItemMaster.Sync()", false);
                rowsEffected = -1;
            }
            return rowsEffected;
        }

        /// <summary>
        /// Posts the deleted ids in one request. For each accepted result, it clears that result's
        /// pending entry and removes the local rows that hold the server id. Rejected results are
        /// saved for retry. Returns the number accepted, or -1 on an exception.
        /// </summary>
        public int SyncDelete(List<DeletedItem> list)
        {
            int rowsEffected = 0;
            try
            {
                var param = new Dictionary<string, object>()
                {
                    { "Ids", list }
                };

                string jsonString = JsonConvert.SerializeObject(param);
                List<SyncResult> syncResults = ApiHelper.Execute<List<SyncResult>>("api/InspectionItems/DeleteInspectionItems", Method.POST, jsonString);

                foreach (SyncResult item in syncResults)
                {
                    if (item.ErrorOccured) item.Save();
                    else
                    {
                        rowsEffected += 1;
                        //Update SyncId - Remove pending SyncId
                        List<SyncResult> syncResultAll = new SyncResult().GetAll();
                        syncResultAll = syncResultAll.Where(x => !(x.SyncId == item.SyncId && x.EntityName == item.EntityName)).ToList();
                        new SyncResult().SaveAll(syncResultAll);

                        long entityId = Convert.ToInt64(item.EntityId, CultureInfo.InvariantCulture);
                        // Pictures are deleted before their corrective actions because the
                        // subquery finds carId through Corrective_Actions rows that must still
                        // exist. The item pictures and the ItemMaster row go last.
                        string query = $"Delete From Corrective_Actions_Pictures Where carId in (Select carId from Corrective_Actions Where ItemId = {entityId});";
                        query += $"Delete FROM  Corrective_Actions Where ItemId = {entityId};";
                        query += $"DELETE FROM  Inspection_Item_Pictures where ItemId = {entityId};";
                        query += $"DELETE FROM  ItemMaster where ItemId = {entityId};";
                        int rs = SQLiteHelper.ExecuteQuery(query);
                    }
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                CommonMethods.LogError(message, "ItemMaster.Sync()", false);
                rowsEffected = -1;
            }
            return rowsEffected;
        }

        /// <summary>
        /// Makes the stored unit links of one item match newLinks by AssetInventoryId. Deletions
        /// happen first, then inserts of assets not yet linked. Returns the number of links
        /// inserted.
        /// </summary>
        public int SaveInspectionItemsUnits(int localItemId, int serverItemId, List<InspectionItemsUnitsModel> newLinks)
        {
            int rowsEffected = 0;
            try
            {
                List<InspectionItemsUnitsModel> dbLinks = SQLite.GetAll<InspectionItemsUnitsModel>("", $"SELECT * FROM InspectionItems_Units WHERE LocalItemId = {localItemId}");
                // Links may be keyed by the local id, by the server id, or by both. When a server
                // id is known, both sets are merged without duplicate Ids. Example: local links
                // {4,5} and server-item links {5,9} give {4,5,9}.
                if (serverItemId > 0)
                {
                    var itemLinks = SQLite.GetAll<InspectionItemsUnitsModel>("", $"SELECT * FROM InspectionItems_Units WHERE ItemId = {serverItemId}");
                    var existsIds = dbLinks.Select(l => l.Id).ToHashSet();
                    foreach (InspectionItemsUnitsModel itemLink in itemLinks)
                    {
                        if (!existsIds.Contains(itemLink.Id))
                            dbLinks.Add(itemLink);
                    }
                }

                // A null or empty newLinks removes every gathered link and returns 0.
                if (newLinks == null || !newLinks.Any())
                {
                    foreach (InspectionItemsUnitsModel modDBLink in dbLinks)
                        SQLiteHelper.ExecuteQuery($"DELETE FROM InspectionItems_Units WHERE Id = {modDBLink.Id}");

                    return rowsEffected;
                }

                // Example: stored assets {10,20} and new assets {20,30}. The link for 10 is
                // deleted, 20 is kept, and 30 is inserted below.
                var newAssetInkIds = newLinks.Select(l => l.AssetInventoryId).ToHashSet();
                foreach (InspectionItemsUnitsModel modDBLink in dbLinks)
                {
                    if (!newAssetInkIds.Contains(modDBLink.AssetInventoryId))
                        SQLiteHelper.ExecuteQuery($"DELETE FROM InspectionItems_Units WHERE Id = {modDBLink.Id}");
                }

                // Re-read after the deletions, so only the assets still linked are skipped. A null
                // AssetInventoryId makes .Value throw; the exception is logged, and any deletions
                // already made are kept.
                var existsIDs = SQLite.GetAll<InspectionItemsUnitsModel>("", $"SELECT * FROM InspectionItems_Units WHERE LocalItemId = {localItemId}" + (serverItemId > 0 ? " OR ItemId = @ItemId" : ""), new SQLiteParameter("@ItemId", serverItemId))
                      .Select(l => l.AssetInventoryId.Value).ToHashSet();
                foreach (InspectionItemsUnitsModel link in newLinks)
                {
                    if (existsIDs.Contains(link.AssetInventoryId.Value))
                        continue;

                    // An ItemId of 0 marks a link whose item has no server id yet. IsUpdated = 1
                    // and a null SyncId mark the link as not yet pushed.
                    link.LocalItemId = localItemId;
                    link.ItemId = serverItemId > 0 ? serverItemId : 0;
                    link.CreatedBy = GetLoginParameter.UserId;
                    link.CreatedById = GetLoginParameter.UserId;
                    link.CreatedOn = DateTime.Now;
                    link.ModifiedBy = GetLoginParameter.UserId;
                    link.ModifiedById = GetLoginParameter.UserId;
                    link.ModifiedOn = DateTime.Now;
                    link.IsUpdated = 1;
                    link.SyncId = null;

                    link.Id = SQLite.Insert<InspectionItemsUnitsModel>("InspectionItems_Units", link, true);
                    if (link.Id > 0)
                    {
                        // The new row's own Id is written as its SyncId. SyncInspectionItemsUnits
                        // sets the same key and parses it back from the server's results.
                        SQLiteHelper.ExecuteQuery($"UPDATE InspectionItems_Units SET SyncId = '{link.Id}' WHERE Id = {link.Id}");
                        rowsEffected += 1;
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "InspectionItem.SaveInspectionItemsUnits");
            }
            return rowsEffected;
        }

        /// <summary>
        /// Returns 0 without a request when the list is null or empty. Each model's SyncId is set
        /// to its Id on the caller's objects. The models are copied to request models and posted in
        /// one request. Returns the number accepted, or -1 on an exception.
        /// </summary>
        public int SyncInspectionItemsUnits(List<InspectionItemsUnitsModel> list)
        {
            int rowsEffected = 0;
            try
            {
                if (list == null || !list.Any())
                {
                    return rowsEffected;
                }
                foreach (InspectionItemsUnitsModel _model in list)
                {
                    _model.SyncId = _model.Id.ToString();
                }

                var created = CommonMethods.CopyToList<InspectionItemsUnitsRequestModel>(list);
                foreach (InspectionItemsUnitsRequestModel item in created)
                {
                    // ItemId is set again from the source model with the same SyncId, or 0 if none
                    // matches.
                    item.ItemId = list.FirstOrDefault(l => l.SyncId == item.SyncId)?.ItemId ?? 0;
                    item.CreatedById = GetLoginParameter.UserId;
                    item.ModifiedById = GetLoginParameter.UserId;
                }

                var param = new Dictionary<string, object>()
                {
                   { "InspItemUnitsList", created }
                };

                string jsonString = JsonConvert.SerializeObject(param);
                List<SyncResult> syncResults = ApiHelper.Execute<List<SyncResult>>("api/inspectionItems/SaveInspectionItemUnits", Method.POST, jsonString);
                foreach (SyncResult item in syncResults)
                {
                    // Rejected links are saved as pending results and skipped without changing any
                    // local row.
                    if (item.ErrorOccured)
                    {
                        item.Save();
                        continue;
                    }

                    rowsEffected += 1;
                    // A result whose SyncId is not an integer still counts as accepted, but no
                    // local row is updated. Otherwise the server id is stored and IsUpdated is
                    // cleared, so the link is no longer pending.
                    if (int.TryParse(item.SyncId, out int exsLocalId))
                    {
                        long entityId = Convert.ToInt64(item.EntityId, CultureInfo.InvariantCulture);
                        string uQuery1 = $@"UPDATE InspectionItems_Units 
                            SET InspectionItemsUnitsId = {entityId}, 
                                IsUpdated = 0 
                            WHERE Id = {exsLocalId}";
                        SQLiteHelper.ExecuteQuery(uQuery1);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "InspectionItem.SyncInspectionItemsUnits");
                rowsEffected = -1;
            }
            return rowsEffected;
        }
    }
}
