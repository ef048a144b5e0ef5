/*
 * Keeps a local SQLite table of asset inventory records in step with a server API. InsertUpdate
 * saves one record locally, stamping the user and time and flagging it as changed, while
 * BulkInsertUpdate writes a whole list in one call. Sync posts records to the server and writes
 * the server-assigned AssetInventoryId back into the local rows and into the models it was given.
 * Fetch reads one page of records from the server. Both write paths first add the ProbeType and
 * ProbeTypeSN columns if the table lacks them, so rows can be written on a database created before
 * those columns existed.
 */
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using DORVERIX.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class AssetInventoryDAL
    {
        /// <summary>
        /// Used by the generic SQLite calls; GetById, EnsureColumnExists and ColumnExists spell
        /// AssetInventory out in raw SQL, so a rename has to touch both.
        /// </summary>
        private const string TABLE_NAME = "AssetInventory";
        /// <summary>
        /// Removes every local row and returns whatever SQLite.ClearTable reports.
        /// </summary>
        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        public int BulkInsertUpdate(List<AssetInventoryModel> list)
        {
            // Runs before the insert so that ProbeType and ProbeTypeSN values in the list have
            // columns to land in.
            EnsureProbeTypeColumns();

            int result = 0;

            foreach (var item in list)
            {
                // Only a null SyncId is replaced, with the AssetInventoryId as text (id 42 gives
                // "42"); an empty string is kept as it is.
                item.SyncId = item.SyncId == null ? item.AssetInventoryId.ToString() : item.SyncId;
            }

            result = SQLite.BulkInsert(TABLE_NAME, list);

            return result;
        }

        /// <summary>
        /// An Id above 0 means the row already exists locally and is updated; otherwise a new row
        /// is inserted. Returns 1 on success and 0 on failure, including when an exception is
        /// caught and logged.
        /// </summary>
        public int InsertUpdate(AssetInventoryModel model)
        {
            int result = 0;

            try
            {
                EnsureProbeTypeColumns();
                // UserId is always overwritten with the logged-in user, while ModifiedBy is only
                // filled when null; IsUpdated = 1 marks the row as changed locally.
                model.UserId = GetLoginParameter.UserId;
                model.ModifiedBy = model.ModifiedBy ?? GetLoginParameter.UserId;
                model.ModifiedOn =DateTime.Now.ToString();
                model.IsUpdated = 1;

                if (model.Id > 0)//It is update flow
                {
                    // The update counts as done only when SQLite.Update returns a non-null value.
                    var itemStatusResult = SQLite.Update<AssetInventoryModel>(TABLE_NAME, model);
                    if (itemStatusResult != null)
                        result++;
                }
                else//It is insert flow
                {
                    model.CreatedOn = DateTime.Now.ToString();
                    model.CreatedBy = model.CreatedBy ?? GetLoginParameter.UserId;
                    // Zero marks the record as not yet known to the server; Sync sends it and
                    // writes the real id back.
                    model.AssetInventoryId = 0; // Server will assign the AssetInventoryId
                    // The new local row id returned by Insert becomes the model's Id.
                    model.Id = SQLite.Insert<AssetInventoryModel>(TABLE_NAME, model, true);

                    if (model.Id > 0)
                    {
                        // The SyncId can only come from the local Id after the insert, so a second
                        // update is needed. For example, an insert returning 7 stores SyncId "7",
                        // which Sync later matches against the server's results.
                        model.SyncId = model.Id.ToString();
                        SQLite.Update<AssetInventoryModel>(TABLE_NAME, model);
                        result = 1;
                    }
                }

            }
            catch (System.Exception ex)
            {
                CommonMethods.LogError(ex.Message, "AssetInventory.InsertUpdate()", false);
            }

            return result;
        }

        /// <summary>
        /// Rows come back ordered by AssetInventoryId. On any exception the error is logged and
        /// null is returned, not an empty list, so callers must check for null.
        /// </summary>
        public List<AssetInventoryModel> Get(AssetInventoryModel model = null)
        {
            try
            {
                List<AssetInventoryModel> asset_inventorys = new List<AssetInventoryModel>();
                asset_inventorys = SQLite.GetAll<AssetInventoryModel>(TABLE_NAME, model);

                return asset_inventorys.OrderBy(x => x.AssetInventoryId).ToList();

            }
            catch (System.Exception ex)
            {
                CommonMethods.LogError(ex.Message, "AssetInventory.Get()", false);
                return null;
            }
        }

        /// <summary>
        /// Defaults request page 1 with up to 10000 records. On failure or exception the response
        /// still carries an empty AssetInventoryList rather than null. The error label reads Get().
        /// </summary>
        public ApiManager.Response.BulkAssetInventoryListResponse Fetch(int pagenumber = 1, int maxrecords = 10000)
        {
            ApiManager.Response.BulkAssetInventoryListResponse bulkAssetInventoryListResponse =
                new ApiManager.Response.BulkAssetInventoryListResponse{AssetInventoryList = new List<AssetInventoryModel>()};

            try
            {
                var parm = new Dictionary<string, object>();
                parm.Add("pagenumber", pagenumber);
                parm.Add("maxrecords", maxrecords);

                var result = LiftingGear_Windows.Classes.ApiHelper.Execute<ApiManager.Response.BulkAssetInventoryListResponse>
                    (@"api/AssetInventory/getAssetInventory?assetInventoryId=0&kitBoxId=0", RestSharp.Method.GET, "", parm);

                // Only a successful response replaces the empty default.
                if (result.Success)
                {
                    bulkAssetInventoryListResponse = result;
                }
            }
            catch (System.Exception ex)
            {
                CommonMethods.LogError(ex.Message, "AssetInventory.Get()", false);
            }
            return bulkAssetInventoryListResponse;
        }

        /// <summary>
        /// Posts the list with the current user id and walks the per-record results. Failed results
        /// are saved for a later retry. Each success is counted, clears any stored result for the
        /// same record, and pushes the server id into the local row and the sent models. An
        /// exception resets the count to 0, even if some rows were already updated.
        /// </summary>
        public int Sync(List<AssetInventoryModel> list)
        {
            int syncedRecords = 0;

            try
            {
                foreach (AssetInventoryModel item in list)
                {
                    // A missing SyncId falls back to the local Id, the same rule InsertUpdate
                    // uses, so server results can be matched back to rows.
                    if (string.IsNullOrEmpty(item.SyncId))
                        item.SyncId = item.Id.ToString();

                    //This means record is sent for insert.
                    if(item.AssetInventoryId == 0)
                        item.AssetInventoryId = 0;
                }

                // Serialises to an object with AssetInventoryList and UserId members.
                var context = new { AssetInventoryList = list, UserId = GetLoginParameter.UserId };

                string data = JsonConvert.SerializeObject(context);

                var result = LiftingGear_Windows.Classes.ApiHelper.Execute<List<SyncResult>>(@"api/AssetInventory/SaveAssetInventory",
                    RestSharp.Method.POST, data, null);

                // If the API call yields null, this loop throws and the catch returns 0.
                foreach (SyncResult item in result)
                {
                    if (item.ErrorOccured)
                    {
                        item.Save();
                    }
                    else
                    {
                        syncedRecords += 1;

                        // The whole stored SyncResult list is rewritten without entries that have
                        // this SyncId and EntityName, so an earlier failed attempt for the record
                        // is cleared.
                        var all = new SyncResult().GetAll();
                        all = all.Where(x => x.SyncId != item.SyncId || x.EntityName != item.EntityName).ToList();
                        new SyncResult().SaveAll(all);

                        //Put the value received from the server database into the client database
                        SQLite.UpdateSyncResult(TABLE_NAME, "AssetInventoryId", item.EntityId, item.SyncId);
                        // The sent model takes it as well, so a form that links the new asset
                        // (the item form's NDT equipment) links it by that id.
                        foreach (var sent in list.Where(x => x.SyncId == item.SyncId))
                            sent.AssetInventoryId = Convert.ToInt32(item.EntityId);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Local rows already updated by earlier successes in the loop stay updated, even
                // though 0 is returned.
                CommonMethods.LogError(ex.Message, "AssetInventory.Sync()", false);
                syncedRecords = 0;
            }

            return syncedRecords;
        }

        /// <summary>
        /// Returns the first row with that AssetInventoryId, or null when there is none.
        /// </summary>
        public AssetInventoryModel GetById(int assetInventoryId)
        {
            var list = SQLite.GetAll<AssetInventoryModel>("", $"SELECT * FROM AssetInventory WHERE AssetInventoryId = {assetInventoryId}");
            return list.FirstOrDefault();
        }

        public List<AssetInventoryModel> GetByJobNo(int jobNo)
        {
            try
            {
                // A job number of zero or below returns an empty list without querying.
                if (jobNo <= 0)
                    return new List<AssetInventoryModel>();

                // Only job equipment rows linked to an existing inventory row are returned; null
                // or 0 links are excluded. AssetName and SerialNumber come from JobEquipements and
                // ManufacturerName from AssetInventory, so the other model fields stay at their
                // defaults.
                string query = $@"
SELECT
    je.AssetInventoryId,
    je.AssetName,
    je.SerialNumber,
    ai.ManufacturerName
FROM JobEquipements je
INNER JOIN AssetInventory ai
    ON je.AssetInventoryId = ai.AssetInventoryId
WHERE je.JobNo = {jobNo}
  AND je.AssetInventoryId IS NOT NULL
  AND je.AssetInventoryId > 0
ORDER BY je.AssetName";

                var list = SQLite.GetAll<AssetInventoryModel>("", query);
                // Callers always get a list, never null.
                return list?.ToList() ?? new List<AssetInventoryModel>();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "AssetInventory.GetByJobNo()", false);
                return new List<AssetInventoryModel>();
            }
        }

        /// <summary>
        /// Runs a table_info query for each column on every write call.
        /// </summary>
        private void EnsureProbeTypeColumns()
        {
            EnsureColumnExists("ProbeType", "TEXT");
            EnsureColumnExists("ProbeTypeSN", "TEXT");
        }

        /// <summary>
        /// Adds the column only when ColumnExists reports it missing. Failures are logged and
        /// swallowed, so the caller's write still goes ahead.
        /// </summary>
        private void EnsureColumnExists(string columnName, string columnDefinition)
        {
            try
            {
                if (ColumnExists(columnName))
                {
                    return;
                }

                SQLiteHelper.ExecuteQuery($"ALTER TABLE AssetInventory ADD COLUMN {columnName} {columnDefinition};");
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"AssetInventory.EnsureColumnExists({columnName})", false);
            }
        }

        private bool ColumnExists(string columnName)
        {
            var table = SQLiteHelper.ExecuteTable("PRAGMA table_info(AssetInventory);");
            if (table == null || table.Rows.Count == 0)
            {
                return false;
            }

            foreach (DataRow row in table.Rows)
            {
                if (row.Table.Columns.Contains("name") &&
                    string.Equals(Convert.ToString(row["name"]), columnName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
