/*
 * Manages container-equipment rows in the local SQLite table ContainerEquipment and their sync
 * with the server in both directions. Local edits go through InsertUpdate and the soft-delete
 * methods, which set IsUpdated = 1 and, for deletions, IsDeleted = 1 with SyncId cleared;
 * Count(true) counts rows in those states. Sync posts changed rows and SyncDelete posts deletions.
 * For each confirmed result, both remove the matching entry from the stored SyncResult list and
 * then update or hard-delete the local row, and they save failed results to that list. Fetch and
 * BulkInsertUpdate bring server rows down, and GetByItemId and GetByLocalItemId hide rows marked
 * deleted.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Collections.Generic;
using System.Linq;
using Zentanor.RennoVo.SQLiteManager;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using ApiManager.Response;
using Newtonsoft.Json;
using DORVERIX.Entities;

namespace LiftingGear_Windows.DAL
{
    public class ContainerEquipDAL
    {
        const string TABLE_NAME = "ContainerEquipment";

        /// <summary>
        /// Unlike the Clients bulk path, this overwrites ModifiedOn and CreatedOn with the current
        /// time for every row; CreatedBy and ModifiedBy fall back to the logged-in user.
        /// </summary>
        public int BulkInsertUpdate(List<ContainerEquipmentModel> list)
        {
            int result = 0;
            try
            {
                foreach (var item in list)
                {
                    item.ModifiedBy = item.ModifiedBy ?? GetLoginParameter.UserId;
                    item.ModifiedOn = DateTime.Now;
                    item.CreatedBy = item.CreatedBy ?? GetLoginParameter.UserId;
                    item.CreatedOn = DateTime.Now;

                    // SyncId = LocalContainerEquipmentId
                    if (item.LocalContainerEquipmentId == 0)
                        item.SyncId = "0";
                    else
                        item.SyncId = item.SyncId ?? item.LocalContainerEquipmentId.ToString();
                }

                // Rows whose LocalContainerEquipmentId was 0 carry SyncId "0" as a marker until
                // the UPDATE below replaces it.
                result = SQLite.BulkInsert(TABLE_NAME, list);

                // The statement covers the whole table, not just this batch: every row with a null
                // or "0" SyncId gets its own LocalContainerEquipmentId as text, so a row stored
                // with id 42 ends with SyncId "42". The method still returns only the BulkInsert
                // count.
                SQLiteHelper.ExecuteQuery(
                    "UPDATE ContainerEquipment SET SyncId = CAST(LocalContainerEquipmentId AS TEXT) WHERE SyncId IS NULL OR SyncId = '0'",
                    false, true, null);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"ContainerEquipment.{nameof(BulkInsertUpdate)}()");
            }
            return result;
        }

        /// <summary>
        /// Sets IsUpdated to 1 on both paths, so even a newly inserted row counts as pending for
        /// Count(true).
        /// </summary>
        public int InsertUpdate(ContainerEquipmentModel model)
        {
            var result = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy ?? GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                model.IsUpdated = 1;

                // A positive LocalContainerEquipmentId means the row is already stored; zero or
                // less means a new row.
                if (model.LocalContainerEquipmentId > 0)
                {
                    // Keeps an existing SyncId and fills only a missing one from the local id.
                    model.SyncId = model.SyncId ?? model.LocalContainerEquipmentId.ToString();
                    var update = SQLite.Update<ContainerEquipmentModel>(TABLE_NAME, model);
                    if (update != null) result++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy ?? GetLoginParameter.UserId;

                    // ✅ SQLite.Insert returns LocalContainerEquipmentId (Id value)
                    model.LocalContainerEquipmentId = SQLite.Insert<ContainerEquipmentModel>(TABLE_NAME, model, true);

                    // Insert returning 15 gives result 1; returning 0 gives 0 and skips the
                    // follow-up write.
                    result = model.LocalContainerEquipmentId > 0 ? 1 : 0;

                    // ✅ Now set SyncId = LocalContainerEquipmentId
                    if (model.LocalContainerEquipmentId > 0)
                    {
                        model.SyncId = model.LocalContainerEquipmentId.ToString();
                        // The second write is needed because the local id is only known after the
                        // insert; its return value is not counted.
                        SQLite.Update<ContainerEquipmentModel>(TABLE_NAME, model);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"ContainerEquipment.{nameof(InsertUpdate)}()");
            }
            return result;
        }

        /// <summary>
        /// If GetAll throws, the initial empty list is returned instead of null, unlike the Get
        /// methods of CategoryType and Clients.
        /// </summary>
        public List<ContainerEquipmentModel> Get(ContainerEquipmentModel model = null)
        {
            List<ContainerEquipmentModel> list = new List<ContainerEquipmentModel>();
            try
            {
                list = SQLite.GetAll<ContainerEquipmentModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"ContainerEquipment.{nameof(Get)}()");
            }
            return list;
        }

        /// <summary>
        /// Filters by server ItemId and drops rows with IsDeleted set, so soft-deleted equipment
        /// stays hidden until SyncDelete removes it.
        /// </summary>
        public List<ContainerEquipmentModel> GetByItemId(int itemId)
        {
            var filter = new ContainerEquipmentModel { ItemId = itemId };
            return Get(filter).Where(x => x.IsDeleted == 0).ToList();
        }

        /// <summary>
        /// Soft delete: the row stays in the table, flagged IsDeleted and IsUpdated with SyncId
        /// cleared. It returns the number of rows changed, which is 0 for an unknown id, and opens
        /// its own connection rather than going through the SQLite helper.
        /// </summary>
        public int Delete(int localContainerEquipmentId)
        {
            using (var conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();

                var sql = @"
                    UPDATE ContainerEquipment
                    SET IsDeleted = 1,
                        SyncId = NULL,
                        IsUpdated = 1
                    WHERE LocalContainerEquipmentId = @id";

                using (var cmd = new SQLiteCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("@id", localContainerEquipmentId);
                    return cmd.ExecuteNonQuery();
                }
            }
        }

        public int Clear()
        {
            return SQLite.ClearTable(TABLE_NAME);
        }

        /// <summary>
        /// Asks the server for the equipment of one item; on failure the result holds an empty
        /// ContainerEquipmentList, never null.
        /// </summary>
        public ContainerEquipmentListResponse Fetch(int itemId)
        {
            ContainerEquipmentListResponse result =
                new ContainerEquipmentListResponse { ContainerEquipmentList = new List<ContainerEquipmentModel>() };

            try
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>
                { { "itemId", itemId } };

                var response = ApiHelper.Execute<ContainerEquipmentListResponse>(
                    "api/containerequipment/getContainerEquipmentByItem",
                    RestSharp.Method.GET,
                    "",
                    parameters);

                if (response.Success) result = response;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"ContainerEquipment.{nameof(Fetch)}()");
            }

            return result;
        }

        /// <summary>
        /// Returns the number of results the server confirmed. Results flagged ErrorOccured are
        /// saved and not counted, and any exception resets the count to 0.
        /// </summary>
        public int Sync(List<ContainerEquipmentModel> list)
        {
            int result = 0;
            try
            {
                // The list is wrapped under the key ContainerEquipmentList, giving a JSON body of
                // the form {"ContainerEquipmentList":[...]}.
                Dictionary<string, List<ContainerEquipmentModel>> parameters =
                    new Dictionary<string, List<ContainerEquipmentModel>> { { "ContainerEquipmentList", list } };

                string jsonParameters = JsonConvert.SerializeObject(parameters);

                var responseList = ApiHelper.Execute<List<SyncResult>>(
                    "api/containerequipment/saveContainerEquipment",
                    RestSharp.Method.POST,
                    jsonParameters);

                foreach (var item in responseList)
                {
                    if (item.ErrorOccured)
                    {
                        item.Save();
                        continue;
                    }

                    result++;

                    // Keeps every logged result except the confirmed one of this entity type
                    // and saves them back; it doesn't delete the matching record here.
                    var syncResultList = new SyncResult().GetAll()
                        .Where(x => !(x.SyncId == item.SyncId && x.EntityName == item.EntityName))
                        .ToList();

                    new SyncResult().SaveAll(syncResultList);

                    // Hands the server's EntityId and SyncId to the shared helper, keyed on this
                    // table's ContainerEquipmentId column.
                    SQLite.UpdateSyncResult(
                        TABLE_NAME,
                        "ContainerEquipmentId",
                        item.EntityId,
                        item.SyncId,
                        null);
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"ContainerEquipment.{nameof(Sync)}()");
                result = 0;
            }
            return result;
        }

        /// <summary>
        /// Unlike Sync, an exception here returns -1, so a caller can tell a failed call from zero
        /// confirmed deletions.
        /// </summary>
        public int SyncDelete(List<DeletedItem> list)
        {
            int result = 0;
            try
            {
                Dictionary<string, object> deletedItemsJson = new Dictionary<string, object> { { "Ids", list } };
                string jsonParameters = JsonConvert.SerializeObject(deletedItemsJson);

                var responseList = ApiHelper.Execute<List<SyncResult>>(
                    "api/containerequipment/deleteContainerEquipment",
                    RestSharp.Method.POST,
                    jsonParameters);

                foreach (var item in responseList)
                {
                    if (item.ErrorOccured)
                    {
                        item.Save();
                        continue;
                    }

                    result++;

                    // clean sync logs
                    var syncResultList = new SyncResult().GetAll()
                        .Where(x => !(x.SyncId == item.SyncId && x.EntityName == item.EntityName))
                        .ToList();
                    new SyncResult().SaveAll(syncResultList);

                    // Hard delete row after server confirms delete
                    string query = "DELETE FROM ContainerEquipment WHERE ContainerEquipmentId = @entityId;";
                    // The row is matched on ContainerEquipmentId against the EntityId from the
                    // server, not on LocalContainerEquipmentId.
                    var queryParameters = new List<SQLiteParameter> { new SQLiteParameter("@entityId", item.EntityId) };
                    SQLiteHelper.ExecuteQuery(query, false, true, queryParameters);
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"ContainerEquipment.{nameof(SyncDelete)}()");
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Same as GetByItemId but matched on LocalItemId instead of ItemId.
        /// </summary>
        public List<ContainerEquipmentModel> GetByLocalItemId(int localItemId)
        {
            var filter = new ContainerEquipmentModel { LocalItemId = localItemId };
            return Get(filter).Where(x => x.IsDeleted == 0).ToList();
        }

        /// <summary>
        /// Soft-deletes every equipment row of one local item in a single statement with the same
        /// flags as Delete, and returns the affected row count.
        /// </summary>
        public int DeleteByLocalItemId(int localItemId)
        {
            using (SQLiteConnection conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();

                var sql = @"
        UPDATE ContainerEquipment
        SET IsDeleted = 1,
            SyncId = NULL,
            IsUpdated = 1
        WHERE LocalItemId = @localItemId";

                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("@localItemId", localItemId);

                    return cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Same soft delete, keyed on the server ItemId.
        /// </summary>
        public int DeleteByItemId(int itemId)
        {
            using (SQLiteConnection conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();

                var sql = @"
        UPDATE ContainerEquipment
        SET IsDeleted = 1,
            SyncId = NULL,
            IsUpdated = 1
        WHERE ItemId = @itemId";

                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("@itemId", itemId);

                    return cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// With unSync false, counts all rows, soft-deleted ones included. With unSync true, counts
        /// rows still waiting for sync: no SyncId, IsUpdated = 1 or IsDeleted = 1. SQLite column
        /// names are case-insensitive, so ISUPDATED matches IsUpdated.
        /// </summary>
        public int Count(bool unSync)
        {
            int value = 0;
            try
            {
                string query = "SELECT COUNT(*) FROM ContainerEquipment";
                if (unSync)
                    query = "SELECT COUNT(*) FROM ContainerEquipment WHERE SyncId IS NULL OR ISUPDATED = 1 OR ISDELETED = 1";

                var result = SQLite.RunQuery(query);
                // A null scalar leaves the count at 0; a logged error also gives 0.
                if (result != null) value = Convert.ToInt32(result);
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                CommonMethods.LogError(message, $"ContainerEquipment.{nameof(Get)}()");
            }
            return value;
        }
    }
}
