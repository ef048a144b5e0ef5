/*
 * Keeps inspection results in a local SQLite table and uploads them to the server. Rows arrive in
 * batches through BulkInsertUpdate or one at a time through InsertUpdate, and both fill in audit
 * fields and a SyncId before writing. Count(true) tallies rows still owed to the server. Sync
 * posts a list and, for each accepted entry, writes the server id into this table and into
 * Corrective_Actions. Every method except Clear and Delete catches its own exceptions, logs them
 * through CommonMethods.LogError and returns a default: 0, an empty list or, for Sync, -1.
 */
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

namespace LiftingGear_Windows.DAL
{
    public class InspectionResults
    {
        /// <summary>
        /// Table name passed to each SQLite helper call here; the raw SQL in Count writes the same
        /// name out literally.
        /// </summary>
        const string TABLE_NAME = "Inspection_Results";

        /// <summary>
        /// Fills defaults on each item in place, so the caller's models are changed, then hands the
        /// whole list to one BulkInsert call and returns its count. ModifiedBy and CreatedBy fall
        /// back to the logged-in user, unset dates to now, and a null SyncId to Id as text (Id 42
        /// gives "42"). An exception anywhere, even in the loop, skips the insert and returns 0.
        /// </summary>
        public int BulkInsertUpdate(List<InspectionResultModel> list)
        {
            int recordsInserted = 0;
            try
            {
                foreach (var item in list)
                {
                    // Resolves the local ItemMaster id from ItemId; a result whose item is not
                    // stored locally is kept with ItemMasterId 0.
                    item.ItemMasterId = new InspectionItem().Get(new InspectionItemModel() { ItemId = item.ItemId }).FirstOrDefault()?.Id ?? 0;
                    item.ModifiedBy = item.ModifiedBy != null ? item.ModifiedBy : Models.GetLoginParameter.UserId;
                    // default(DateTime) marks a date the caller never set; a supplied date is
                    // kept.
                    if (item.ModifiedOn == default(DateTime))
                    {
                        item.ModifiedOn = DateTime.Now;
                    }
                    item.SyncId = item.SyncId != null ? item.SyncId : item.Id.ToString();
                    if (item.CreatedOn == default(DateTime))
                    {
                        item.CreatedOn = DateTime.Now;
                    }
                    item.CreatedBy = item.CreatedBy != null ? item.CreatedBy : Models.GetLoginParameter.UserId;
                }
                recordsInserted = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ex)
            {
                string exceptionMsg = ex.Message;
                CommonMethods.LogError(exceptionMsg, "Inspection_Results.BulkInsertUpdate()");
            }
            return recordsInserted;
        }

        /// <summary>
        /// Chooses update or insert by Id: a positive Id updates that row, otherwise the row is
        /// inserted and the new row id is written back to model.Id. Both paths set IsUpdated to 1
        /// and ModifiedOn to now, but CreatedOn and CreatedBy are set only on insert. Returns 1
        /// when the write reports success and 0 otherwise, including after a logged exception.
        /// </summary>
        public int InsertUpdate(InspectionResultModel model)
        {
            int recordsInserted = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : Models.GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                model.ResultDate = model.ResultDate;
                // For a new row Id is still 0 here, so a missing SyncId becomes "0"; Sync later
                // replaces "0" with the real Id.
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                model.Comments = model.Comments != null ? model.Comments : model.CertNumber;
                if (model.Id > 0)
                {
                    model.IsUpdated = 1;
                    var isSaved = SQLite.Update(TABLE_NAME, model);
                    // Only a null result counts as failure; any non-null value from Update counts
                    // as one saved row.
                    if (isSaved != null) recordsInserted++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : Models.GetLoginParameter.UserId;
                    // A new result is still to upload, so Count(true) and the sync pick it up.
                    model.IsUpdated = 1;
                    model.Id = SQLite.Insert(TABLE_NAME, model);
                    // Insert returns the new row id, and only a positive id counts as inserted.
                    recordsInserted = model.Id > 0 ? recordsInserted + 1 : recordsInserted;
                }
            }
            catch (Exception ex)
            {
                string exceptionMsg = ex.Message;
                CommonMethods.LogError(exceptionMsg, "Inspection_Results.InsertUpdate()");
            }
            return recordsInserted;

        }

