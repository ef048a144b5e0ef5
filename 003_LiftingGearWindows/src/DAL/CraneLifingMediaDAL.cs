/*
 * Keeps a local SQLite table of crane lifting media rows and exchanges them with a web API. Local
 * saves fill in audit fields and set IsUpdated. Deletion is a soft delete through the same save
 * path, so saved and deleted rows are the ones Count(true) reports. Sync posts a batch and handles
 * each result. Accepted results clear the stored SyncResult entries for that SyncId and entity,
 * then pass the server's entity id and the SyncId to UpdateSyncResult. Failed results are kept
 * through Save. Reads go through GetAll, either with a filter model or by item id.
 */
using ApiManager.Response;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Zentanor.RennoVo.SQLiteManager;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;

namespace LiftingGear_Windows.DAL
{
    public class CraneLifingMediaDAL
    {
        private const string TABLE_NAME = "CraneLiftingMedia";

        /// <summary>
        /// Fills any unset audit fields on each item in place, then inserts the whole list in one
        /// BulkInsert call. Unlike InsertUpdate, ModifiedOn and CreatedOn values that are already
        /// set are kept, and IsUpdated is left as given. An exception is logged and 0 is returned.
        /// </summary>
        public int BulkInsertUpdate(List<CraneLiftingMediaModel> list)
        {
            int result = 0;
            try
            {
                foreach (var item in list)
                {
                    item.ModifiedBy = item.ModifiedBy != null ? item.ModifiedBy : GetLoginParameter.UserId;
                    if (item.ModifiedOn == null)
                    {
                        item.ModifiedOn = DateTime.Now;
                    }
                    // SyncId falls back to the Id as text: Id 57 gives "57", and an item with Id 0
                    // gets "0".
                    item.SyncId = item.SyncId != null ? item.SyncId : item.Id.ToString();
                    if (item.CreatedOn == null)
                    {
                        item.CreatedOn = DateTime.Now;
                    }
                    item.CreatedBy = item.CreatedBy != null ? item.CreatedBy : GetLoginParameter.UserId;
                }
                result = SQLite.BulkInsert(TABLE_NAME, list);
            }
            catch (Exception ee)
            {
                CommonMethods.LogError(ee.Message, "CraneLiftingMediaCraneLifingMediaDAL.BulkInsertUpdate()");
            }
            return result;
        }

        /// <summary>
        /// Chooses update or insert by model.Id alone. Above zero it updates; otherwise it inserts
        /// and stores the value Insert returns as the new Id. Returns 1 on success and 0 on failure
        /// or exception. ModifiedOn is reset to now and IsUpdated is set to 1, so the row counts as
        /// unsynced.
        /// </summary>
        public int InsertUpdate(CraneLiftingMediaModel model)
        {
            int result = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy != null ? model.ModifiedBy : GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                model.SyncId = model.SyncId != null ? model.SyncId : model.Id.ToString();
                model.IsUpdated = 1;
                bool found = SQLite.Exists(TABLE_NAME, model.Id);
                if (model.Id > 0)
                {
                    var outParam = SQLite.Update(TABLE_NAME, model);

                    // Any non-null value from Update counts as success.
                    if (outParam != null)
                        result++;
                }
                else
                {
                    // CreatedOn and CreatedBy are set only on the insert path. An update keeps
                    // whatever creation data the model already carries.
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy != null ? model.CreatedBy : GetLoginParameter.UserId;
                    model.Id = SQLite.Insert(TABLE_NAME, model, true);
                    result = model.Id > 0 ? result + 1 : result;
                    // A new row's SyncId was taken from its Id before the insert gave it one; it
                    // becomes the new Id, so the server's answer finds this row alone.
                    if (model.Id > 0 && model.SyncId == "0")
                    {
                        model.SyncId = model.Id.ToString();
                        SQLite.Update(TABLE_NAME, model);
                    }
                }
            }
            catch (Exception ee)
            {
                CommonMethods.LogError(ee.Message, "CraneLiftingMediaUTMReadingsDAL.InsertUpdate()");
            }
            return result;
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// Soft delete: sets IsDeleted and saves through InsertUpdate, so the row stays in the
        /// table with IsUpdated = 1 and is counted by Count(true). A model with Id 0 is inserted as
        /// a new, already-deleted row. Returns InsertUpdate's 1 or 0.
        /// </summary>
        public int Delete(CraneLiftingMediaModel model)
        {
            model.IsDeleted = 1;
            var result = this.InsertUpdate(model);
            return result;
        }

        /// <summary>
        /// A null model is passed straight to GetAll. An error is logged and an empty list comes
        /// back.
        /// </summary>
        public List<CraneLiftingMediaModel> Get(CraneLiftingMediaModel model = null)
        {
            var result = new List<CraneLiftingMediaModel>();
            try
            {
                result = SQLite.GetAll<CraneLiftingMediaModel>(TABLE_NAME, model);
            }
            catch (Exception ee)
            {
                CommonMethods.LogError(ee.Message, "CraneLiftingMediaCraneLifingMediaDAL.Get()");
            }
            return result;
        }

