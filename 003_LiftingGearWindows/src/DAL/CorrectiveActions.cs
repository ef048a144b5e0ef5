/*
 * Stores corrective actions locally and pushes local changes to the server. BulkInsertUpdate links
 * each incoming action to its local inspection item before storing the batch. InsertUpdate flags
 * every saved row as updated. Delete is soft: it sets IsDeleted and goes through InsertUpdate, so
 * Count(true) picks the row up as pending. Sync posts the actions and, for each success, records
 * the server's id in carID and passes it to pictures that point at the local action through
 * LocalCarId. SyncDelete posts deletions and removes the confirmed pictures and actions. In both
 * sync methods, failed results are saved through SyncResult and not counted, and an exception
 * returns -1.
 */
#region Imports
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
#endregion

namespace LiftingGear_Windows.DAL
{
    public class CorrectiveActions
    {
        const string TABLE_NAME = "Corrective_Actions";

        public int BulkInsertUpdate(List<CorrectiveActionsModel> list)
        {
            var records = 0;
            try
            {
                foreach (var record in list)
                {
                    // Resolves the server ItemID to the local inspection item's Id, stored as
                    // LocalItemId.
                    var master = new InspectionItem().Get(new InspectionItemModel() { ItemId = record.ItemID }).FirstOrDefault();
                    if (master != null)
                        record.LocalItemId = master.Id;
                    else
                    {
                        // Fallback lookup straight on the ItemMaster table; when that also finds
                        // nothing, LocalItemId becomes 0.
                        var service = SQLite.GetAll<InspectionItemModel>("", $"SELECT * FROM ItemMaster WHERE ItemId = {record.ItemID} LIMIT 1").FirstOrDefault();
                        record.LocalItemId = service?.Id ?? 0;
                    }

                    record.ModifiedBy = record.ModifiedBy != null ? record.ModifiedBy : GetLoginParameter.UserId;
                    // A missing SyncId defaults to the record's Id as text, e.g. Id 42 gives "42".
                    record.SyncId = record.SyncId != null ? record.SyncId : record.Id.ToString();
                    record.CreatedBy = record.CreatedBy != null ? record.CreatedBy : GetLoginParameter.UserId;
                }

                records = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "Corrective_Actions.BulkInsertUpdate()", false);
            }
            return records;
        }

