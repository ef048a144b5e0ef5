using ApiManager.Requests;
using DORVERIX.Entities;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.Classes
{
    public partial class DataProcessor : ViewModels.BaseViewModel
    {
        #region Sync

        /// <summary>
        /// Uploads every pending local change, one SyncStep after another, off the UI thread. A
        /// manual run shows the progress window and any warnings; an automatic run (MainViewModel's
        /// timer) stays silent and holds back records the server has already rejected. OnCompleted
        /// is raised whenever a run ends, because MainViewModel keeps its controls disabled until it
        /// arrives.
        /// </summary>
        public void SyncData(bool isAutomatic = false)
        {
            // Upload and download both rewrite the local tables, so neither may start while the
            // other runs.
            if (SyncDataParam.isSyncInProgress || FetchDataParam.isFetchInProgress)
                return;

            if (!EnsureInternetAvailableForServerOperation("Sync", !isAutomatic))
            {
                // Nothing was sent; the completion still has to arrive so the caller re-enables
                // its controls.
                SyncDataParam.lastSyncStatusMessage = "Sync skipped because internet connection is not available.";
                OnCompleted?.Invoke(null, null);
                return;
            }

            // Set on the calling thread before the task starts, so a second call made meanwhile is
            // refused. SyncProgress clears it in its finally block.
            SyncDataParam.isSyncInProgress = true;

            if (!isAutomatic)
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    progressBar = new frmProgressBar();
                    progressBar.IsCancelVisible = false;
                    progressBar.Progress = 0;
                    progressBar.StatusText = "Preparing sync...";
                    progressBar.Show();
                    progressBar.Start();
                });
            }

            Task.Factory.StartNew(() => SyncProgress(isAutomatic));
        }

        /// <summary>
        /// Runs the steps in SyncStep order, so parents reach the server (and hand their server ids
        /// to the local children) before the children are sent. A failing batch is only logged as a
        /// warning by ExecuteSyncBatches; only an error outside the batches fails the session.
        /// </summary>
        private void SyncProgress(bool isAutomatic)
        {
            ResetSyncErrorLog();
            _activeSyncStage = "Starting sync";

            try
            {
                _activeSyncSessionId = _syncSessionDAL.StartSession(_activeSyncStage);
                SyncDataParam.syncSessionId = _activeSyncSessionId;

                RunSyncStep(SyncStep.ItemTypes, "Syncing Item Types", GetUnsyncedItemTypes(), DetailSyncBatchSize, batch =>
                    new DAL.ItemType().Sync(batch.Select(x => new ItemTypeRequestModel
                    {
                        ItemTypeID = x.ItemTypeID,
                        Name = x.Name,
                        // The links are stored under the local item type id, which is also the
                        // SyncId the server echoes back.
                        CategoryId = GetCategoryIdsByLocalItemTypeId(x.Id),
                        CategoryTypeId = x.CategoryTypeId,
                        CreatedOn = x.CreatedOn,
                        ModifiedOn = x.ModifiedOn,
                        CreatedBy = x.CreatedBy,
                        ModifiedBy = x.ModifiedBy,
                        SyncId = x.Id,
                        IsNew = x.IsNew
                    }).ToList()));

                RunSyncStep(SyncStep.Manufacturers, "Syncing Manufacturers", SQLite.GetUnsync<ManufacturerModel>("Manufacturer"), DetailSyncBatchSize, batch =>
                    new DAL.Manufacturer().Sync(batch.Select(x => new ManufacturerRequestModel
                    {
                        ManufactureId = x.ManufactureId,
                        ManufactureName = x.ManufactureName,
                        Address = x.Address,
                        SyncId = x.Id,
                        IsNew = x.IsNew,
                        // Item_Type_Manufacturer rows carry the manufacturer's local id as SyncId.
                        ItemTypeIdList = GetItemTypeIdsForManufacturer(x.Id),
                        ItemTypeManufacturer = new List<ItemTypeManufacturerRequest>()
                    }).ToList()));

                // Suspect areas and internal rig locations are read and sent by their own methods,
                // which return nothing; what they confirmed is the drop in pending rows. Batch size
                // 0 keeps them to one call.
                RunSyncStep(SyncStep.SuspectAreas, "Syncing Suspect Areas", SQLite.GetUnsyncLocation<SuspectAreaModel>("SuspectArea"), 0, batch =>
                {
                    SyncUnsyncedSusAreas();
                    return batch.Count - SQLite.GetUnsyncLocation<SuspectAreaModel>("SuspectArea").Count;
                });

                RunSyncStep(SyncStep.SOP, "Syncing SOP", SQLite.GetUnsync<SOPModel>("SOP"), DetailSyncBatchSize, batch =>
                    new DAL.SOPDAL().Sync(CommonMethods.CopyToList<SOPAreaRequestModel>(batch)));

                RunSyncStep(SyncStep.Locations, "Syncing Internal Rig Locations", SQLite.GetUnsyncLocation<InternalRigLocationModel>("InternalRigLocation"), 0, batch =>
                {
                    SyncUnsyncedLocations();
                    return batch.Count - SQLite.GetUnsyncLocation<InternalRigLocationModel>("InternalRigLocation").Count;
                });

                List<UTMInspectionModel> utmInspections = SQLite.GetUnsync<UTMInspectionModel>("UTM_Item_Inspections");
                RunSyncStep(SyncStep.UTMInspection, "Syncing UTM Inspection Items", GetRecordsForSync(utmInspections), DetailSyncBatchSize, batch => new DAL.UTMInspectionDAL().Sync(batch));
                RunSyncStep(SyncStep.UTMInspection, "Deleting UTM Inspection Items", GetRecordsForDeleteSync(utmInspections), DetailSyncBatchSize, batch =>
                    new DAL.UTMInspectionDAL().SyncDelete(batch.Select(x => new DeletedItem { Id = x.UTMInspectId }).ToList()));
                // UTM reports go before their readings: a report's upload gives its readings the
                // server's ReportId, and, as in the UTM form, readings go only under a report the
                // server has, and only rows the server has are deleted there.
                List<UTMReportModel> utmReports = SQLite.GetUnsync<UTMReportModel>("UTMReports");
                RunSyncStep(SyncStep.UTMInspection, "Syncing UTM Reports", GetRecordsForSync(utmReports), DetailSyncBatchSize, batch => new DAL.UTMReportsDAL().Sync(batch));
                RunSyncStep(SyncStep.UTMInspection, "Deleting UTM Reports", GetRecordsForDeleteSync(utmReports).Where(x => x.ReportId > 0).ToList(), DetailSyncBatchSize, batch =>
                    new DAL.UTMReportsDAL().SyncDelete(batch.Select(x => new DeletedItem { Id = x.ReportId }).ToList()));
                List<UTMReadingModel> utmReadings = SQLite.GetUnsync<UTMReadingModel>("UTMReadings");
                RunSyncStep(SyncStep.UTMInspection, "Syncing UTM Readings", GetRecordsForSync(utmReadings).Where(x => x.ReportId > 0).ToList(), DetailSyncBatchSize, batch => new DAL.UTMReadingsDAL().Sync(batch));
                RunSyncStep(SyncStep.UTMInspection, "Deleting UTM Readings", GetRecordsForDeleteSync(utmReadings).Where(x => x.ReadingId > 0).ToList(), DetailSyncBatchSize, batch =>
                    new DAL.UTMReadingsDAL().SyncDelete(batch.Select(x => new DeletedItem { Id = x.ReadingId }).ToList()));

                RunSyncStep(SyncStep.InspectionUnits, "Syncing Inspection Units", new DAL.InspectionUnit().GetUnsync(), DetailSyncBatchSize, batch => new DAL.InspectionUnit().Sync(batch));

                RunSyncStep(SyncStep.StandardTypes, "Syncing Standard Types", _standardType.GetUnsync(), DetailSyncBatchSize, batch =>
                    _standardType.Sync(ConvertToStandardTypeRequestModel(batch)));

                RunSyncStep(SyncStep.Standards, "Syncing Standards", _standardModels.GetUnsync(), DetailSyncBatchSize, batch =>
                    _standardModels.Sync(ConvertToStandardRequestModel(batch)));

                List<InspectionItemModel> inspectionItems = SQLite.GetUnsync<InspectionItemModel>("ItemMaster");
                List<InspectionItemModel> itemsToSave = GetRecordsForSync(inspectionItems);
                // Auto sync holds back only items the server rejected for a deleted Asset
                // Inventory; a manual run sends them again so the user sees the error.
                if (isAutomatic)
                    itemsToSave = ExcludeBlockedInspectionItemsFromAutoSync(itemsToSave);
                RunSyncStep(SyncStep.InspectionItems, "Syncing Inspection Items", itemsToSave, InspectionItemsSyncBatchSize, batch => new DAL.InspectionItem().Sync(batch));

                RunSyncStep(SyncStep.InspectionResults, "Syncing Inspection Results", SQLite.GetUnsync<InspectionResultModel>("Inspection_Results"), DetailSyncBatchSize, batch => new DAL.InspectionResults().Sync(batch));

                // The tests performed on an item go after the items, which hand them their server
                // ItemId; deletes go by the test link's server id.
                List<ItemTestsModel> itemTests = SQLite.GetUnsync<ItemTestsModel>("ItemTests");
                RunSyncStep(SyncStep.InspectionResults, "Syncing Item Tests", GetRecordsForSync(itemTests), DetailSyncBatchSize, batch => new DAL.ItemTestsDAL().Sync(batch));
                RunSyncStep(SyncStep.InspectionResults, "Deleting Item Tests", GetRecordsForDeleteSync(itemTests), DetailSyncBatchSize, batch =>
                    new DAL.ItemTestsDAL().SyncDelete(batch.Select(x => new DeletedItem { Id = x.ItemTestId }).ToList()));
                // So do the NDT equipment and consumables linked to an item (InspectionItems_Units),
                // once the item is on the server.
                RunSyncStep(SyncStep.InspectionResults, "Syncing Inspection Item Assets", SQLite.GetUnsync<InspectionItemsUnitsModel>("InspectionItems_Units").Where(x => x.ItemId > 0).ToList(), DetailSyncBatchSize, batch =>
                    new DAL.InspectionItem().SyncInspectionItemsUnits(batch));

                // Deletes go by server id; SyncDelete removes the local rows the server accepts.
                RunSyncStep(SyncStep.DeletedInspectionItems, "Deleting Inspection Items", GetRecordsForDeleteSync(inspectionItems), InspectionItemsSyncBatchSize, batch =>
                    new DAL.InspectionItem().SyncDelete(batch.Select(x => new DeletedItem { Id = x.ItemId }).ToList()));

                List<InspectionItemPicturesModel> itemPictures = SQLite.GetUnsync<InspectionItemPicturesModel>("Inspection_Item_Pictures");
                List<InspectionItemPicturesModel> picturesToSave = GetRecordsForSync(itemPictures);
                if (isAutomatic)
                    picturesToSave = ExcludeBlockedRecordsFromAutoSync(picturesToSave, "INSPECTION_ITEM_PICTURES", "Syncing Inspection Item Pictures", "Inspection Item Picture");
                RunSyncStep(SyncStep.InspectionItemPictures, "Syncing Inspection Item Pictures", picturesToSave, ImageSyncBatchSize, batch => new DAL.InspectionItemPictures().Sync(batch));
                RunSyncStep(SyncStep.InspectionItemPictures, "Deleting Inspection Item Pictures", GetRecordsForDeleteSync(itemPictures), ImageSyncBatchSize, batch => new DAL.InspectionItemPictures().DeleteSync(batch));

                List<DailyMeetingModel> dailyMeetings = SQLite.GetUnsync<DailyMeetingModel>("DailyMeeting");
                RunSyncStep(SyncStep.DailyMeetings, "Syncing Daily Meetings", GetRecordsForSync(dailyMeetings), DetailSyncBatchSize, batch => new DAL.DailyMeetingDAL().Sync(batch));
                RunSyncStep(SyncStep.DeletedDailyMeetings, "Deleting Daily Meetings", GetRecordsForDeleteSync(dailyMeetings), DetailSyncBatchSize, batch =>
                    new DAL.DailyMeetingDAL().SyncDelete(batch.Select(x => new DeletedItem { Id = x.DailyMeetingId }).ToList()));

                RunSyncStep(SyncStep.DailyMeetingPictures, "Syncing Daily Meeting Pictures", SQLite.GetUnsync<DailyMeetingPicturesModel>("Daily_Meeting_Pictures"), ImageSyncBatchSize, batch => new DAL.DailyMeetingPictures().Sync(batch));

                List<IRATAHoursModel> irataHours = SQLite.GetUnsync<IRATAHoursModel>("IRATAHours");
                RunSyncStep(SyncStep.IRATAHours, "Syncing IRATA Hours", GetRecordsForSync(irataHours), DetailSyncBatchSize, batch => new DAL.IRATAHoursDAL().Sync(batch));
                RunSyncStep(SyncStep.DeletedIRATAHours, "Deleting IRATA Hours", GetRecordsForDeleteSync(irataHours), DetailSyncBatchSize, batch =>
                    new DAL.IRATAHoursDAL().SyncDelete(batch.Select(x => new DeletedItem { Id = x.IRATAExpId }).ToList()));

                List<WorkScopeModel> workScopes = SQLite.GetUnsync<WorkScopeModel>("WorkScope");
                RunSyncStep(SyncStep.WorkScope, "Syncing Work Scope", GetRecordsForSync(workScopes), DetailSyncBatchSize, batch => new DAL.WorkScopeDAL().Sync(batch));
                RunSyncStep(SyncStep.DeletedWorkScope, "Deleting Work Scope", GetRecordsForDeleteSync(workScopes), DetailSyncBatchSize, batch =>
                    new DAL.WorkScopeDAL().SyncDelete(batch.Select(x => new DeletedItem { Id = x.WorkScopeId }).ToList()));

                List<UTIItemsModel> utiItems = SQLite.GetUnsync<UTIItemsModel>("UTIItems");
                RunSyncStep(SyncStep.UTIItems, "Syncing UTI Items", GetRecordsForSync(utiItems), DetailSyncBatchSize, batch => new DAL.UTIItemsDAL().Sync(batch));
                RunSyncStep(SyncStep.UTIItems, "Deleting UTI Items", GetRecordsForDeleteSync(utiItems), DetailSyncBatchSize, batch =>
                    new DAL.UTIItemsDAL().SyncDelete(batch.Select(x => new DeletedItem { Id = x.UTIItemId }).ToList()));

                List<CorrectiveActionsModel> correctiveActions = SQLite.GetUnsync<CorrectiveActionsModel>("Corrective_Actions");
                List<CorrectiveActionsModel> actionsToSave = GetRecordsForSync(correctiveActions);
                if (isAutomatic)
                    actionsToSave = ExcludeBlockedRecordsFromAutoSync(actionsToSave, "CORRECTIVE_ACTIONS", "Syncing Corrective Actions", "Corrective Action");
                RunSyncStep(SyncStep.CorrectiveActions, "Syncing Corrective Actions", actionsToSave, DetailSyncBatchSize, batch => new DAL.CorrectiveActions().Sync(batch));

                List<UTIReadingsModel> utiReadings = SQLite.GetUnsync<UTIReadingsModel>("UTIReadings");
                RunSyncStep(SyncStep.UTIReadings, "Syncing UTI Readings", GetRecordsForSync(utiReadings), DetailSyncBatchSize, batch => new DAL.UTIReadingsDAL().Sync(batch));
                RunSyncStep(SyncStep.UTIReadings, "Deleting UTI Readings", GetRecordsForDeleteSync(utiReadings), DetailSyncBatchSize, batch =>
                    new DAL.UTIReadingsDAL().SyncDelete(batch.Select(x => new DeletedItem { Id = x.UTIReadingId }).ToList()));

                RunSyncStep(SyncStep.DeletedCorrectiveActions, "Deleting Corrective Actions", GetRecordsForDeleteSync(correctiveActions), DetailSyncBatchSize, batch =>
                    new DAL.CorrectiveActions().SyncDelete(batch.Select(x => new DeletedItem { Id = x.carID }).ToList()));

                // Crane lifting media is soft-deleted through InsertUpdate, so deleted rows go to
                // the server with the others, flagged IsDeleted.
                RunSyncStep(SyncStep.CraneLiftingMedia, "Syncing Crane Lifting Media", SQLite.GetUnsync<CraneLiftingMediaModel>("CraneLiftingMedia"), DetailSyncBatchSize, batch => new DAL.CraneLifingMediaDAL().Sync(batch));

                RunSyncStep(SyncStep.AssetInventory, "Syncing Asset Inventory", SQLite.GetUnsync<AssetInventoryModel>("AssetInventory"), DetailSyncBatchSize, batch => new DAL.AssetInventoryDAL().Sync(batch));

                List<CorrectiveActionsPicturesModel> actionPictures = SQLite.GetUnsync<CorrectiveActionsPicturesModel>("Corrective_Actions_Pictures");
                if (isAutomatic)
                    actionPictures = ExcludeBlockedRecordsFromAutoSync(actionPictures, "CORRECTIVE_ACTION_PICTURES", "Syncing Corrective Action Pictures", "Corrective Action Picture");
                RunSyncStep(SyncStep.CorrectiveActionPictures, "Syncing Corrective Action Pictures", actionPictures, ImageSyncBatchSize, batch => new DAL.CorrectiveActionsPictures().Sync(batch));

                List<ContainerEquipmentModel> containerEquipment = SQLite.GetUnsync<ContainerEquipmentModel>("ContainerEquipment");
                RunSyncStep(SyncStep.ContainerEquipment, "Syncing Container Equipment", GetRecordsForSync(containerEquipment), DetailSyncBatchSize, batch => new DAL.ContainerEquipDAL().Sync(batch));
                RunSyncStep(SyncStep.ContainerEquipment, "Deleting Container Equipment", GetRecordsForDeleteSync(containerEquipment), DetailSyncBatchSize, batch =>
                    new DAL.ContainerEquipDAL().SyncDelete(batch.Select(x => new DeletedItem { Id = x.ContainerEquipmentId }).ToList()));

                RunSyncStep(SyncStep.JobEquipment, "Syncing Job Equipment", SQLite.GetUnsync<JobEquipementModel>("JobEquipements"), DetailSyncBatchSize, batch => new DAL.JobEquipmentDAL().Sync(batch));

                List<TimeSheetModel> timeSheets = SQLite.GetUnsync<TimeSheetModel>("TimeSheet");
                RunSyncStep(SyncStep.TimeSheets, "Syncing Time Sheets", GetRecordsForSync(timeSheets), DetailSyncBatchSize, batch => new DAL.TimeSheetDAL().Sync(batch));
                RunSyncStep(SyncStep.TimeSheets, "Deleting Time Sheets", GetRecordsForDeleteSync(timeSheets), DetailSyncBatchSize, batch =>
                    new DAL.TimeSheetDAL().SyncDelete(batch.Select(x => new DeletedItem { Id = x.TimeSheetId }).ToList()));

                // The asset Sync sends every row as not deleted, so deleted rows must go through
                // SyncDelete instead.
                List<TimeSheetAssetInventoryModel> timeSheetAssets = SQLite.GetUnsync<TimeSheetAssetInventoryModel>("TimeSheetAssetInventory");
                RunSyncStep(SyncStep.TimeSheetAssets, "Syncing Time Sheet Assets", GetRecordsForSync(timeSheetAssets), DetailSyncBatchSize, batch => new DAL.TimeSheetAssetInventoryDAL().Sync(batch));
                RunSyncStep(SyncStep.TimeSheetAssets, "Deleting Time Sheet Assets", GetRecordsForDeleteSync(timeSheetAssets), DetailSyncBatchSize, batch => new DAL.TimeSheetAssetInventoryDAL().SyncDelete(batch));

                // UTG / Piping Visual and the job colours have no SyncStep of their own; their
                // methods read and send what is pending, so they run last, under no step index.
                UpdateSyncStage(SyncStep.None, "Syncing UTG / Piping Visual Inspections", 100);
                SyncPendingUtgRecords();
                UpdateSyncStage(SyncStep.None, "Syncing Job Colours", 100);
                SyncUnsyncedJobColors();

                StringBuilder pendingDetails = new StringBuilder();
                int pendingCount = BuildPendingSyncSummary(pendingDetails);
                int warningCount = GetSyncWarningCount();

                // Warnings never fail the session; they only change the message, which the auto
                // sync notification shows.
                string message = warningCount > 0
                    ? "Sync completed with " + warningCount + " warning(s) affecting " + GetSyncWarningRecordCount() + " record(s)."
                    : "Sync completed successfully.";
                if (pendingCount > 0)
                    message += " " + pendingCount + " record(s) are still pending.";

                SyncDataParam.lastSyncStatusMessage = message;
                CompleteSyncSession(message);

                if (!isAutomatic)
                {
                    CloseProgressBarSafely();

                    if (warningCount > 0 || pendingCount > 0)
                    {
                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            MessageBox.Show(
                                message + Environment.NewLine + Environment.NewLine +
                                pendingDetails.ToString() + Environment.NewLine +
                                "Please review sync_errlogs.txt for details:" + Environment.NewLine +
                                GetSyncErrorLogFilePath(),
                                "Sync completed with warnings", MessageBoxButton.OK, MessageBoxImage.Warning);
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                FailSyncSession(ex.Message);
                CommonMethods.LogError(ex.Message, "DataProcessor.SyncData", false);
                SyncDataParam.lastSyncStatusMessage = "Sync failed: " + ex.Message;

                if (!isAutomatic)
                {
                    CloseProgressBarSafely();
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        MessageBox.Show(ex.Message);
                    });
                }
            }
            finally
            {
                // Cleared before OnCompleted so its handler sees the sync as finished.
                SyncDataParam.isSyncInProgress = false;
                _activeSyncSessionId = 0;
                _activeSyncStage = string.Empty;

                OnCompleted?.Invoke(null, null);
            }
        }

        /// <summary>
        /// A step with nothing pending is skipped without touching the session row. Progress is the
        /// step's place among the real steps, e.g. the 10th of 31 shows 32.
        /// </summary>
        private void RunSyncStep<T>(SyncStep step, string stageName, List<T> records, int batchSize, Func<List<T>, int> syncAction)
        {
            if (records == null || records.Count == 0)
                return;

            List<SyncStep> steps = Enum.GetValues(typeof(SyncStep)).Cast<SyncStep>()
                .Where(x => x != SyncStep.None && x != SyncStep.Completed)
                .ToList();
            int progress = (steps.IndexOf(step) + 1) * 100 / steps.Count;

            int confirmedRecords = ExecuteSyncBatches(stageName, step, records, batchSize, progress, syncAction);
            CompleteSyncStep(step, stageName + " completed", records.Count, confirmedRecords);
        }

        #endregion
    }
}
