/*
 * Stores UTG measurement rows in the local SQLite table and ties each one to its parent inspection
 * by three keys: the server UTGInspectionId, the inspection's SyncId text, and
 * LocalUTGInspectionId, which is parsed from that SyncId when it is numeric. Insert runs Prepare
 * first to fill audit fields, sync flags and parent keys. The reads, deletes and updates match
 * rows on whichever of those keys are present. GetPendingDeletes lists rows flagged IsDeleted that
 * are still NOT SYNCED, DeleteOnServer posts server ids for deletion, and DeleteSoftDeleted
 * removes a flagged local row.
 */
using ApiManager.Requests;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.DAL
{
    public class UTGMeasurementDAL
    {
        private const string TABLE_NAME = "UTGMeasurement";

        /// <summary>
        /// Returns 1 when the insert yields a positive local id and 0 otherwise, including when an
        /// exception is logged. When fromServer is true the row is stored as SYNCED with IsUpdated
        /// 0.
        /// </summary>
        public int Insert(UTGMeasurementModel model, UTGInspectionModel inspection, bool fromServer = false)
        {
            try
            {
                Prepare(model, inspection, fromServer);
                // The generated local id is written back onto the model, so the caller holds the
                // new key after the call.
                model.LocalUTGMeasurementId = SQLite.Insert(TABLE_NAME, model, true);
                return model.LocalUTGMeasurementId > 0 ? 1 : 0;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"UTGMeasurementUTGMeasurementDAL.Insert()");
                return 0;
            }
        }

        public List<UTGMeasurementModel> GetForInspection(int utgInspectionId, string inspectionSyncId)
        {
            try
            {
                // When parsing fails, localInspectionId stays 0 and the LocalUTGInspectionId
                // clause is left out. For example, a GUID sync id adds nothing, while "42" adds OR
                // LocalUTGInspectionId = 42.
                int.TryParse(inspectionSyncId, out int localInspectionId);
                // Single quotes are doubled because the sync id is written straight into the SQL
                // text. A null id becomes empty and matches rows whose InspectionSyncId is empty.
                string escapedSyncId = (inspectionSyncId ?? string.Empty).Replace("'", "''");
                // IFNULL counts a NULL IsDeleted as not deleted. The InspectionSyncId test is
                // always present, so the OR group is never empty, and the two id tests are added
                // only for positive ids.
                string query =
                    "SELECT * FROM UTGMeasurement WHERE IFNULL(IsDeleted,0) = 0 AND (" +
                    (utgInspectionId > 0 ? $"UTGInspectionId = {utgInspectionId} OR " : string.Empty) +
                    $"InspectionSyncId = '{escapedSyncId}'" +
                    (localInspectionId > 0 ? $" OR LocalUTGInspectionId = {localInspectionId}" : string.Empty) +
                    ")";
                var list = SQLite.GetAll<UTGMeasurementModel>(string.Empty, query);
                return list ?? new List<UTGMeasurementModel>();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"UTGMeasurementUTGMeasurementDAL.GetForInspection()");
                return new List<UTGMeasurementModel>();
            }
        }

        /// <summary>
        /// Removes rows outright, soft-deleted ones included, by the same keys GetForInspection
        /// uses but with no IsDeleted filter.
        /// </summary>
        public int DeleteForInspection(UTGInspectionModel inspection)
        {
            try
            {
                int.TryParse(inspection.SyncId, out int localInspectionId);
                string query =
                    $"DELETE FROM UTGMeasurement WHERE InspectionSyncId = @InspectionSyncId" +
                    (inspection.UTGInspectionId > 0 ? $" OR UTGInspectionId = @UTGInspectionId" : string.Empty) +
                    (localInspectionId > 0 ? $" OR LocalUTGInspectionId = @LocalUTGInspectionId" : string.Empty);
                var parameters = new List<SQLiteParameter>()
                {
                    new SQLiteParameter("@InspectionSyncId", inspection.SyncId ?? string.Empty),
                    new SQLiteParameter("@UTGInspectionId", inspection.UTGInspectionId),
                    new SQLiteParameter("@LocalUTGInspectionId", localInspectionId),
                };
                return SQLiteHelper.ExecuteQuery(query, false, false, parameters);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"UTGMeasurementUTGMeasurementDAL.DeleteForInspection()");
                return 0;
            }
        }

        /// <summary>
        /// Ids of zero or less are dropped, and an empty or null list returns true without a call.
        /// Success needs a non-null response in which no entry has ErrorOccured, and null entries
        /// count as success. Exceptions from the call are not caught here.
        /// </summary>
        public bool DeleteOnServer(List<int> measurementIds)
        {
            var items = (measurementIds ?? new List<int>())
                .Where(id => id > 0)
                .Select(id => new DeletedItem { Id = id })
                .ToList();
            if (items.Count == 0) return true;
            // Produces a body of the form {"Ids":[{...Id...}]}, with only Id set on each item.
            var body = new Dictionary<string, object>
            {
                { "Ids", items }
            };
            string json = JsonConvert.SerializeObject(body);
            var res = ApiHelper.Execute<List<SyncResult>>("api/UTGItemInspections/deleteUTGMeasurement", RestSharp.Method.POST, json);
            return res != null && res.All(item => item == null || !item.ErrorOccured);
        }

        public List<UTGMeasurementModel> GetPendingDeletes(int subcategoryId)
        {
            try
            {
                // The test on i.SubcategoryId in WHERE drops measurements that match no
                // inspection, because their joined columns are NULL. The result therefore holds
                // only rows whose parent belongs to the given subcategory.
                string query =
                    @"SELECT m.* FROM UTGMeasurement m
                    LEFT JOIN UTGInspections i
                        ON m.UTGInspectionId = i.UTGInspectionId
                        OR m.LocalUTGInspectionId = i.SyncId
                    WHERE m.IsDeleted = 1
                        AND m.SyncStatus = 'NOT SYNCED'
                        AND (i.IsDeleted = 0 OR i.IsDeleted IS NULL)
                        AND i.SubcategoryId = " + subcategoryId;
                var list = SQLite.GetAll<UTGMeasurementModel>(string.Empty, query);
                return list ?? new List<UTGMeasurementModel>();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"UTGMeasurementUTGMeasurementDAL.GetPendingDeletes()");
                return new List<UTGMeasurementModel>();
            }
        }

        public int DeleteSoftDeleted(UTGMeasurementModel model)
        {
            // Returns 0 without touching the table when the model is null or has neither id.
            if (model == null || (model.LocalUTGMeasurementId <= 0 && model.UTGMeasurementId <= 0)) return 0;
            try
            {
                // Only rows already flagged IsDeleted = 1 are removed. The @UTGMeasurementId > 0
                // test stops a server id of 0 from matching other unsynced rows. For example,
                // local id 5 with server id 0 deletes only local row 5.
                return SQLiteHelper.ExecuteQuery(@"DELETE FROM UTGMeasurement
                      WHERE IsDeleted = 1
                        AND (LocalUTGMeasurementId = @LocalUTGMeasurementId
                             OR (UTGMeasurementId = @UTGMeasurementId AND @UTGMeasurementId > 0))", false, false,
                    new List<SQLiteParameter>()
                    {
                        new SQLiteParameter("@LocalUTGMeasurementId", model.LocalUTGMeasurementId),
                        new SQLiteParameter("@UTGMeasurementId", model.UTGMeasurementId),
                    });
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"UTGMeasurementUTGMeasurementDAL.DeleteSoftDeleted()");
                return 0;
            }
        }

        /// <summary>
        /// Writes the given server inspection id onto the matching child rows and marks them SYNCED
        /// with IsUpdated 0. Returns the result of ExecuteQuery, or 0 after a logged exception.
        /// </summary>
        public int MarkParentSynced(int utgInspectionId, string inspectionSyncId)
        {
            try
            {
                int.TryParse(inspectionSyncId, out int localInspectionId);
                string query =
                    "UPDATE UTGMeasurement SET UTGInspectionId = @UTGInspectionId, IsUpdated = 0, SyncStatus = 'SYNCED' WHERE InspectionSyncId = @InspectionSyncId" +
                    (localInspectionId > 0 ? " OR LocalUTGInspectionId = @LocalUTGInspectionId" : string.Empty);
                return SQLiteHelper.ExecuteQuery(query, false, false, new List<SQLiteParameter>()
                {
                    new SQLiteParameter("@UTGInspectionId", utgInspectionId),
                    new SQLiteParameter("@InspectionSyncId", inspectionSyncId ?? string.Empty),
                    new SQLiteParameter("@LocalUTGInspectionId", localInspectionId),
                });
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, $"UTGMeasurementUTGMeasurementDAL.MarkParentSynced()");
                return 0;
            }
        }

        /// <summary>
        /// Year &gt; 1 tests for an unset DateTime (default year 1). A SyncId that is blank or "0"
        /// is replaced with a new GUID.
        /// </summary>
        private static void Prepare(UTGMeasurementModel model, UTGInspectionModel inspection, bool fromServer)
        {
            model.ModifiedBy = string.IsNullOrWhiteSpace(model.ModifiedBy) ? GetLoginParameter.UserId : model.ModifiedBy;
            model.ModifiedOn = model.ModifiedOn.Year > 1 ? model.ModifiedOn : DateTime.Now;
            model.CreatedOn = model.CreatedOn.Year > 1 ? model.CreatedOn : DateTime.Now;
            model.CreatedBy = string.IsNullOrWhiteSpace(model.CreatedBy) ? GetLoginParameter.UserId : model.CreatedBy;
            model.IsUpdated = fromServer ? 0 : 1;
            model.SyncStatus = fromServer ? "SYNCED" : "NOT SYNCED";
            if (string.IsNullOrWhiteSpace(model.SyncId) || model.SyncId == "0") model.SyncId = Guid.NewGuid().ToString();

            // With no inspection, the model keeps whatever parent keys it already holds.
            if (inspection == null) return;
            model.UTGInspectionId = inspection.UTGInspectionId;
            model.InspectionSyncId = inspection.SyncId;
            // LocalUTGInspectionId is set only when the inspection's SyncId is numeric. Otherwise
            // the model keeps its existing value.
            if (int.TryParse(inspection.SyncId, out int localInspectionId)) model.LocalUTGInspectionId = localInspectionId;
        }
    }
}
