/*
 * Stores UTI items in the local SQLite UTIItems table and exchanges them with the server's
 * UTIReadings API. Items from Fetch are stored by BulkInsertUpdate, while local edits go through
 * InsertUpdate and Delete, which flag rows IsUpdated or IsDeleted for upload. Every stored item is
 * meant to carry its LocalUTIItemId as text in SyncId. Sync depends on that: after the server
 * assigns a UTIItemId, UTIReadings rows pointing at the local id take the server id. SyncDelete
 * removes confirmed deletions, and Count reports total or pending rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using Zentanor.RennoVo.SQLiteManager;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using ApiManager.Response;
using RestSharp;
using Newtonsoft.Json;
using LiftingGear_Windows.Models;

namespace LiftingGear_Windows.DAL
{
    public class UTIItemsDAL
    {
        /// <summary>
        /// Table name used by the helper calls; raw SQL names UTIItems directly.
        /// </summary>
        private const string TABLE_NAME = "UTIItems";
        public int BulkInsertUpdate(List<UTIItemsModel> list)
        {
            int count = 0;
            try
            {
                foreach (var item in list)
                {
                    item.ModifiedBy = item.ModifiedBy ?? GetLoginParameter.UserId;
                    item.ModifiedOn = DateTime.Now;
                    item.CreatedBy = item.CreatedBy ?? GetLoginParameter.UserId;
                    item.CreatedOn = DateTime.Now;
                    // Rows with no local id get the placeholder "0", which the SQL after
                    // BulkInsert replaces with the row's own LocalUTIItemId. For example, a
                    // fetched item stored with local id 7 ends with SyncId "7".
                    item.SyncId = item.LocalUTIItemId == 0 ? "0" : item.SyncId ?? item.LocalUTIItemId.ToString();

                }

                count = SQLite.BulkInsert(TABLE_NAME, list);

                // Also repairs any older rows whose SyncId is NULL or '0', so each row's SyncId
                // matches its local id, which Sync relies on.
                SQLiteHelper.ExecuteQuery("UPDATE UTIItems SET SyncId = CAST(LocalUTIItemId AS TEXT) WHERE SyncId IS NULL OR SyncId = '0'");
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message,"UTIItems.BulkInsertUpdate()");
            }

            return count;
        }

        /// <summary>
        /// Returns 1 when the update or insert succeeds, otherwise 0; errors are logged, not
        /// thrown.
        /// </summary>
        public int InsertUpdate(UTIItemsModel model)
        {
            int count = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy ?? GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;                     
                model.IsUpdated = 1;

                if (model.LocalUTIItemId > 0)
                {
                    model.SyncId = model.SyncId ?? model.LocalUTIItemId.ToString();
                    var updateResult = SQLite.Update(TABLE_NAME, model);
                    if (updateResult != null)
                        count++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy ?? GetLoginParameter.UserId;
                    // The key only exists after the insert, so SyncId is filled in afterwards with
                    // a second Update; e.g. a new row given id 15 gets SyncId "15".
                    model.LocalUTIItemId = SQLite.Insert(TABLE_NAME, model, true);
                    count = model.LocalUTIItemId > 0 ? 1 : 0;
                    if (model.LocalUTIItemId > 0)
                    {
                        model.SyncId = model.LocalUTIItemId.ToString();
                        SQLite.Update(TABLE_NAME, model);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message,"UTIItems.InsertUpdate()");
            }

            return count;
        }

        public List<UTIItemsModel> Get(UTIItemsModel model = null)
        {
            List<UTIItemsModel> list = new List<UTIItemsModel>();
            try
            {
                list = SQLite.GetAll<UTIItemsModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message,"UTIItems.Get()");
            }
            return list;
        }

        /// <summary>
        /// IsActive is filtered by the helper through the model, and deleted rows are dropped in
        /// memory; the result is sorted by ItemName.
        /// </summary>
        public List<UTIItemsModel> GetActive()
        {
            var model = new UTIItemsModel { IsActive = true };
            return Get(model).Where(x => x.IsDeleted == 0).OrderBy(x => x.ItemName).ToList();
        }

        /// <summary>
        /// Returns null when no row has that local id, as does GetByServerId for a server id.
        /// </summary>
        public UTIItemsModel GetByLocalId(int localUTIItemId)
        {
            var model = new UTIItemsModel { LocalUTIItemId = localUTIItemId };
            return Get(model).FirstOrDefault();
        }

        public UTIItemsModel GetByServerId(int utiItemId)
        {
            var model = new UTIItemsModel { UTIItemId = utiItemId };
            return Get(model).FirstOrDefault();
        }

        /// <summary>
        /// Soft delete that leaves the row for SyncDelete to report; SyncId is cleared, and Count's
        /// pending query counts a NULL SyncId. Returns rows changed.
        /// </summary>
        public int Delete(int localUTIItemId)
        {
            using (var conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();
                string sql = @"
                    UPDATE UTIItems
                    SET IsDeleted = 1,
                        SyncId = NULL,
                        IsUpdated = 1
                    WHERE LocalUTIItemId = @id";

                using (var cmd = new SQLiteCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("@id", localUTIItemId);
                    return cmd.ExecuteNonQuery();
                }
            }
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// Returns an empty ItemsList unless the call reports Success; exceptions are logged and
        /// the empty response is returned.
        /// </summary>
        public UTIItemsListResponse Fetch()
        {
            var response = new UTIItemsListResponse { ItemsList = new List<UTIItemsModel>() };
            try
            {
                var resp = ApiHelper.Execute<UTIItemsListResponse>(
                    "api/UTIReadings/getUTIItems",
                    Method.GET,
                    "",
                    null
                );
                if (resp.Success) response = resp;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message,"UTIItems.Fetch()");
            }
            return response;
        }

        /// <summary>
        /// Returns the number of items the server accepted, or 0 if anything throws, even after
        /// some rows were updated.
        /// </summary>
        public int Sync(List<UTIItemsModel> list)
        {
            int syncCount = 0;
            try
            {
                foreach (var item in list)
                {
                    if (item.UTIItemId == 0)
                        item.UTIItemId = 0;
                }

                var obj = new Dictionary<string, List<UTIItemsModel>> { { "ItemsList", list } };
                var response = ApiHelper.Execute<List<SyncResult>>("api/UTIReadings/saveUTIItems", Method.POST, JsonConvert.SerializeObject(obj), null);

                foreach (var result in response)
                {
                    if (result.ErrorOccured)
                    {
                        result.Save();
                    }
                    else
                    {
                        syncCount++;

                        // On success, every stored failure except the one with this SyncId and
                        // entity is kept and the list is saved back, which drops the cleared
                        // entry.
                        var results = new SyncResult().GetAll()
                            .Where(x => !(x.SyncId == result.SyncId && x.EntityName == result.EntityName))
                            .ToList();
                        new SyncResult().SaveAll(results);

                        // The SQLite helper receives the server id, its column name and the SyncId
                        // that identifies the local row.
                        SQLite.UpdateSyncResult(TABLE_NAME, "UTIItemId", result.EntityId, result.SyncId);

                        // Readings match on LocalUTIItemId = SyncId, which works because SyncId
                        // holds the item's local id as text. IsUpdated = 1 queues the readings to
                        // upload with the new server id; e.g. SyncId "7" and EntityId 120 set
                        // UTIItemId 120 on readings of local item 7.
                        var queryUpd = "UPDATE UTIReadings SET UTIItemId = @entityId, " + 
                                       "    IsUpdated = 1 WHERE LocalUTIItemId = @syncId;";
                        var parameters = new List<SQLiteParameter>
                        {
                            new SQLiteParameter("@entityId", result.EntityId),
                            new SQLiteParameter("@syncId", result.SyncId)
                        };
                        SQLiteHelper.ExecuteQuery(queryUpd, false, true, parameters);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message,"UTIItems.Sync()");
                syncCount = 0;
            }

            return syncCount;
        }

        /// <summary>
        /// Returns confirmed deletions, or -1 on an exception so callers can tell a failure from
        /// zero deletions.
        /// </summary>
        public int SyncDelete(List<DeletedItem> list)
        {
            int syncCount = 0;
            try
            {
                var obj = new Dictionary<string, object> { { "Ids", list } };
                var response = ApiHelper.Execute<List<SyncResult>>("api/UTIReadings/deleteUTIItems", Method.POST, JsonConvert.SerializeObject(obj), null);

                foreach (var result in response)
                {
                    if (result.ErrorOccured)
                    {
                        result.Save();
                    }
                    else
                    {
                        syncCount++;

                        var results = new SyncResult().GetAll()
                            .Where(x => !(x.SyncId == result.SyncId && x.EntityName == result.EntityName))
                            .ToList();
                        new SyncResult().SaveAll(results);

                        // Confirmed rows are removed for good, matched by server UTIItemId.
                        var queryDel = "DELETE FROM UTIItems WHERE UTIItemId = @entityId;";
                        var parameters = new List<SQLiteParameter> { new SQLiteParameter("@entityId", result.EntityId) };
                        SQLiteHelper.ExecuteQuery(queryDel, false, true, parameters);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "UTIItems.SyncDelete()");
                syncCount = -1;
            }

            return syncCount;
        }

        /// <summary>
        /// With unSync true, counts only rows awaiting upload: no SyncId, edited, or soft-deleted.
        /// Any error or null result gives 0.
        /// </summary>
        public int Count(bool unSync)
        {
            int count = 0;
            try
            {
                var query = "SELECT COUNT(*) FROM UTIItems";
                if (unSync)
                    query = "SELECT COUNT(*) FROM UTIItems WHERE SyncId IS NULL OR ISUPDATED = 1 OR ISDELETED = 1";

                var result = SQLite.RunQuery(query, true);
                if (result != null)
                    count = Convert.ToInt32(result);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message,"UTIItems.Count()");
            }
            return count;
        }

        /// <summary>
        /// Returns a UTI item by its display name (CI, case-insensitive).
        /// Excludes soft-deleted rows. Returns null when not found or when input is empty.
        /// </summary>
        public UTIItemsModel GetByName(string itemName)
        {
            if (string.IsNullOrWhiteSpace(itemName))
                return null;

            var target = itemName.Trim();
            // Every row is loaded via Get(null) and compared in memory, with both sides trimmed,
            // so " Shackle " matches "SHACKLE"; the first match is returned.
            return Get(null)
                .Where(x => x.IsDeleted == 0
                            && !string.IsNullOrWhiteSpace(x.ItemName)
                            && x.ItemName.Trim().Equals(target, StringComparison.OrdinalIgnoreCase))
                .FirstOrDefault();
        }
    }
}