        /// <summary>
        /// Passes straight to SQLite.ClearTable with no try/catch, so exceptions reach the caller.
        /// </summary>
        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// No table name is passed, only a model carrying Id; exceptions are not caught here.
        /// </summary>
        public int Delete(int id)
        {
            int recordsDeleted = SQLite.Delete(new InspectionResultModel()
            {
                Id = id
            });
            return recordsDeleted;
        }

        /// <summary>
        /// model is handed to GetAll unchanged (null by default); on failure the empty list created
        /// above is returned.
        /// </summary>
        public List<InspectionResultModel> Get(InspectionResultModel model = null)
        {
            List<InspectionResultModel> list = new List<InspectionResultModel>();
            try
            {
                list = SQLite.GetAll<InspectionResultModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                string exceptionMsg = ex.Message;
                CommonMethods.LogError(exceptionMsg, "Inspection_Results.Get()");
            }
            return list;
        }

        /// <summary>
        /// With unSync false counts every row; with true counts rows pending upload: no SyncId, or
        /// flagged as updated or deleted. The scalar from RunQuery goes through Convert.ToInt32,
        /// and a null result leaves 0.
        /// </summary>
        public int Count(bool unSync)
        {
            int count = 0;
            try
            {
                string sql = "SELECT COUNT(*) FROM Inspection_Results";
                if (unSync) sql = "SELECT COUNT(*) FROM Inspection_Results WHERE SyncId IS NULL OR ISUPDATED = 1 OR ISDELETED = 1";
                var data = SQLite.RunQuery(sql);
                if (data != null) count = Convert.ToInt32(data);
            }
            catch (Exception ex)
            {
                string exceptionMsg = ex.Message;
                CommonMethods.LogError(exceptionMsg, "Inspection_Results.Get()");
            }
            return count;
        }

        /// <summary>
        /// Posts the list under the key InspectionPromtResultList and walks the SyncResult entries
        /// returned. A failed entry is stored through item.Save(); an accepted one is counted,
        /// dropped from the stored SyncResult set, and its EntityId applied locally. An exception
        /// returns -1, even if some entries were already applied.
        /// </summary>
        public int Sync(List<InspectionResultModel> list)
        {
            int recordsInserted = 0;
            try
            {
                foreach (var item in list)
                {
                    // The returned entries carry SyncId, which the updates below match on, so
                    // empty or "0" is replaced with the local Id: a row with Id 7 and SyncId "0"
                    // is sent as "7".
                    if (string.IsNullOrEmpty(item.SyncId) || item.SyncId == "0") item.SyncId = item.Id.ToString();
                }
                Dictionary<string, List<InspectionResultModel>> model = new Dictionary<string, List<InspectionResultModel>>();
                model.Add("InspectionPromtResultList", list);
                var data = JsonConvert.SerializeObject(model);
                var result = ApiHelper.Execute<List<SyncResult>>("api/inspectionPromptResult/saveInspectionPromptResult", Method.POST, data);
                foreach (var item in result)
                {
                    if (item.ErrorOccured) item.Save();
                    else
                    {
                        recordsInserted++;
                        // Rewrites the stored SyncResult set without the entry matching this
                        // SyncId and EntityName, so a record saved by an earlier failed sync is
                        // cleared once the row succeeds.
                        var partialSyncData = new SyncResult().GetAll();
                        partialSyncData = partialSyncData.Where(x => !(x.SyncId == item.SyncId && x.EntityName == item.EntityName)).ToList();
                        new SyncResult().SaveAll(partialSyncData);
                        SQLite.UpdateSyncResult(TABLE_NAME, "InspectionPromptResultId ", item.EntityId, item.SyncId);
                        // Corrective actions saved before their result was uploaded point at it
                        // through LocalInspectionPromptResultId; this sets their
                        // InspectionPromptResultId to the server id.
                        var query = "UPDATE Corrective_Actions SET InspectionPromptResultId = @EntityId WHERE LocalInspectionPromptResultId = @SyncId";
                        var parameters = new List<SQLiteParameter>
                        {
                            new SQLiteParameter("@EntityId", item.EntityId),
                            new SQLiteParameter("@SyncId", item.SyncId)
                        };
                        SQLiteHelper.ExecuteQuery(query, false, true, parameters);
                    }
                }
            }
            catch (Exception ex)
            {
                string exceptionMsg = ex.Message;
                CommonMethods.LogError(exceptionMsg, "Inspection_Results.Sync()");
                recordsInserted = -1;
            }
            return recordsInserted;
        }
    }
}