        /// <summary>
        /// Any positive Id takes the update path. Otherwise the row is inserted and its new id is
        /// written back to model.Id. Returns 1 on success and 0 otherwise.
        /// </summary>
        public int InsertUpdate(CorrectiveActionsModel model)
        {
            var records = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                // For a new model with Id 0 this sets SyncId to "0" before the insert assigns the
                // real id.
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                // Set on both paths, so every saved row matches the unsynced filter in
                // Count(true).
                model.IsUpdated = 1;
                var exists = SQLite.Exists(TABLE_NAME, model.Id);
                if (model.Id > 0)
                {
                    var instance = SQLite.Update(TABLE_NAME, model);
                    if (instance != null) records++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;

                    // The true flag makes Insert's result the new row id. The count rises only
                    // when that id is positive.
                    model.Id = SQLite.Insert(TABLE_NAME, model, true);
                    records = model.Id > 0 ? records + 1 : records;
                }
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "Corrective_Actions.InsertUpdate()", false);
            }
            return records;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// The row is kept with IsDeleted 1 rather than removed; it leaves the table only when
        /// SyncDelete gets the server's confirmation.
        /// </summary>
        public int Delete(CorrectiveActionsModel model)
        {
            model.IsDeleted = 1;
            var records = InsertUpdate(model);
            return records;
        }

        public List<CorrectiveActionsModel> Get(CorrectiveActionsModel model = null)
        {
            List<CorrectiveActionsModel> records = new List<CorrectiveActionsModel>();
            try
            {
                records = SQLite.GetAll<CorrectiveActionsModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "Corrective_Actions.Get()", false);
            }
            return records;
        }

        /// <summary>
        /// With unSync true, counts rows still to send: no SyncId, updated or soft-deleted. A null
        /// query result leaves the count at 0.
        /// </summary>
        public int Count(bool unSync)
        {
            int count = 0;
            try
            {
                string query = "SELECT COUNT(*) FROM Corrective_Actions";
                if (unSync)
                    query = "SELECT COUNT(*) FROM Corrective_Actions WHERE SyncId IS NULL OR ISUPDATED = 1 OR ISDELETED = 1";
                var result = SQLite.RunQuery(query, true);
                if (result != null)
                    count = Convert.ToInt32(result);
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "Corrective_Actions.Get()", false);
            }
            return count;
        }

        /// <summary>
        /// Returns the number of actions the server accepted, or -1 if anything throws. Rows
        /// already updated before an exception stay updated.
        /// </summary>
        public int Sync(List<CorrectiveActionsModel> list)
        {
            var records = 0;
            try
            {
                foreach (CorrectiveActionsModel item in list)
                {
                    // SyncId is always reset to the local Id, so each server result can be matched
                    // back to its local row and its pictures.
                    item.SyncId = item.Id.ToString();
                    // Year 1 is the unset default DateTime; it is replaced with the current time
                    // before sending.
                    item.ActiveSince = item.ActiveSince.Year == 1 ? DateTime.Now : item.ActiveSince;
                    // A zero id is sent as null rather than 0.
                    item.InspectionPromptResultId = item.InspectionPromptResultId == 0 ? null : item.InspectionPromptResultId;
                }
                Dictionary<string, List<CorrectiveActionsModel>> dictionary = new Dictionary<string, List<CorrectiveActionsModel>>();
                // The body is a JSON object whose CorrectiveActionsList property holds the list.
                dictionary.Add("CorrectiveActionsList", list);
                string json = JsonConvert.SerializeObject(dictionary);
                List<SyncResult> response = ApiHelper.Execute<List<SyncResult>>("api/correctiveActions/saveCorrectiveActions", Method.POST, json, null);
                foreach (var item in response)
                {
                    // A failed result is stored through SyncResult.Save and skipped, so it is not
                    // counted and its local row is left unchanged.
                    if (item.ErrorOccured)
                    {
                        item.Save();
                        continue;
                    }
                    records++;

                    //Delete saved entry
                    var syncResults = new SyncResult().GetAll().Where(x => !(x.SyncId == item.SyncId && x.EntityName == item.EntityName)).ToList();
                    new SyncResult().SaveAll(syncResults);

                    //Update entity new IDs
                    SQLite.UpdateSyncResult(TABLE_NAME, "carID", item.EntityId, item.SyncId);
                    // Update childs entity new IDs
                    var query = "Update Corrective_Actions_Pictures Set carID = @carId where LocalCarId = @syncId";
                    var parameters = new List<SQLiteParameter>
                    {
                        new SQLiteParameter("@carId", item.EntityId),
                        new SQLiteParameter("@syncId", item.SyncId)
                    };
                    SQLiteHelper.ExecuteQuery(query, false, true, parameters);
                }
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "Corrective_Actions.Sync()", false);
                records = -1;
            }
            return records;
        }

        /// <summary>
        /// Posts the given ids under "Ids" and deletes locally every action the server confirms,
        /// keyed by the returned EntityId.
        /// </summary>
        public int SyncDelete(List<DeletedItem> list)
        {
            var records = 0;
            try
            {

                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                dictionary.Add("Ids", list);
                string json = JsonConvert.SerializeObject(dictionary);
                List<SyncResult> response = ApiHelper.Execute<List<SyncResult>>("api/correctiveActions/deleteCorrectiveActions", Method.POST, json, null);
                foreach (var item in response)
                {
                    if (item.ErrorOccured) { item.Save(); continue; }
                    records++;

                    //Delete saved entry
                    var syncResults = new SyncResult().GetAll().Where(x => !(x.SyncId == item.SyncId && x.EntityName == item.EntityName)).ToList();
                    new SyncResult().SaveAll(syncResults);

                    //Delete actual entry
                    var query = "Delete From Corrective_Actions_Pictures Where CarId = @carId;";
                    query += "Delete From Corrective_Actions Where CarId = @carId";
                    var parameters = new List<SQLiteParameter>
                    {
                        new SQLiteParameter("@carId", item.EntityId)
                    };
                    SQLiteHelper.ExecuteQuery(query, false, true, parameters);
                }
            }
            catch (Exception ex)
            {
                var error = ex.Message;
                CommonMethods.LogError(error, "Corrective_Actions.Sync()", false);
                records = -1;
            }
            return records;
        }
    }
}
