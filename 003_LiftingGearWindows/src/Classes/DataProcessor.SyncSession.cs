/*
 * Keeps the local store and the server in step during a sync run. It rebuilds the locally cached
 * UTG and piping inspections from a server fetch, counts the records still waiting for upload in
 * each table, and pushes records in batches through an upload function passed in by the caller,
 * checking the count the server confirms against what was sent. Stage names and progress go to a
 * sync-session record and to the UI through UpdateSyncStage, and every shortfall or failure goes
 * through LogSyncWarning, which updates shared counters under _syncWarningLock and appends to a
 * log file. Records the server rejected earlier, as stored in SyncResult rows, are filtered out
 * before upload so auto sync does not resend them, and reflection reads record properties by name
 * so the same filters work across entity types. Most helpers catch their own exceptions, log them
 * and fall back to zero, empty or false, so one failing table or stage does not end the whole run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using LiftingGear_Windows.Models;
using ApiManager.Response;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.Views;
using DORVERIX.Entities;
using System.IO;
using System.Collections.Concurrent;
using System.Reflection;

namespace LiftingGear_Windows.Classes
{
    public partial class DataProcessor : ViewModels.BaseViewModel
    {
        /// <summary>
        /// Replaces the local UTG and piping inspection tables with what the server returns for the
        /// current rig and job, and returns the total row count the bulk inserts report. Sketch
        /// marks are remembered before the tables are cleared and applied onto the fetched
        /// pictures, so the reload does not lose them.
        /// </summary>
        private int ReloadUtgAndPipingFromServer()
        {
            var RigId = FetchDataParam.rigId;
            var JobNumber = FetchDataParam.jobNo;
            var itemPictureDal = new DAL.UTGItemPictureDAL();
            RememberSketchMarks();
            // The marks are read from the field after RememberSketchMarks runs, and the field is
            // reset to null at the end of a reload that completes.
            var sketchMarks = _sketchMarksBeforeClear;

            var response = new DAL.UTGInspectionDAL((int)UTGDataSources.UTG)
                .Fetch(RigId, JobNumber);

            // A null response or null list becomes an empty list, so the clears below still run,
            // both tables end up empty and the method returns 0.
            var allInspections = response?.UTG_Item_InspectionsList ?? new List<DORVERIX.Entities.UTGInspectionModel>();

            // Rows are split by SubcategoryId: any row not equal to the piping source value goes
            // to the UTG table, so the two lists together hold every fetched row exactly once.
            var utgInspections = allInspections
                .Where(row => row.SubcategoryId != (int)UTGDataSources.Piping)
                .ToList();

            var pipingVisualInspections = allInspections
                .Where(row => row.SubcategoryId == (int)UTGDataSources.Piping)
                .ToList();

            // Marks are applied to the fetched rows before anything is written, so the inserted
            // pictures already carry them.
            foreach (var row in utgInspections.Concat(pipingVisualInspections))
                itemPictureDal.ApplySketchMarks(row.Pictures, sketchMarks);

            var reloadInsertedRows = 0;

            var utgDal =
                new DAL.UTGInspectionDAL((int)UTGDataSources.UTG);

            // Each table is cleared even when its list is empty, so a source with no server rows
            // is wiped rather than left with old rows.
            utgDal.Clear();

            if (utgInspections.Count > 0)
                reloadInsertedRows += utgDal.BulkInsertUpdate(utgInspections);

            var pipingDal =
                new DAL.UTGInspectionDAL((int)UTGDataSources.Piping);

            pipingDal.Clear();

            if (pipingVisualInspections.Count > 0)
                reloadInsertedRows += pipingDal.BulkInsertUpdate(pipingVisualInspections);

            // Reached only if both clears and both inserts return without throwing; an exception
            // leaves the sketch mark file and the remembered field in place.
            itemPictureDal.ClearSketchMarkFile();
            _sketchMarksBeforeClear = null;

            return reloadInsertedRows;
        }
        /// <summary>
        /// Runs a scalar COUNT query and returns the result as an int. A null or DBNull result, or
        /// any exception from the query or the conversion, yields 0, so the pending summary never
        /// fails on this count.
        /// </summary>
        private static int CountUtgPendingByStatus(string tableSqlFilter)
        {
            try
            {
                var value = DAL.DataAccess.ExecuteScalar(tableSqlFilter);
                if (value == null || value == DBNull.Value) return 0;
                return Convert.ToInt32(value);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Records one non-fatal sync problem: it increments the warning count, adds
        /// affectedRecords to the record tally when that value is positive, appends a formatted
        /// block to the sync error log file and also writes a one-line entry through
        /// CommonMethods.LogError.
        /// </summary>
        private void LogSyncWarning(string stageName, string message, Exception exception = null, int affectedRecords = 0)
        {
            // The lock serializes counter updates and file appends, so concurrent stages do not
            // interleave log blocks or lose increments.
            lock (_syncWarningLock)
            {
                // The warning is counted before the file write, so it still counts when the file
                // cannot be written.
                _syncWarningCount++;

                if (affectedRecords > 0)
                    _syncWarningRecordCount += affectedRecords;

                try
                {
                    var sb = new StringBuilder();
                    sb.AppendLine("------------------------------------------------------------");
                    sb.AppendLine("Time: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    // A blank stage or message is replaced with fixed placeholder text, so every
                    // block has all its fields.
                    sb.AppendLine("Stage: " + (string.IsNullOrWhiteSpace(stageName) ? "Unknown sync stage" : stageName));
                    sb.AppendLine("Affected Records: " + affectedRecords);
                    sb.AppendLine("Message: " + (string.IsNullOrWhiteSpace(message) ? "Unknown sync warning." : message));

                    if (exception != null)
                    {
                        sb.AppendLine("Exception: " + exception.Message);

                        if (exception.InnerException != null)
                            sb.AppendLine("Inner Exception: " + exception.InnerException.Message);
                    }

                    sb.AppendLine();
                    File.AppendAllText(GetSyncErrorLogFilePath(), sb.ToString());
                }
                catch (Exception logEx)
                {
                    // A failed file append is logged and swallowed, because warning logging must
                    // not throw back into the sync stage.
                    CommonMethods.LogError(logEx.Message, "DataProcessor.LogSyncWarning", false);
                }
            }

            // This call sits outside the lock and runs even when the file append failed.
            CommonMethods.LogError("Stage=" + stageName + ", Message=" + message, "DataProcessor.SyncData.Warning", false);
        }

        /// <summary>
        /// Reads the count under the same lock as the writes in LogSyncWarning, so callers see a
        /// consistent value.
        /// </summary>
        private int GetSyncWarningCount()
        {
            lock (_syncWarningLock)
            {
                return _syncWarningCount;
            }
        }

        /// <summary>
        /// Holds the sum of affectedRecords passed to LogSyncWarning; a warning about 3 unconfirmed
        /// records adds 3 here and 1 to the warning count.
        /// </summary>
        private int GetSyncWarningRecordCount()
        {
            lock (_syncWarningLock)
            {
                return _syncWarningRecordCount;
            }
        }


        /// <summary>
        /// Adds up the records still waiting for upload across every tracked table and, when
        /// pendingDetails is not null, writes one line for each table with a positive count. Each
        /// helper turns its own failure into 0, so an unreadable table lowers the total instead of
        /// stopping the summary; for counts of 3, 0 and 2 the builder gets two lines and the result
        /// is 5.
        /// </summary>
        private int BuildPendingSyncSummary(StringBuilder pendingDetails)
        {
            int total = 0;

            total += AppendPendingCount(pendingDetails, "Item Types", GetSafeUnsyncedItemTypeCount());
            total += AppendPendingSyncCount<DORVERIX.Entities.ManufacturerModel>(pendingDetails, "Manufacturers", "Manufacturer");
            total += AppendPendingSyncCount<DORVERIX.Entities.SuspectAreaModel>(pendingDetails, "Suspect Areas", "SuspectArea");
            total += AppendPendingSyncCount<DORVERIX.Entities.SOPModel>(pendingDetails, "SOP", "SOP");
            total += AppendPendingSyncCount<DORVERIX.Entities.UTMInspectionModel>(pendingDetails, "UTM Inspection Items", "UTM_Item_Inspections");
            total += AppendPendingSyncCount<DORVERIX.Entities.InspectionUnitModel>(pendingDetails, "Inspection Units", "InspectionUnits");
            total += AppendPendingCount(pendingDetails, "Standard Types", GetSafeUnsyncedStandardTypeCount());
            total += AppendPendingCount(pendingDetails, "Standards", GetSafeUnsyncedStandardCount());
            total += AppendPendingSyncCount<DORVERIX.Entities.InspectionItemModel>(pendingDetails, "Inspection Items", "ItemMaster");
            total += AppendPendingSyncCount<DORVERIX.Entities.InspectionResultModel>(pendingDetails, "Inspection Results", "Inspection_Results");
            total += AppendPendingSyncCount<DORVERIX.Entities.InspectionItemPicturesModel>(pendingDetails, "Inspection Item Pictures", "Inspection_Item_Pictures");
            // These three counts come from raw SQL. IFNULL maps a null SyncStatus to an empty
            // string, which does not match, so rows with no status are not counted as pending.
            total += AppendPendingCount(pendingDetails, "UTG Inspections", CountUtgPendingByStatus("SELECT COUNT(*) FROM UTGInspections WHERE SubCategoryId = 71 AND IFNULL(SyncStatus,'') = 'NOT SYNCED'"));
            total += AppendPendingCount(pendingDetails, "Piping Visual", CountUtgPendingByStatus("SELECT COUNT(*) FROM UTGInspections WHERE SubCategoryId = 73 AND IFNULL(SyncStatus,'') = 'NOT SYNCED'"));
            total += AppendPendingCount(pendingDetails, "UTG / Piping Pictures", CountUtgPendingByStatus("SELECT COUNT(*) FROM UTG_InspectionItem_Pictures WHERE IFNULL(SyncStatus,'') = 'NOT SYNCED'"));
            total += AppendPendingSyncCount<DailyMeetingModel>(pendingDetails, "Daily Meetings", "DailyMeeting");
            total += AppendPendingSyncCount<DailyMeetingPicturesModel>(pendingDetails, "Daily Meeting Pictures", "Daily_Meeting_Pictures");
            total += AppendPendingSyncCount<DORVERIX.Entities.IRATAHoursModel>(pendingDetails, "IRATA Hours", "IRATAHours");
            total += AppendPendingSyncCount<DORVERIX.Entities.WorkScopeModel>(pendingDetails, "Work Scope", "DailyWrokScope");
            total += AppendPendingSyncCount<DORVERIX.Entities.TimeSheetModel>(pendingDetails, "Time Sheet", "TimeSheet");
            total += AppendPendingSyncCount<DORVERIX.Entities.CorrectiveActionsModel>(pendingDetails, "Corrective Actions", "Corrective_Actions");
            total += AppendPendingSyncCount<DORVERIX.Entities.CraneLiftingMediaModel>(pendingDetails, "Crane Lifting Media", "CraneLiftingMedia");
            total += AppendPendingSyncCount<DORVERIX.Entities.JobEquipementModel>(pendingDetails, "Job Equipements", "JobEquipements");
            total += AppendPendingSyncCount<DORVERIX.Entities.CorrectiveActionsPicturesModel>(pendingDetails, "Corrective Action Pictures", "Corrective_Actions_Pictures");
            // Uses the location-specific unsynced query instead of the general one used for the
            // other tables.
            total += AppendPendingLocationSyncCount<DORVERIX.Entities.InternalRigLocationModel>(pendingDetails, "Internal Rig Locations", "InternalRigLocation");
            total += AppendPendingSyncCount<DORVERIX.Entities.UTIItemsModel>(pendingDetails, "UTI Items", "UTIItems");
            total += AppendPendingSyncCount<DORVERIX.Entities.UTIReadingsModel>(pendingDetails, "UTI Readings", "UTIReadings");
            total += AppendPendingSyncCount<DORVERIX.Entities.ItemTestsModel>(pendingDetails, "Item Tests", "ItemTests");
            total += AppendPendingSyncCount<DORVERIX.Entities.TimeSheetAssetInventoryModel>(pendingDetails, "Time Sheet Assets", "TimeSheetAssetInventory");

            return total;
        }

        /// <summary>
        /// A zero or negative count adds nothing and writes no line; a positive count is written as
        /// "name: count" and returned for the running total.
        /// </summary>
        private int AppendPendingCount(StringBuilder pendingDetails, string displayName, int pendingCount)
        {
            if (pendingCount <= 0) return 0;
            if (pendingDetails != null) pendingDetails.AppendLine(displayName + ": " + pendingCount);
            return pendingCount;
        }

        /// <summary>
        /// Counts the unsynced rows of the given table read as type T. A null list counts as 0, and
        /// any exception is logged with the table name and counted as 0.
        /// </summary>
        private int AppendPendingSyncCount<T>(StringBuilder pendingDetails, string displayName, string tableName)
        {
            try
            {
                var records = Zentanor.RennoVo.SQLiteManager.SQLite.GetUnsync<T>(tableName) ?? new List<T>();
                return AppendPendingCount(pendingDetails, displayName, records.Count);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.AppendPendingSyncCount." + tableName, false);
                return 0;
            }
        }

        /// <summary>
        /// Same contract as AppendPendingSyncCount, but it reads the table through
        /// GetUnsyncLocation.
        /// </summary>
        private int AppendPendingLocationSyncCount<T>(StringBuilder pendingDetails, string displayName, string tableName)
        {
            try
            {
                var records = Zentanor.RennoVo.SQLiteManager.SQLite.GetUnsyncLocation<T>(tableName) ?? new List<T>();
                return AppendPendingCount(pendingDetails, displayName, records.Count);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.AppendPendingLocationSyncCount." + tableName, false);
                return 0;
            }
        }

        /// <summary>
        /// Wraps the lookup of unsynced item types so a failure is logged and counted as 0; the two
        /// methods after it do the same for standard types and standards.
        /// </summary>
        private int GetSafeUnsyncedItemTypeCount()
        {
            try
            {
                var records = GetUnsyncedItemTypes() ?? new List<DORVERIX.Entities.ItemTypeModel>();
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
                var records = _standardType.GetUnsync() ?? new List<DORVERIX.Entities.StandardTypeModel>();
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
                var records = _standardModels.GetUnsync() ?? new List<DORVERIX.Entities.StandardModel>();
                return records.Count;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.GetSafeUnsyncedStandardCount", false);
                return 0;
            }
        }


        /// <summary>
        /// Uploads records in consecutive slices of batchSize through syncAction and returns the
        /// sum of the counts the server confirms. Each batch goes through ExecuteSyncOperation,
        /// which catches failures, so a failed batch is logged and the loop moves on to the next
        /// one. With 25 records and a batchSize of 10, batchCount is ceil(2.5) = 3 and the batches
        /// hold 10, 10 and 5 records.
        /// </summary>
        private int ExecuteSyncBatches<T>(
            string stageName,
            SyncStep step,
            List<T> records,
            int batchSize,
            int progress,
            Func<List<T>, int> syncAction)
        {
            // Null or empty input does no work, reports no stage and logs no warning.
            if (records == null || records.Count == 0) return 0;

            // A missing upload function produces one warning that counts every record as affected.
            if (syncAction == null)
            {
                LogSyncWarning(stageName, "Sync operation was not available for this stage.", null, records.Count);
                return 0;
            }

            // A zero or negative batch size means a single batch holding every record.
            if (batchSize <= 0) batchSize = records.Count;

            int confirmedRecords = 0;
            int processedRecords = 0;
            int batchCount = Convert.ToInt32(Math.Ceiling((double)records.Count / batchSize));

            for (int batchIndex = 0; batchIndex < batchCount; batchIndex++)
            {
                // currentBatch is a new variable on each pass of the loop, so the lambda below
                // captures its own batch.
                var currentBatch = records.Skip(batchIndex * batchSize).Take(batchSize).ToList();
                if (currentBatch.Count == 0) continue;

                string currentBatchStage = stageName + " batch " + (batchIndex + 1) + " of " + batchCount;
                // Every batch reports the same progress value; only processedRecords advances,
                // which gives the session record per-batch detail.
                UpdateSyncStage(step, currentBatchStage, progress, records.Count, processedRecords);

                int confirmedBatchRecords = ExecuteSyncOperation(
                    currentBatchStage,
                    currentBatch.Count,
                    () => syncAction(currentBatch));

                if (confirmedBatchRecords > 0)
                    confirmedRecords += confirmedBatchRecords;

                // Advances by the batch size whether or not the server confirmed the batch, so the
                // processed count reflects attempts, not confirmations.
                processedRecords += currentBatch.Count;
                UpdateSyncStage(step, currentBatchStage + " completed", progress, records.Count, processedRecords);
            }

            return confirmedRecords;
        }

        /// <summary>
        /// Runs one upload call and returns the validated confirmed count. An exception is logged
        /// as a warning covering all attempted records and becomes 0, so callers never see the
        /// exception.
        /// </summary>
        private int ExecuteSyncOperation(string stageName, int attemptedRecords, Func<int> syncAction)
        {
            // When nothing was attempted there is nothing to run or report.
            if (attemptedRecords <= 0) return 0;

            if (syncAction == null)
            {
                LogSyncWarning(stageName, "Sync operation was not available for this stage.", null, attemptedRecords);
                return 0;
            }

            try
            {
                int confirmedRecords = syncAction();
                return ValidateSyncResult(stageName, attemptedRecords, confirmedRecords);
            }
            catch (Exception ex)
            {
                LogSyncWarning(
                    stageName,
                    "This sync step could not complete. The records remain pending locally and will be retried in the next sync.",
                    ex,
                    attemptedRecords);

                return 0;
            }
        }

        /// <summary>
        /// Checks the count the upload reported against the number sent. A negative count means the
        /// server did not confirm, so it returns 0 with a warning for all attempted records; a
        /// smaller count is returned with a warning for the gap, so 10 attempted and 7 confirmed
        /// logs 3 affected records and returns 7. A count above the attempted number is returned
        /// unchanged with no warning.
        /// </summary>
        private int ValidateSyncResult(string stageName, int attemptedRecords, int confirmedRecords)
        {
            if (attemptedRecords <= 0) return 0;

            if (confirmedRecords < 0)
            {
                LogSyncWarning(
                    stageName,
                    "The server did not confirm this sync step. The records remain pending locally and will be retried in the next sync.",
                    null,
                    attemptedRecords);

                return 0;
            }

            if (confirmedRecords < attemptedRecords)
            {
                int unconfirmedRecords = attemptedRecords - confirmedRecords;

                LogSyncWarning(
                    stageName,
                    "Only " + confirmedRecords + " of " + attemptedRecords + " records were confirmed by the server. Unconfirmed records remain pending locally.",
                    null,
                    unconfirmedRecords);
            }

            return confirmedRecords;
        }

        /// <summary>
        /// Sets the current stage name, saves it to the active sync session when one exists, then
        /// pushes progress to the UI. _activeSyncStage is set first, even when there is no session,
        /// because FailSyncSession reports it as the stage where a failed run stopped.
        /// </summary>
        private void UpdateSyncStage(SyncStep step, string stageName, int progress, int totalRecords = 0, int processedRecords = 0)
        {
            _activeSyncStage = string.IsNullOrWhiteSpace(stageName) ? "Syncing data" : stageName;

            try
            {
                // A session id of 0 or less means no session row is active, so only the UI is
                // updated.
                if (_activeSyncSessionId > 0)
                {
                    _syncSessionDAL.UpdateStage(_activeSyncSessionId, _activeSyncStage, (int)step, totalRecords, processedRecords, null);
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.UpdateSyncStage", false);
            }

            // Runs even when the session update threw, so the UI keeps moving while storage errors
            // are only logged.
            UpdateProgress(progress, _activeSyncStage);
        }

        /// <summary>
        /// Marks a step finished on the session row. Like the two methods below it, it does nothing
        /// without an active session and logs storage errors instead of throwing them.
        /// </summary>
        private void CompleteSyncStep(SyncStep step, string stageName, int totalRecords = 0, int processedRecords = 0)
        {
            try
            {
                if (_activeSyncSessionId > 0)
                {
                    _syncSessionDAL.CompleteStep(_activeSyncSessionId, string.IsNullOrWhiteSpace(stageName) ? "Sync step completed" : stageName, (int)step, totalRecords, processedRecords);
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.CompleteSyncStep", false);
            }
        }

        private void CompleteSyncSession(string message)
        {
            try
            {
                if (_activeSyncSessionId > 0) _syncSessionDAL.CompleteSession(_activeSyncSessionId, message);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.CompleteSyncSession", false);
            }
        }

        /// <summary>
        /// Stores the failure message together with the last stage set by UpdateSyncStage.
        /// </summary>
        private void FailSyncSession(string message)
        {
            try
            {
                if (_activeSyncSessionId > 0) _syncSessionDAL.FailSession(_activeSyncSessionId, _activeSyncStage, message);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.FailSyncSession", false);
            }
        }


        /// <summary>
        /// Returns the records not flagged as deleted, for insert or update upload;
        /// GetRecordsForDeleteSync returns the rest, so each list splits into two parts with no
        /// overlap. A null list gives an empty list.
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
                .Where(IsRecordMarkedAsDeleted)
                .ToList();
        }

        /// <summary>
        /// True only when the IsDeleted property of type T holds a value that converts to the
        /// integer 1, so 1, "1" and true count while 0, null or a missing property do not. The
        /// property is looked up on typeof(T), not on the runtime type, and any conversion error
        /// also gives false.
        /// </summary>
        private bool IsRecordMarkedAsDeleted<T>(T record)
        {
            if (record == null) return false;

            try
            {
                var property = typeof(T).GetProperty("IsDeleted");
                if (property == null) return false;

                var value = property.GetValue(record, null);
                if (value == null || value == DBNull.Value) return false;

                return Convert.ToInt32(value) == 1;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads all stored SyncResult rows and keeps the errored ones for the INSPECTION_ITEMS
        /// entity that have a SyncId to match against and whose message reports a deleted asset
        /// inventory. A read failure returns an empty list, which leaves every item eligible for
        /// upload.
        /// </summary>
        private List<SyncResult> GetBlockingInspectionItemSyncConflicts()
        {
            try
            {
                var allConflicts = new SyncResult().GetAll() ?? new List<SyncResult>();

                return allConflicts
                    .Where(x =>
                        x != null &&
                        x.ErrorOccured &&
                        !string.IsNullOrWhiteSpace(x.SyncId) &&
                        string.Equals(x.EntityName, "INSPECTION_ITEMS", StringComparison.OrdinalIgnoreCase) &&
                        IsDeletedAssetInventorySyncError(x.ErrorMessage))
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

            // Both phrases can appear anywhere in the lowercased text, in any order.
            string text = errorMessage.ToLower();

            return text.Contains("asset inventory") && text.Contains("deleted");
        }

        /// <summary>
        /// Drops the inspection items that match a blocking conflict, logs one warning covering all
        /// of them, and returns the rest in their original order. When there are no conflicts, the
        /// same list instance is returned rather than a copy.
        /// </summary>
        private List<DORVERIX.Entities.InspectionItemModel> ExcludeBlockedInspectionItemsFromAutoSync(List<DORVERIX.Entities.InspectionItemModel> records)
        {
            if (records == null || records.Count == 0) return new List<DORVERIX.Entities.InspectionItemModel>();

            var blockingConflicts = GetBlockingInspectionItemSyncConflicts();
            if (blockingConflicts.Count == 0) return records;

            var allowedRecords = new List<DORVERIX.Entities.InspectionItemModel>();
            var skippedIds = new List<string>();

            foreach (var inspectionItem in records)
            {
                if (IsInspectionItemBlockedByConflict(inspectionItem, blockingConflicts))
                {
                    string localItemId = GetPropertyValueAsString(inspectionItem, "Id");
                    skippedIds.Add(string.IsNullOrWhiteSpace(localItemId) ? "Unknown" : localItemId);
                    continue;
                }

                allowedRecords.Add(inspectionItem);
            }

            if (skippedIds.Count > 0)
            {
                // Only the first 10 ids are listed, followed by an ellipsis, but the warning count
                // and affected records cover every skipped item; 12 skipped items log 10 ids, then
                // "...", and 12 affected records.
                string idList = string.Join(", ", skippedIds.Take(10));
                if (skippedIds.Count > 10) idList += "...";

                LogSyncWarning(
                    "Syncing Inspection Items",
                    skippedIds.Count + " Inspection Item(s) were skipped during auto sync because the server previously rejected them due to a deleted Asset Inventory record. They remain pending locally. Please open the item, select a valid Asset Inventory, save it again, and then run sync. Local item Id(s): " + idList,
                    null,
                    skippedIds.Count);
            }

            return allowedRecords;
        }

        /// <summary>
        /// An item is blocked when a conflict's SyncId equals its Id, ignoring case. A matching
        /// conflict is passed over only when both the item's current asset inventory id and the
        /// conflict's EntityId parse as integers and differ: with AssetInventoryId 12, an EntityId
        /// of "12" blocks, "9" does not, and an empty or non-numeric EntityId blocks.
        /// </summary>
        private bool IsInspectionItemBlockedByConflict(DORVERIX.Entities.InspectionItemModel record, List<SyncResult> blockingConflicts)
        {
            if (record == null || blockingConflicts == null || blockingConflicts.Count == 0) return false;

            string localItemId = GetPropertyValueAsString(record, "Id");
            // Without an Id no conflict can match, so the item is allowed through.
            if (string.IsNullOrWhiteSpace(localItemId)) return false;

            var matchingConflicts = blockingConflicts
                .Where(x => string.Equals(x.SyncId, localItemId, StringComparison.OrdinalIgnoreCase))
                .ToList();

            if (matchingConflicts.Count == 0) return false;

            // Both spellings of the name are tried, in that order, because the property is read by
            // reflection.
            int? currentAssetInventoryId = GetNullableIntPropertyValue(record, "AssetInventoryId", "AssetInventoryID");

            foreach (var conflict in matchingConflicts)
            {
                int conflictAssetInventoryId;

                if (currentAssetInventoryId.HasValue && int.TryParse(conflict.EntityId, out conflictAssetInventoryId))
                {
                    if (currentAssetInventoryId.Value != conflictAssetInventoryId)
                        continue;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads a property by name on the runtime type of record and returns it as text. A missing
        /// property, null, DBNull or any reflection error gives an empty string, which callers
        /// treat as having no key.
        /// </summary>
        private string GetPropertyValueAsString(object record, string propertyName)
        {
            if (record == null || string.IsNullOrWhiteSpace(propertyName)) return string.Empty;

            try
            {
                var property = record.GetType().GetProperty(propertyName);
                if (property == null) return string.Empty;

                var value = property.GetValue(record, null);
                return value == null || value == DBNull.Value ? string.Empty : Convert.ToString(value);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// General form of the blocked-record filter: a record is skipped when its first non-blank
        /// key property equals the SyncId of a business-validation conflict for entityName,
        /// ignoring case. Unlike the inspection item filter, it compares no asset inventory or
        /// other field.
        /// </summary>
        private List<T> ExcludeBlockedRecordsFromAutoSync<T>(List<T> records, string entityName, string stageName, string displayName, params string[] keyPropertyNames)
        {
            if (records == null || records.Count == 0) return new List<T>();

            var blockingConflicts = GetBlockingSyncConflicts(entityName);
            if (blockingConflicts.Count == 0) return records;

            // When no key names are passed, this fixed list is searched in order, so a record that
            // has both Id and SyncId is matched on Id alone.
            if (keyPropertyNames == null || keyPropertyNames.Length == 0)
            {
                keyPropertyNames = new[]
                {
                    "Id",
                    "SyncId",
                    "ItemId",
                    "PictureId",
                    "carID",
                    "DailyMeetingId",
                    "IRATAExpId",
                    "WorkScopeId",
                    "CraneLiftingMediaId",
                    "MediaId"
                };
            }

            var allowedRecords = new List<T>();
            var skippedIds = new List<string>();

            foreach (var record in records)
            {
                string matchingKey = GetFirstMatchingPropertyValue(record, keyPropertyNames);
                // A record with no readable key cannot match and is always kept.
                if (!string.IsNullOrWhiteSpace(matchingKey) && blockingConflicts.Any(x => string.Equals(Convert.ToString(x.SyncId), matchingKey, StringComparison.OrdinalIgnoreCase)))
                {
                    skippedIds.Add(matchingKey);
                    continue;
                }

                allowedRecords.Add(record);
            }

            if (skippedIds.Count > 0)
            {
                string idList = string.Join(", ", skippedIds.Take(10));
                // Uses the same 10-id cap as the inspection item warning.
                if (skippedIds.Count > 10) idList += "...";

                LogSyncWarning(
                    stageName,
                    skippedIds.Count + " " + displayName + " record(s) were skipped during auto sync because the server previously rejected them with a business validation error. They remain pending locally. Please review the record(s), correct the data if required, and then run manual sync. Local Id(s): " + idList,
                    null,
                    skippedIds.Count);
            }

            return allowedRecords;
        }

        /// <summary>
        /// Filters the stored SyncResult rows down to errored ones that have a SyncId, whose entity
        /// name matches after normalization and whose message reads as a business validation error.
        /// A blank entityName or a read failure returns an empty list, so nothing is blocked.
        /// </summary>
        private List<SyncResult> GetBlockingSyncConflicts(string entityName)
        {
            if (string.IsNullOrWhiteSpace(entityName)) return new List<SyncResult>();

            string normalizedEntityName = NormalizeSyncEntityName(entityName);

            try
            {
                var allConflicts = new SyncResult().GetAll() ?? new List<SyncResult>();

                return allConflicts
                    .Where(x =>
                        x != null &&
                        x.ErrorOccured &&
                        !string.IsNullOrWhiteSpace(x.SyncId) &&
                        NormalizeSyncEntityName(x.EntityName) == normalizedEntityName &&
                        IsBusinessValidationSyncError(x.ErrorMessage))
                    .ToList();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.GetBlockingSyncConflicts", false);
                return new List<SyncResult>();
            }
        }

        /// <summary>
        /// Classifies an error message by lowercase keywords. The transient wording is checked
        /// first and takes precedence, so a record is blocked only when its message avoids that
        /// wording and contains a validation keyword; "Item not found" returns true, while "Item
        /// not found (504)" returns false because it contains 504.
        /// </summary>
        private bool IsBusinessValidationSyncError(string errorMessage)
        {
            if (string.IsNullOrWhiteSpace(errorMessage)) return false;

            string text = errorMessage.ToLower();

            // Do not permanently block sync for temporary network/server issues.
            // The record must stay pending so it can be retried automatically.
            if (text.Contains("timeout") ||
                text.Contains("timed out") ||
                text.Contains("connection") ||
                text.Contains("internet") ||
                text.Contains("network") ||
                text.Contains("temporarily") ||
                text.Contains("gateway") ||
                text.Contains("service unavailable") ||
                text.Contains("500") ||
                text.Contains("502") ||
                text.Contains("503") ||
                text.Contains("504"))
            {
                return false;
            }

            return text.Contains("deleted") ||
                   text.Contains("not found") ||
                   text.Contains("invalid") ||
                   text.Contains("required") ||
                   text.Contains("validation") ||
                   text.Contains("cannot") ||
                   text.Contains("does not exist") ||
                   text.Contains("already exists");
        }

        /// <summary>
        /// Keeps only letters and digits and uppercases them with the invariant culture, so
        /// "Inspection_Items", "inspection items" and "INSPECTIONITEMS" all compare equal.
        /// </summary>
        private string NormalizeSyncEntityName(string entityName)
        {
            if (string.IsNullOrWhiteSpace(entityName)) return string.Empty;

            return new string(entityName.Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();
        }

        /// <summary>
        /// Tries the names in the given order and returns the first property value that is not
        /// blank; names the record lacks are passed over.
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
        /// Tries each name in order and returns the first value whose text parses as an int; a
        /// missing property, null, DBNull, unparseable text or reflection error moves on to the
        /// next name. A long of 12 gives 12, a decimal of 12.5 fails to parse and is passed over,
        /// and the result is null when no name yields a number.
        /// </summary>
        private int? GetNullableIntPropertyValue(object record, params string[] propertyNames)
        {
            if (record == null || propertyNames == null) return null;

            foreach (string propertyName in propertyNames)
            {
                if (string.IsNullOrWhiteSpace(propertyName)) continue;

                try
                {
                    var property = record.GetType().GetProperty(propertyName);
                    if (property == null) continue;

                    object value = property.GetValue(record, null);
                    if (value == null || value == DBNull.Value) continue;

                    int parsedValue;
                    if (int.TryParse(Convert.ToString(value), out parsedValue)) return parsedValue;
                }
                catch
                {
                    // Ignore and continue with next safe candidate property name.
                }
            }

            return null;
        }

    }
}
