/*
 * Stores UTI reading rows in a local SQLite table and syncs them with a web API. Local writes mark
 * rows as pending: inserts and updates set IsUpdated to 1, and the Delete methods soft-delete a
 * row by setting IsDeleted to 1 and clearing SyncId, which is what Count(true) counts. Sync pushes
 * rows to the server and records server ids, while SyncDelete sends deleted ids and then removes
 * the confirmed rows for good. Methods with a try block log and swallow exceptions. The Delete
 * methods and Clear have no handler of their own.
 */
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
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class UTIReadingsDAL
    {
        private const string TABLE_NAME = "UTIReadings";

        /// <summary>
        /// Stamps audit fields on each row, overwriting both timestamps with the current time even
        /// for existing rows, then bulk inserts. Returns what SQLite.BulkInsert returns, or 0 if
        /// anything throws.
        /// </summary>
        public int BulkInsertUpdate(List<UTIReadingsModel> list)
        {
            int value = 0;
            try
            {
                foreach (var data in list)
                {
                    data.ModifiedBy = data.ModifiedBy ?? GetLoginParameter.UserId;
                    data.ModifiedOn = DateTime.Now;
                    data.CreatedBy = data.CreatedBy ?? GetLoginParameter.UserId;
                    data.CreatedOn = DateTime.Now;
                    // New rows get the placeholder "0" because their local id is not known until
                    // insert. Existing rows keep their SyncId, or fall back to their local id as
                    // text.
                    if (data.LocalUTIReadingId == 0)
                        data.SyncId = "0";
                    else
                        data.SyncId = data.SyncId ?? data.LocalUTIReadingId.ToString();
                }

                value = SQLite.BulkInsert(TABLE_NAME, list);

                // Replaces every NULL or "0" SyncId in the whole table, not just this batch, with
                // the row's own id. For example, a row inserted as id 42 ends up with SyncId "42".
                SQLiteHelper.ExecuteQuery(
                    "UPDATE UTIReadings SET SyncId = CAST(LocalUTIReadingId AS TEXT) WHERE SyncId IS NULL OR SyncId = '0'",
                    false, true);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "UTIReadings.BulkInsertUpdate()");
            }
            return value;
        }

        /// <summary>
        /// Updates the row when LocalUTIReadingId is positive and inserts it otherwise. Returns 1
        /// on success and 0 on failure or exception. IsUpdated is set on both paths, so the row
        /// counts as unsynced.
        /// </summary>
        public int InsertUpdate(UTIReadingsModel model)
        {
            int value = 0;
            try
            {
                model.ModifiedBy = model.ModifiedBy ?? GetLoginParameter.UserId;
                model.ModifiedOn = DateTime.Now;
                model.IsUpdated = 1;

                if (model.LocalUTIReadingId > 0)
                {
                    model.SyncId = model.SyncId ?? model.LocalUTIReadingId.ToString();
                    var result = SQLite.Update<UTIReadingsModel>(TABLE_NAME, model);
                    if (result != null) value++;
                }
                else
                {
                    model.CreatedOn = DateTime.Now;
                    model.CreatedBy = model.CreatedBy ?? GetLoginParameter.UserId;
                    // The assigned id is written back onto the model, so the caller sees it after
                    // the call.
                    model.LocalUTIReadingId = SQLite.Insert<UTIReadingsModel>(TABLE_NAME, model, true);
                    value = model.LocalUTIReadingId > 0 ? 1 : 0;

                    if (model.LocalUTIReadingId > 0)
                    {
                        // SyncId needs the new id, so it takes a second update after the insert.
                        // The result of this update is not checked.
                        model.SyncId = model.LocalUTIReadingId.ToString();
                        SQLite.Update<UTIReadingsModel>(TABLE_NAME, model);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "UTIReadings.InsertUpdate()");
            }
            return value;
        }

        /// <summary>
        /// Passes the model, or null, straight to SQLite.GetAll. An exception yields an empty list.
        /// </summary>
        public List<UTIReadingsModel> Get(UTIReadingsModel model = null)
        {
            List<UTIReadingsModel> value = new List<UTIReadingsModel>();
            try
            {
                value = SQLite.GetAll<UTIReadingsModel>(TABLE_NAME, model);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "UTIReadings.Get()");
            }
            return value;
        }

        public List<UTIReadingsModel> GetByItemId(int itemId)
        {
            UTIReadingsModel data = new UTIReadingsModel { ItemId = itemId };
            // Soft-deleted rows are dropped here in memory, after the query has run.
            return Get(data).Where(x => x.IsDeleted == 0).ToList();
        }

        public List<UTIReadingsModel> GetByLocalItemId(int localItemId)
        {
            UTIReadingsModel data = new UTIReadingsModel { LocalItemId = localItemId };
            return Get(data).Where(x => x.IsDeleted == 0).ToList();
        }

        /// <summary>
        /// Soft delete: the row stays in the table until SyncDelete confirms it with the server.
        /// Returns the number of rows changed, which is 0 if no row has this id.
        /// </summary>
        public int Delete(int localUTIReadingId)
        {
            using (var conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();
                string query = @"
                    UPDATE UTIReadings
                    SET IsDeleted = 1,
                        SyncId = NULL,
                        IsUpdated = 1
                    WHERE LocalUTIReadingId = @id";
                using (var cmd = new SQLiteCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@id", localUTIReadingId);
                    return cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Same soft delete as Delete, applied to every reading of one local item.
        /// </summary>
        public int DeleteByLocalItemId(int localItemId)
        {
            using (var conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();
                string query = @"
                UPDATE UTIReadings
                SET IsDeleted = 1,
                    SyncId = NULL,
                    IsUpdated = 1
                WHERE LocalItemId = @localItemId";
                using (var cmd = new SQLiteCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@localItemId", localItemId);
                    return cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Same soft delete, keyed by the server-side ItemId instead.
        /// </summary>
        public int DeleteByItemId(int itemId)
        {
            using (var conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();
                string query = @"
                UPDATE UTIReadings
                SET IsDeleted = 1,
                    SyncId = NULL,
                    IsUpdated = 1
                WHERE ItemId = @itemId";
                using (var cmd = new SQLiteCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@itemId", itemId);
                    return cmd.ExecuteNonQuery();
                }
            }
        }
        /// <summary>
        /// Empties the whole table through SQLite.ClearTable and returns its result.
        /// </summary>
        public int Clear()
        {
            int value = SQLite.ClearTable(TABLE_NAME);
            return value;
        }

        /// <summary>
        /// Asks the API for one item's readings, passing itemId in the request data. A failed
        /// response, a null response or any exception returns an object with an empty, non-null
        /// list, so callers can iterate it without checks.
        /// </summary>
        public UTIReadingsListResponse Fetch(int itemId)
        {
            UTIReadingsListResponse value = new UTIReadingsListResponse { UTIReadingList = new List<UTIReadingsModel>() };
            try
            {
                Dictionary<string, object> data = new Dictionary<string, object>
                {
                    { "itemId", itemId }
                };

                UTIReadingsListResponse response = ApiHelper.Execute<UTIReadingsListResponse>("api/UTIReadings/getUTIReadings", Method.GET, "", data);
                if (response.Success)
                    value = response;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "UTIReadings.Fetch()");
            }
            return value;
        }

        /// <summary>
        /// Posts the list as JSON under "UTIReadingList" and returns how many results reported
        /// success. An exception resets the count to 0, even though rows handled before it were
        /// already updated.
        /// </summary>
        public int Sync(List<UTIReadingsModel> list)
        {
            int value = 0;
            try
            {
                foreach (var data in list)
                {
                    if (data.UTIReadingId == 0)
                        data.UTIReadingId = 0;
                }

                var request = new Dictionary<string, List<UTIReadingsModel>>
            {
                { "UTIReadingList", list }
            };
                string reqJson = JsonConvert.SerializeObject(request);

                List<SyncResult> results = ApiHelper.Execute<List<SyncResult>>("api/UTIReadings/saveUTIreadings", Method.POST, reqJson);
                // Failed results are saved locally. For each success, the stored results other
                // than those for that SyncId and entity are saved back, then the local row gets
                // its server id.
                foreach (SyncResult result in results)
                {
                    if (result.ErrorOccured)
                    {
                        result.Save();
                    }
                    else
                    {
                        value++;
                        var syncResults = new SyncResult().GetAll().Where(x => x.SyncId != result.SyncId || x.EntityName != result.EntityName).ToList();
                        new SyncResult().SaveAll(syncResults);

                        SQLite.UpdateSyncResult(TABLE_NAME, "UTIReadingId", result.EntityId, result.SyncId);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "UTIReadings.Sync()");
                value = 0;
            }
            return value;
        }

        /// <summary>
        /// Posts the deleted ids as JSON under "Ids". Returns the number of successes, or -1 on an
        /// exception, so callers can tell a failure apart from zero confirmations.
        /// </summary>
        public int SyncDelete(List<DeletedItem> list)
        {
            int value = 0;
            try
            {
                var requestData = new Dictionary<string, object>
                {
                    { "Ids", list }
                };

                string reqJson = JsonConvert.SerializeObject(requestData);
                List<SyncResult> syncResults = ApiHelper.Execute<List<SyncResult>>("api/UTIReadings/deleteUTIReadings", Method.POST, reqJson);
                foreach (SyncResult result in syncResults)
                {
                    // Errors are kept locally as SyncResult records. The row stays soft-deleted,
                    // so it is still counted as pending.
                    if (result.ErrorOccured)
                    {
                        result.Save();
                    }
                    else
                    {
                        value++;
                        var results = new SyncResult().GetAll().Where(x => x.SyncId != result.SyncId || x.EntityName != result.EntityName).ToList();
                        new SyncResult().SaveAll(results);

                        string query = "DELETE FROM UTIReadings WHERE UTIReadingId = @id;";
                        // Apart from Clear, this is the only place rows leave the table: a hard
                        // delete by server id, done only after the server confirms.
                        SQLiteHelper.ExecuteQuery(query, false, true, new List<SQLiteParameter> { new SQLiteParameter("@id", result.EntityId) });
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "UTIReadings.SyncDelete()");
                value = -1;
            }
            return value;
        }

        public int Count(bool unSync)
        {
            int value = 0;
            try
            {
                // Without unSync every row counts, soft-deleted ones included.
                string query = "SELECT COUNT(*) FROM UTIReadings";
                if (unSync)
                    query = "SELECT COUNT(*) FROM UTIReadings WHERE SyncId IS NULL OR ISUPDATED = 1 OR ISDELETED = 1";

                var result = SQLite.RunQuery(query, true);
                if (result != null)
                    value = Convert.ToInt32(result);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "UTIReadings.Count()");
            }
            return value;
        }
    }
}
