/*
 * Helpers behind the sync run: they count pending records, push records to the server in batches,
 * check how many the server confirmed, and write session progress through _syncSessionDAL. Control
 * runs from ExecuteSyncBatches into UpdateSyncStage, then ExecuteSyncOperation, then
 * ValidateSyncResult, and each failure is logged as a warning rather than thrown, so later batches
 * and stages still run. The state they share is _activeSyncSessionId, where session writes are
 * skipped unless it is above zero, and _activeSyncStage, the last stage name that FailSyncSession
 * reports. Other helpers use reflection to split records on an IsDeleted flag and to drop records
 * whose key matches an earlier server rejection stored in the local SyncResult diagnostics.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using Zentanor.RennoVo;

namespace LiftingGear_Windows.Classes
{
    public partial class DataProcessor : ViewModels.BaseViewModel
    {
        /// <summary>
        /// Appends the count of unsynced location/master records from the given table to the pending details.
        /// </summary>
        private int AppendPendingLocationSyncCount<T>(
            System.Text.StringBuilder pendingDetails,
            string displayName,
            string tableName)
        {
            // A failed read of the table is logged under the table name and counts as zero, so one
            // unreadable table does not stop the rest of the pending summary.
            try
            {
                // A null result from the reader is treated as an empty list, so the count passed
                // on is zero rather than a null dereference.
                List<T> records = Zentanor.RennoVo.SQLiteManager.SQLite.GetUnsyncLocation<T>(tableName) ?? new List<T>();
                return AppendPendingCount(pendingDetails, displayName, records.Count);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.AppendPendingLocationSyncCount." + tableName, false);
                return 0;
            }
        }

        /// <summary>
        /// The three GetSafe counters share one pattern: null is read as empty, and any exception
        /// is logged under the method name and returns zero, so a failed count looks like nothing
        /// pending instead of aborting the caller.
        /// </summary>
        private int GetSafeUnsyncedItemTypeCount()
        {
            try
            {
                List<ItemTypeModel> records = GetUnsyncedItemTypes() ?? new List<ItemTypeModel>();
                return records.Count;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.GetSafeUnsyncedItemTypeCount", false);
                return 0;
            }
        }

        private int GetSafeUnsyncedStandardTypeCount()
        {
            try
            {
                List<StandardTypeModel> records = _standardType.GetUnsync() ?? new List<StandardTypeModel>();
                return records.Count;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.GetSafeUnsyncedStandardTypeCount", false);
                return 0;
            }
        }

        private int GetSafeUnsyncedStandardCount()
        {
            try
            {
                List<StandardModel> records = _standardModels.GetUnsync() ?? new List<StandardModel>();
                return records.Count;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.GetSafeUnsyncedStandardCount", false);
                return 0;
            }
        }

        private int ExecuteSyncBatches<T>(
            string stageName,
            SyncStep step,
            List<T> records,
            int batchSize,
            int progress,
            Func<List<T>, int> syncAction)
        {
            // Null or empty input returns zero before any stage update, so no progress is reported
            // for a stage with nothing to send.
            if (records == null || records.Count == 0) return 0;
            if (syncAction == null)
            {
                LogSyncWarning(stageName, "Sync operation was not available for this stage.", null, records.Count);
                return 0;
            }

            // A batch size of zero or less means one batch holding every record, and it also keeps
            // the division below from dividing by zero.
            if (batchSize <= 0) batchSize = records.Count;

            int confirmedRecords = 0;
            int processedRecords = 0;
            // The batch count is rounded up so a partial last batch is still sent: 25 records with
            // batchSize 10 give ceiling(2.5) = 3 batches of 10, 10 and 5.
            int batchCount = Convert.ToInt32(Math.Ceiling(records.Count / (double)batchSize));

            for (int batchIndex = 0; batchIndex < batchCount; batchIndex++)
            {
                // Each batch is a fresh slice taken by position, so the caller's list is never
                // changed; the empty-batch check only guards against a slice past the end.
                List<T> currentBatch = records.Skip(batchIndex * batchSize).Take(batchSize).ToList();
                if (currentBatch.Count == 0) continue;

                string currentStage = stageName + " batch " + (batchIndex + 1) + " of " + batchCount;
                // Progress is reported before and after each batch with the same percentage but a
                // growing processed count, so the session row shows how far inside the stage the
                // run is.
                UpdateSyncStage(step, currentStage, progress, records.Count, processedRecords);

                // currentBatch is declared inside the loop, so each lambda captures its own batch
                // and not the last one.
                int confirmed = ExecuteSyncOperation(
                    currentStage,
                    currentBatch.Count,
                    () => syncAction(currentBatch));

                // Only positive confirmations add to the total, while processedRecords counts
                // every attempted record, so progress still advances past a batch that failed or
                // was only partly confirmed.
                if (confirmed > 0) confirmedRecords += confirmed;
                processedRecords += currentBatch.Count;

                UpdateSyncStage(step, currentStage + " completed", progress, records.Count, processedRecords);
            }

            return confirmedRecords;
        }

        /// <summary>
        /// Runs one sync call and turns both thrown exceptions and unconfirmed results into a
        /// logged warning plus a return of zero; callers can read zero as "nothing confirmed" and
        /// carry on with the next batch.
        /// </summary>
        private int ExecuteSyncOperation(string stageName, int attemptedRecords, Func<int> syncAction)
        {
            if (attemptedRecords <= 0) return 0;
            if (syncAction == null)
            {
                LogSyncWarning(stageName, "Sync operation was not available for this stage.", null, attemptedRecords);
                return 0;
            }

            try
            {
                int confirmedRecords = syncAction();
                // The raw server count goes through ValidateSyncResult, so a negative reply never
                // reaches the running totals.
                return ValidateSyncResult(stageName, attemptedRecords, confirmedRecords);
            }
            catch (Exception ex)
            {
                LogSyncWarning(stageName, "This sync step could not complete. The records remain pending locally and will be retried in the next sync.", ex, attemptedRecords);
                return 0;
            }
        }

        /// <summary>
        /// A negative count means the server did not confirm and becomes zero. A shortfall is
        /// returned as is with a warning for the missing part: 10 attempted and 7 confirmed logs a
        /// warning for 3 and returns 7. A count above the attempted number passes through
        /// unchanged.
        /// </summary>
        private int ValidateSyncResult(string stageName, int attemptedRecords, int confirmedRecords)
        {
            if (attemptedRecords <= 0) return 0;

            if (confirmedRecords < 0)
            {
                LogSyncWarning(stageName, "The server did not confirm this sync step. The records remain pending locally and will be retried in the next sync.", null, attemptedRecords);
                return 0;
            }

            if (confirmedRecords < attemptedRecords)
            {
                int warningCount = attemptedRecords - confirmedRecords;
                LogSyncWarning(
                    stageName,
                    "Only " + confirmedRecords + " of " + attemptedRecords + " records were confirmed by the server. Unconfirmed records remain pending locally.",
                    null,
                    warningCount);
            }

            return confirmedRecords;
        }

        private void UpdateSyncStage(SyncStep step, string stageName, int progress, int totalRecords = 0, int processedRecords = 0)
        {
            // The stage name is stored even when there is no session, because FailSyncSession
            // later reports this field as the point where the run stopped.
            _activeSyncStage = string.IsNullOrWhiteSpace(stageName) ? "Syncing data" : stageName;

            try
            {
                // A session id of zero or less means no session row exists, so only the in-memory
                // stage and the UI progress are updated.
                if (_activeSyncSessionId > 0)
                {
                    _syncSessionDAL.UpdateStage(
                        _activeSyncSessionId,
                        _activeSyncStage,
                        (int)step,
                        totalRecords,
                        processedRecords,
                        null);
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.UpdateSyncStage", false);
            }

            // The UI progress update runs even when writing the stage to the session store failed,
            // since that failure is only logged.
            UpdateProgress(progress, _activeSyncStage);
        }

        /// <summary>
        /// Records a finished step in the session store only; unlike UpdateSyncStage it changes
        /// neither the UI progress nor _activeSyncStage, and a blank name is stored as a default
        /// text.
        /// </summary>
        private void CompleteSyncStep(SyncStep step, string stageName, int totalRecords = 0, int processedRecords = 0)
        {
            try
            {
                if (_activeSyncSessionId > 0)
                {
                    _syncSessionDAL.CompleteStep(
                        _activeSyncSessionId,
                        string.IsNullOrWhiteSpace(stageName) ? "Sync step completed" : stageName,
                        (int)step,
                        totalRecords,
                        processedRecords);
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.CompleteSyncStep", false);
            }
        }

        /// <summary>
        /// Closing the session is best-effort: errors are logged and swallowed so bookkeeping never
        /// throws into the sync flow.
        /// </summary>
        private void CompleteSyncSession(string message)
        {
            try
            {
                if (_activeSyncSessionId > 0)
                    _syncSessionDAL.CompleteSession(_activeSyncSessionId, message);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.CompleteSyncSession", false);
            }
        }

        private void FailSyncSession(string message)
        {
            try
            {
                // The failure row gets _activeSyncStage, the last name set by UpdateSyncStage,
                // together with the caller's message.
                if (_activeSyncSessionId > 0)
                    _syncSessionDAL.FailSession(_activeSyncSessionId, _activeSyncStage, message);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.FailSyncSession", false);
            }
        }

        /// <summary>
        /// This and GetRecordsForDeleteSync use the same predicate with opposite results, so every
        /// non-null record lands in exactly one of the two lists; null input gives an empty list.
        /// </summary>
        private List<T> GetRecordsForSync<T>(List<T> records)
        {
            if (records == null) return new List<T>();

            return records
                .Where(x => !IsRecordMarkedAsDeleted(x))
                .ToList();
        }
        private List<T> GetRecordsForDeleteSync<T>(List<T> records)
        {
            if (records == null) return new List<T>();

            return records
                .Where(x => IsRecordMarkedAsDeleted(x))
                .ToList();
        }
        /// <summary>
        /// The property is looked up on the type argument T, not on the record's runtime type, so a
        /// property that exists only on a derived type is not seen. Only a value that converts to 1
        /// counts as deleted: int 1, bool true and the string "1" match, while null, DBNull, a
        /// missing property or a value that cannot be converted all return false.
        /// </summary>
        private bool IsRecordMarkedAsDeleted<T>(T record)
        {
            if (record == null)
                return false;

            try
            {
                PropertyInfo deletedProperty =
                    typeof(T).GetProperty("IsDeleted");

                if (deletedProperty == null)
                    return false;

                object value =
                    deletedProperty.GetValue(record, null);

                if (value == null ||
                    value == DBNull.Value)
                    return false;

                return Convert.ToInt32(value) == 1;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the local sync diagnostics table and finds Inspection Item rows that were already rejected by the
        /// server because of a deleted Asset Inventory. Those item rows must not be retried in the automatic sync
        /// loop until the user fixes/selects a valid Asset Inventory and saves the item again.
        /// </summary>
        private List<SyncResult> GetBlockingInspectionItemSyncConflicts()
        {
            try
            {
                // Every call reads the whole diagnostics table, and a row counts only if it is an
                // error, has a SyncId, belongs to INSPECTION_ITEMS in any letter case, and its
                // message names a deleted asset inventory.
                List<SyncResult> allDiagnostics = new SyncResult().GetAll() ?? new List<SyncResult>();
                return allDiagnostics
                    .Where(x => x != null
                        && x.ErrorOccured
                        && !string.IsNullOrWhiteSpace(x.SyncId)
                        && string.Equals(x.EntityName, "INSPECTION_ITEMS", StringComparison.OrdinalIgnoreCase)
                        && IsDeletedAssetInventorySyncError(x.ErrorMessage))
                    .ToList();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.GetBlockingInspectionItemSyncConflicts", false);
                return new List<SyncResult>();
            }
        }

        private bool IsDeletedAssetInventorySyncError(string errorMessage)
        {
            if (string.IsNullOrWhiteSpace(errorMessage)) return false;
            // The text is lower-cased and both phrases may appear anywhere, so "Asset Inventory 12
            // has been deleted" matches, while "record deleted" alone does not.
            string message = errorMessage.ToLower();
            return message.Contains("asset inventory") && message.Contains("deleted");
        }

        /// <summary>
        /// Skips only those Inspection Items whose local Id is already listed as a SyncResult failure caused by a
        /// deleted Asset Inventory. The item remains saved as PENDING/DATASYNCED = 0 so the user can fix it manually.
        /// </summary>
        private List<InspectionItemModel> ExcludeBlockedInspectionItemsFromAutoSync(List<InspectionItemModel> records)
        {
            // With no conflicts the caller's own list instance is returned; otherwise a new
            // filtered list is built. Null or empty input always yields a new empty list.
            if (records == null || records.Count == 0) return new List<InspectionItemModel>();

            List<SyncResult> blockingConflicts = GetBlockingInspectionItemSyncConflicts();
            if (blockingConflicts.Count == 0) return records;

            List<InspectionItemModel> safeRecords = new List<InspectionItemModel>();
            List<string> blockedIds = new List<string>();

            foreach (InspectionItemModel record in records)
            {
                if (IsInspectionItemBlockedByConflict(record, blockingConflicts))
                {
                    string localItemId = GetPropertyValueAsString(record, "Id");
                    blockedIds.Add(string.IsNullOrWhiteSpace(localItemId) ? "Unknown" : localItemId);
                    continue;
                }

                safeRecords.Add(record);
            }

            if (blockedIds.Count > 0)
            {
                // Only the first ten ids are named in the warning, with "..." after them if there
                // are more, while the warning count still carries the full number.
                string displayIds = string.Join(", ", blockedIds.Take(10));
                if (blockedIds.Count > 10) displayIds += "...";

                LogSyncWarning(
                    "Syncing Inspection Items",
                    blockedIds.Count + " Inspection Item(s) were skipped during auto sync because the server previously rejected them due to a deleted Asset Inventory record. "
                    + "They remain pending locally. Please open the item, select a valid Asset Inventory, save it again, and then run sync. Local item Id(s): " + displayIds,
                    null,
                    blockedIds.Count);
            }

            return safeRecords;
        }

        /// <summary>
        /// An item is matched to conflicts by comparing its Id with the conflict's SyncId, ignoring
        /// case. A conflict stops blocking once the item points at a different asset inventory than
        /// the conflict's EntityId: for item Id "42" rejected with EntityId "7", an
        /// AssetInventoryId of 9 lets it sync and 7 keeps it blocked. A conflict whose EntityId is
        /// not an integer, or an item with no asset inventory id, blocks the item.
        /// </summary>
        private bool IsInspectionItemBlockedByConflict(InspectionItemModel record, List<SyncResult> blockingConflicts)
        {
            if (record == null || blockingConflicts == null || blockingConflicts.Count == 0) return false;

            string localItemId = GetPropertyValueAsString(record, "Id");
            if (string.IsNullOrWhiteSpace(localItemId)) return false;

            List<SyncResult> matchingConflicts = blockingConflicts
                .Where(x => string.Equals(x.SyncId, localItemId, StringComparison.OrdinalIgnoreCase))
                .ToList();

            if (matchingConflicts.Count == 0) return false;

            // Both spellings are tried in order, so the first one present with an integer value is
            // used.
            int? currentAssetInventoryId = GetNullableIntPropertyValue(
                record,
                "AssetInventoryId",
                "AssetInventoryID");

            foreach (SyncResult conflict in matchingConflicts)
            {
                int conflictAssetInventoryId;
                if (currentAssetInventoryId.HasValue
                    && int.TryParse(conflict.EntityId, out conflictAssetInventoryId)
                    && currentAssetInventoryId.Value != conflictAssetInventoryId)
                {
                    continue;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the record's runtime type and returns an empty string for a missing property, null,
        /// DBNull or any exception, so callers only need a blank check.
        /// </summary>
        private string GetPropertyValueAsString(object record, string propertyName)
        {
            if (record == null || string.IsNullOrWhiteSpace(propertyName)) return string.Empty;

            try
            {
                PropertyInfo property = record.GetType().GetProperty(propertyName);
                if (property == null) return string.Empty;

                object value = property.GetValue(record, null);
                return value == null || value == DBNull.Value ? string.Empty : Convert.ToString(value);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Excludes only those local rows that the server has already rejected with a business/data-validation
        /// error in a previous sync. Those rows remain pending so the user can review/fix them, but they must not
        /// be retried in every full sync and must not stop other safe records from syncing/downloading.
        /// Timeout/network/server-unavailable errors are deliberately NOT treated as conflicts, so those rows retry.
        /// </summary>
        private List<T> ExcludeBlockedRecordsFromAutoSync<T>(
            List<T> records,
            string entityName,
            string stageName,
            string displayName,
            params string[] keyPropertyNames)
        {
            // Null or empty input returns a new empty list; with no matching conflicts for the
            // entity, the caller's list instance comes back unchanged.
            if (records == null || records.Count == 0) return new List<T>();

            List<SyncResult> blockingConflicts = GetBlockingSyncConflicts(entityName);
            if (blockingConflicts.Count == 0) return records;

            // With no key names given, this default list is used. Only the first non-blank value
            // among them is compared, so a record with both Id and SyncId is matched by Id alone,
            // and the order of the names decides which key is used.
            if (keyPropertyNames == null || keyPropertyNames.Length == 0)
            {
                keyPropertyNames = new string[]
                {
                    "Id", "SyncId", "ItemId", "PictureId", "carID", "DailyMeetingId",
                    "IRATAExpId", "WorkScopeId", "CraneLiftingMediaId", "MediaId"
                };
            }

            List<T> safeRecords = new List<T>();
            List<string> blockedKeys = new List<string>();

            foreach (T record in records)
            {
                string matchingKey = GetFirstMatchingPropertyValue(record, keyPropertyNames);
                // The key must equal the conflict's SyncId ignoring case; a record with no usable
                // key is never blocked.
                if (!string.IsNullOrWhiteSpace(matchingKey) && blockingConflicts.Any(x => string.Equals(Convert.ToString(x.SyncId), matchingKey, StringComparison.OrdinalIgnoreCase)))
                {
                    blockedKeys.Add(matchingKey);
                    continue;
                }

                safeRecords.Add(record);
            }

            if (blockedKeys.Count > 0)
            {
                string displayKeys = string.Join(", ", blockedKeys.Take(10));
                if (blockedKeys.Count > 10) displayKeys += "...";

                LogSyncWarning(
                    stageName,
                    blockedKeys.Count + " " + displayName + " record(s) were skipped during auto sync because the server previously rejected them with a business validation error. "
                    + "They remain pending locally. Please review the record(s), correct the data if required, and then run manual sync. Local Id(s): " + displayKeys,
                    null,
                    blockedKeys.Count);
            }

            return safeRecords;
        }

        /// <summary>
        /// Entity names are compared after normalizing both sides, so "Inspection_Items" and
        /// "inspection items" both become "INSPECTIONITEMS" and match.
        /// </summary>
        private List<SyncResult> GetBlockingSyncConflicts(string entityName)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(entityName)) return new List<SyncResult>();

                string normalizedEntityName = NormalizeSyncEntityName(entityName);
                List<SyncResult> allDiagnostics = new SyncResult().GetAll() ?? new List<SyncResult>();

                return allDiagnostics
                    .Where(x => x != null
                        && x.ErrorOccured
                        && !string.IsNullOrWhiteSpace(x.SyncId)
                        && NormalizeSyncEntityName(x.EntityName) == normalizedEntityName
                        && IsBusinessValidationSyncError(x.ErrorMessage))
                    .ToList();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.GetBlockingSyncConflicts", false);
                return new List<SyncResult>();
            }
        }

        private bool IsBusinessValidationSyncError(string errorMessage)
        {
            if (string.IsNullOrWhiteSpace(errorMessage)) return false;

            // Lower-casing the message makes every phrase check below case-insensitive.
            string message = errorMessage.ToLower();

            // These are transient infrastructure errors. Keep retrying automatically for them.
            if (message.Contains("timeout")
                || message.Contains("timed out")
                || message.Contains("connection")
                || message.Contains("internet")
                || message.Contains("network")
                || message.Contains("temporarily")
                || message.Contains("gateway")
                || message.Contains("service unavailable")
                || message.Contains("500")
                || message.Contains("502")
                || message.Contains("503")
                || message.Contains("504"))
            {
                // The transient check runs first and wins, so a message such as "connection not
                // found" stays retryable. The codes are plain substrings, so any text holding the
                // digits 500, such as an id 1500, is also treated as transient.
                return false;
            }

            // Server-side validation/business messages that normally require human review, matched on the server's error text.
            return message.Contains("deleted")
                || message.Contains("not found")
                || message.Contains("invalid")
                || message.Contains("required")
                || message.Contains("validation")
                || message.Contains("cannot")
                || message.Contains("does not exist")
                || message.Contains("already exists");
        }

        private string NormalizeSyncEntityName(string entityName)
        {
            if (string.IsNullOrWhiteSpace(entityName)) return string.Empty;
            // Only letters and digits are kept, upper-cased with the invariant culture, so
            // separators, spaces and case never affect the match.
            return new string(entityName.Where(char.IsLetterOrDigit).Select(char.ToUpperInvariant).ToArray());
        }

        /// <summary>
        /// Names are tried in the given order and the first non-blank string value wins; a null
        /// name array returns an empty string.
        /// </summary>
        private string GetFirstMatchingPropertyValue(object record, params string[] propertyNames)
        {
            if (record == null || propertyNames == null) return string.Empty;

            foreach (string propertyName in propertyNames)
            {
                string value = GetPropertyValueAsString(record, propertyName);
                if (!string.IsNullOrWhiteSpace(value)) return value;
            }

            return string.Empty;
        }

        /// <summary>
        /// Each value is parsed from its string form, so 12 or "12" give 12, while "12.5", a blank
        /// value or a missing property moves on to the next name; null is returned when no name
        /// yields an integer.
        /// </summary>
        private int? GetNullableIntPropertyValue(object record, params string[] propertyNames)
        {
            if (record == null || propertyNames == null) return null;

            foreach (string propertyName in propertyNames)
            {
                if (string.IsNullOrWhiteSpace(propertyName)) continue;
                try
                {
                    PropertyInfo property = record.GetType().GetProperty(propertyName);
                    if (property == null) continue;

                    object value = property.GetValue(record, null);
                    if (value == null || value == DBNull.Value) continue;

                    int parsedValue;
                    if (int.TryParse(Convert.ToString(value), out parsedValue)) return parsedValue;
                }
                catch
                {
                    // Guard value is optional. A parsing problem must not stop the sync.
                }
            }

            return null;
        }
    }
}
