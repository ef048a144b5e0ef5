/*
 * Keeps a local SQLite table of asset inventory rows and moves them to and from a remote API.
 * Local edits go through InsertUpdate, which stamps user and time, sets IsUpdated to 1 and gives
 * new rows a SyncId equal to their local Id. Sync posts a list to the server. For each result
 * without an error, it drops the matching stored SyncResult and passes the server's EntityId and
 * the SyncId to UpdateSyncResult. Fetch pulls a page of rows from the server, BulkInsertUpdate
 * stores such lists, and Get and GetById read rows back.
 */
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using System.Collections.Generic;
using System.Linq;
using Zentanor.RennoVo.SQLiteManager;
using DORVERIX.Entities;
using Stopwatch = System.Diagnostics.Stopwatch;
using LiftingGear_Windows.ViewModels;
using Newtonsoft.Json;
using RestSharp;
using ApiManager.Response;
using ApiManager;

namespace LiftingGear_Windows.DAL
{
    public class AssetInventoryDAL
    {
        const string TABLE_NAME = "AssetInventory";

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME); 
        }

        public int BulkInsertUpdate(List<AssetInventoryModel> list)
        {
            int saveCount = 0;
            foreach (AssetInventoryModel model in list)
            {
                // An existing SyncId is kept; otherwise the server id is used as text, so
                // AssetInventoryId 42 gives SyncId "42".
                model.SyncId = model.SyncId != null ? model.SyncId : model.AssetInventoryId.ToString();
            }
            saveCount = SQLite.BulkInsert(TABLE_NAME, list);
            return saveCount;
        }

        public int InsertUpdate(AssetInventoryModel model)
        {
            int saveCount = 0;
            try
            {
                // Every save, insert or update, stamps the current login user, while ModifiedBy
                // and CreatedBy keep any value the caller already set.
                model.UserId = GetLoginParameter.UserId;
                model.ModifiedBy = model.ModifiedBy ?? GetLoginParameter.UserId;
                model.ModifiedOn = System.DateTime.Now.ToString();
                model.IsUpdated = 1;
                
                // A positive local Id means the row already exists, so it is updated in place
                // rather than inserted.
                if (model.Id > 0)
                {
                    var updatedCount = SQLite.Update(TABLE_NAME, model);
                    // Any non-null result from Update counts as one save, whatever its value.
                    if (updatedCount != null)
                    {
                        saveCount++;
                    }
                }
                else
                {

                    model.CreatedOn = System.DateTime.Now.ToString();
                    model.CreatedBy = model.CreatedBy ?? GetLoginParameter.UserId;

                    // New local rows start with AssetInventoryId 0; the server id is only written
                    // back later through Sync.
                    model.AssetInventoryId = 0;
                    model.Id = SQLite.Insert(TABLE_NAME, model, true);
                    if (model.Id > 0)
                    {
                        // The local Id is known only after the insert, so SyncId needs this second
                        // Update to be stored.
                        model.SyncId = model.Id.ToString();
                        SQLite.Update(TABLE_NAME, model);
                        saveCount = 1;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Errors are logged and swallowed, so a failed save returns 0 instead of throwing.
                CommonMethods.LogError(ex.Message, $"AssetInventory.InsertUpdate()", false);
            }

            return saveCount;
        }

        public List<AssetInventoryModel> Get(AssetInventoryModel model = null)
        {
            List<AssetInventoryModel> _models = new List<AssetInventoryModel>();
            try
            {
                _models = new List<AssetInventoryModel>();
                _models = SQLite.GetAll<AssetInventoryModel>(TABLE_NAME, model);
                // Sorting by AssetInventoryId puts rows not yet synced, which still have id 0,
                // first; on error the method returns null rather than an empty list.
                var retModel = _models.OrderBy(x => x.AssetInventoryId).ToList();
                return retModel;
            }
            catch (System.Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"AssetInventory.Get()", false);
                return null;
            }
        }
        public BulkAssetInventoryListResponse Fetch(int pagenumber = 1, int maxrecords = 10000)
        {
            BulkAssetInventoryListResponse response = new BulkAssetInventoryListResponse()
            {
                AssetInventoryList = new List<AssetInventoryModel>()
            };

            var param = new System.Collections.Generic.Dictionary<string, object>();
            param.Add("pagenumber", pagenumber);
            param.Add("maxrecords", maxrecords);
            try
            {
                // Only a successful reply replaces the empty response built above, so callers get
                // an empty list on failure.
                var apiResponse = ApiHelper.Execute<BulkAssetInventoryListResponse>("api/AssetInventory/getAssetInventory?assetInventoryId=0&kitBoxId=0", Method.GET, "", param);
                if (apiResponse.Success)
                {
                    response = apiResponse;
                }
            }
            catch (System.Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"AssetInventory.Get()", false);
            }
            return response;
        }
        public int Sync(List<AssetInventoryModel> list)
        {
            var syncCount = 0;
            try
            {
                foreach (AssetInventoryModel item in list)
                {
                    // This uses the same SyncId rule as InsertUpdate, so server results can be
                    // matched back to local rows.
                    if (string.IsNullOrEmpty(item.SyncId))
                        item.SyncId = item.Id.ToString();

                    if (item.AssetInventoryId == 0)
                        item.AssetInventoryId = 0;
                }

                var syncData = new { Data = list, UserId = GetLoginParameter.UserId };
                string productJSON = JsonConvert.SerializeObject(syncData);

                var response = ApiHelper.Execute<List<SyncResult>>("api/AssetInventory/SaveAssetInventory", Method.POST, productJSON, null);

                // A null response throws here and is caught below, and any exception resets
                // syncCount to 0, even after some items were counted.
                foreach (var item in response)
                {
                    if (item.ErrorOccured)
                    {
                        // A failed result is kept by calling Save on it, so the error remains
                        // recorded.
                        item.Save();
                    }
                    else
                    {
                        syncCount++;

                        // Every stored result with the same SyncId and EntityName is removed, and
                        // the remaining list is saved back.
                        var saveList = new SyncResult().GetAll();
                        saveList = saveList.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(saveList);


                        // The server's EntityId is handed over with the SyncId for the
                        // AssetInventoryId column of this table.
                        SQLite.UpdateSyncResult(TABLE_NAME, "AssetInventoryId", item.EntityId, item.SyncId, null);
                    }
                }
            }
            catch (System.Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"AssetInventory.Sync()", false);
                syncCount = 0;
            }
            return syncCount;
        }

        public AssetInventoryModel GetById(int assetInventoryId)
        {
            // The id is put straight into the query text, and FirstOrDefault returns null when no
            // row matches.
            return SQLite.GetAll<AssetInventoryModel>("", $"SELECT * FROM AssetInventory WHERE AssetInventoryId = {assetInventoryId}").FirstOrDefault();
        }
    }
}