        public  bool IsExists(string StructureName)
        {
            int result = 0;
            try
            {
                // StructureName is placed inline in the SQL, with single quotes doubled and null
                // treated as empty: Bay's End becomes 'Bay''s End'.
                string sql = "SELECT COUNT(*) FROM CraneLiftingMedia" + " WHERE StructureName = '" + (StructureName ?? "").Replace("'", "''") + "' ";
                var count = SQLite.RunQuery(sql, true);
                if (count != null)
                    result = Convert.ToInt32(count);
            }
            catch (Exception ee)
            {
                CommonMethods.LogError(ee.Message, "CraneLiftingMediaStructuresDAL.Get()");
            }
            // Any count above zero converts to true; an error leaves 0, which gives false.
            return  Convert.ToBoolean(result);
        }

        /// <summary>
        /// With unSync set, counts rows that have no SyncId or are flagged updated or deleted,
        /// which are the flags InsertUpdate and Delete set. Otherwise counts every row. Returns 0
        /// on error.
        /// </summary>
        public int Count(bool unSync)
        {
            int result = 0;
            try
            {
                string sql = "SELECT COUNT(*) FROM CraneLiftingMedia";
                if (unSync)
                    sql = "SELECT COUNT(*) FROM CraneLiftingMedia WHERE SyncId IS NULL OR ISUPDATED = 1 OR ISDELETED = 1";
                var count = SQLite.RunQuery(sql, true);
                if (count != null)
                    result = Convert.ToInt32(count);
            }
            catch (Exception ee)
            {
                CommonMethods.LogError(ee.Message, "CraneLiftingMediaUTMReadingsDAL.Get()");
            }
            return result;
        }

        public BulkCraneMediaListResponse Fetch(int pagenumber = 1, int maxrecords = 10000)
        {
            var result = new BulkCraneMediaListResponse() { CraneLiftingMediaList = new List<CraneLiftingMediaModel>() };
            try
            {
                
            }
            catch (Exception ee)
            {
                CommonMethods.LogError(ee.Message, "CraneLiftingMedia.Fetch()");
            }
            return result;
        }

        /// <summary>
        /// Sends the whole list in one POST under the key CraneLiftingMediaList and walks the
        /// SyncResult list that comes back. Returns the number of accepted results. If anything
        /// throws it returns 0, even when some rows were already updated before the exception.
        /// </summary>
        public int Sync(List<CraneLiftingMediaModel> list)
        {
            int result = 0;
            try
            {
                Dictionary<string, List<CraneLiftingMediaModel>> dict = new Dictionary<string, List<CraneLiftingMediaModel>>();
                dict.Add("CraneLiftingMediaList", list);
                var requestString = JsonConvert.SerializeObject(dict);
                var responseList = ApiHelper.Execute<List<SyncResult>>("api/CraneLiftingMedia/SaveCraneLiftingMedia", RestSharp.Method.POST, requestString);
                // If Execute returns null, this foreach throws and the catch returns 0.
                foreach (var item in responseList)
                {
                    // Failed results are kept through Save and are not counted.
                    if (item.ErrorOccured)
                        item.Save();
                    else
                    {
                        result = result + 1;
                        // Reads every stored result, filters it, and writes the full list back for
                        // each accepted item, so the work grows with the number of stored results.
                        var syncResultList = new SyncResult().GetAll();
                        // Drops the stored results for this SyncId within the same entity; results
                        // for other entity names are kept.
                        syncResultList = syncResultList.Where(x => !(x.SyncId == item.SyncId && x.EntityName == item.EntityName)).ToList();
                        new SyncResult().SaveAll(syncResultList);
                        // Passes MediaId as the column name together with the server's EntityId
                        // and the row's SyncId.
                        var rep = SQLite.UpdateSyncResult(TABLE_NAME, "MediaId", item.EntityId, item.SyncId);
                    }
                }
            }
            catch (Exception ee)
            {
                CommonMethods.LogError(ee.Message, "CraneLiftingMedia.Sync()");
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// ItemId takes precedence when both ids are positive. If neither is above zero, an empty
        /// list is returned without a query. Unlike Get, exceptions are not caught here.
        /// </summary>
        public List<CraneLiftingMediaModel> GetByItemId(int itemId, int itemMasterId = 0)
        {
            if (itemId > 0)
            {
                return SQLite.GetAll<CraneLiftingMediaModel>(TABLE_NAME, new { ItemId = itemId });
            }
            else if(itemMasterId > 0)
            {
                return SQLite.GetAll<CraneLiftingMediaModel>(TABLE_NAME, new { ItemMasterId = itemMasterId });
            }
            return new List<CraneLiftingMediaModel>();
        }


    }
}
