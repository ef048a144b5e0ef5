/*
 * Downloads job-dependent data from the server into the local SQLite store, one category at a time
 * in a fixed order: daily meetings and their pictures, work scope, categories, corrective action
 * statuses, sections, standards, inspection units, UTG/Piping, SOP and options, IRATA hours, time
 * sheets and their assets, internal rig locations, tests performed and item tests. Each category
 * is fetched through ExecuteFetchStep using the shared fetchSessionId and currentFetchStage. Many
 * categories are first cleared locally by a RemoveExisting helper and then bulk-saved, usually
 * through SaveListInBatches. Progress builds up in currentProgress in steps of progressPerItem,
 * and result counts appear as notifications on the WPF dispatcher. Several categories are skipped
 * when IsDORVERIXTracks is true.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Media;
using Zentanor.RennoVo;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.Classes
{
    public partial class DataProcessor : BaseViewModel
    {
        /// <summary>
        /// Each step returns its fetch result before the next step begins, so a later step can read
        /// rows saved by an earlier one, as the time sheet asset step does. Inputs come from fields
        /// and statics rather than parameters: FetchDataParam.jobNo and rigId, FetchType,
        /// IsDORVERIXTracks, catResponse and DashboardViewModel.CurrentSettings.
        /// </summary>
        public void FetchJobDependentData()
        {
            // Progress restarts at zero on every call. Each later step adds progressPerItem or
            // half of it, so the final total depends on which branches run and on how many
            // inspectors are stored locally.
            currentProgress = 0;
            UpdateProgress(currentProgress);

            #region Daily Meeting
            {
                // The fetch is passed as a delegate so ExecuteFetchStep can run it under a stage
                // label. currentFetchStage is passed by ref so the callee can change the shared
                // value, and the order of these calls sets the order of stages for fetchSessionId.
                // The meetings request uses the job number with "CreatedOn" and "DESC" as its sort
                // arguments.
                var dailyMResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    $"Fetching Daily Meetings",
                    () => new DailyMeetingDAL().Fetch(FetchDataParam.jobNo,
                                                      1,
                                                      10000,
                                                      null,
                                                      "CreatedOn",
                                                      "DESC")
                );
                // Pictures arrive nested inside each meeting, and this list gathers them so they
                // can be saved as a separate set after the meetings.
                List<DailyMeetingPicturesModel> dailyMeetingPics = new List<DailyMeetingPicturesModel>(); ;

                // A null response or a null list becomes an empty list, so the count check below
                // alone decides whether anything is removed or saved.
                List<DailyMeetingModel> dailyMeetings = dailyMResponse != null && dailyMResponse.DailyMeetingList != null
                    ? dailyMResponse.DailyMeetingList
                    : new List<DailyMeetingModel>();

                currentProgress = currentProgress + progressPerItem;
                UpdateProgress(currentProgress);

                // With no meetings, nothing is removed, no save stage is recorded and no
                // notification appears. dailyMeetingPics also stays empty, so the picture save
                // below is skipped as well.
                if (dailyMeetings.Count > 0)
                {
                    // Meetings whose DailyMeetingPictures is null add nothing. For example, three
                    // meetings holding 2, null and 4 pictures give a flat list of 6.
                    foreach (var dm in dailyMeetings)
                    {
                        if (dm.DailyMeetingPictures != null)
                        {
                            dailyMeetingPics.AddRange(dm.DailyMeetingPictures);
                        }
                    }

                    // The removal helper receives both the meetings and the flattened pictures,
                    // and it runs before either save, so the bulk writes below come after the
                    // local clean-up.
                    RemoveExistingDailyMeetingData(dailyMeetings, dailyMeetingPics);

                    UpdateFetchSessionStage(
                        fetchSessionId,
                        ref currentFetchStage,
                        $"Saving Daily Meetings locally"
                    );

                    // Meetings are saved with 250 as the batch argument. The delegate builds a new
                    // DailyMeetingDAL each time it is called, and the returned total becomes the
                    // numerator of the notification.
                    int totalSavedDM = SaveListInBatches(dailyMeetings, 250, batch => new DailyMeetingDAL().BulkInsertUpdate(batch));

                    // Alerts is created and shown inside Dispatcher.Invoke, so the UI object
                    // belongs to the application's dispatcher thread whichever thread runs this
                    // fetch. Invoke waits for the delegate to finish before the fetch continues.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Alerts alerts = new Alerts();

                        // The denominator is the server's TotalRecords, not the list length. For
                        // example, 240 saved against a TotalRecords of 260 reads "240/260".
                        alerts.ShowNotification(totalSavedDM.ToString() + "/" + dailyMResponse.TotalRecords.ToString() + " Daily Meetings Fetched Successfully.", true);
                    });
                }

                // This increment runs whether or not any meetings came back, so an empty result
                // advances progress by the same amount.
                currentProgress = currentProgress + progressPerItem;
                UpdateProgress(currentProgress);

                // This can be true only when meetings were returned, because the list is filled
                // solely inside the meeting block.
                if (dailyMeetingPics != null && dailyMeetingPics.Count > 0)
                {
                    UpdateFetchSessionStage(
                        fetchSessionId,
                        ref currentFetchStage,
                        $"Saving Daily Meeting Pictures locally"
                    );

                    // Pictures use a smaller batch argument of 100 and are saved through the
                    // DailyMeetingPictures class. The notification compares the saved total with
                    // the length of the flattened list.
                    int totalDMPics = SaveListInBatches(dailyMeetingPics, 100, batch => new DailyMeetingPictures().BulkInsertUpdate(batch));

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Alerts alerts = new Alerts();

                        alerts.ShowNotification(totalDMPics.ToString() + "/" + dailyMeetingPics.Count.ToString() + " Daily Meeting Pictures Fetched Successfully.", true);
                    });
                }
            }

            currentProgress = currentProgress + progressPerItem;
            UpdateProgress(currentProgress);

            // Work scope is requested with the job number as its only argument.
            var workScopeResponse = ExecuteFetchStep(
                fetchSessionId,
                ref currentFetchStage,
                $"Fetching Project Planning Work Scope",
                () => new WorkScopeDAL().Fetch(FetchDataParam.jobNo)
            );

            // Removal, the save stage and the save happen only when the list is non-empty.
            if (workScopeResponse != null && workScopeResponse.DailyWorkScopeList != null && workScopeResponse.DailyWorkScopeList.Count > 0)
            {
                RemoveExistingWorkScopeData(workScopeResponse.DailyWorkScopeList);

                UpdateFetchSessionStage(
                    fetchSessionId,
                    ref currentFetchStage,
                    $"Saving Project Planning Work Scope locally"
                );

                int totalDWS = SaveListInBatches(
                    workScopeResponse.DailyWorkScopeList,
                    250,
                    batch => new WorkScopeDAL().BulkInsertUpdate(batch)
                );

                // Unlike most steps, this increment sits inside the save block, so an empty work
                // scope adds no progress here.
                currentProgress = currentProgress + progressPerItem;
                UpdateProgress(currentProgress);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    Alerts alerts = new Alerts();

                    alerts.ShowNotification(totalDWS.ToString() + "/" + workScopeResponse.DailyWorkScopeList.Count.ToString() + " Project Planning (Work Scope) Fetched Successfully.", true);
                });
            }
            #endregion

            currentProgress = currentProgress + progressPerItem;
            UpdateProgress(currentProgress);

            #region Other Categories
            if (true)
            {
                // A category response already held in catResponse is reused as it is. A new
                // category fetch is made and recorded as a stage only when catResponse is null.
                var catRespResponse = catResponse ?? ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    $"Fetching Categories",
                    () => new CategoryDAL().Fetch(1, 10000, true)
                );

                if (catRespResponse != null && catRespResponse.CategoriesList != null && catRespResponse.CategoriesList.Count > 0)
                {
                    // The save itself goes through ExecuteFetchStep, so it is recorded as a stage
                    // whose label carries the count, for example "Saving Categories locally (12)".
                    // Whatever the save returns is not used.
                    ExecuteFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        $"Saving Categories locally ({catRespResponse.CategoriesList.Count})",
                        () => new CategoryDAL().BulkInsertUpdate(catRespResponse.CategoriesList)
                    );
                }
            }

            currentProgress = currentProgress + progressPerItem;
            UpdateProgress(currentProgress);

            // Corrective action statuses, sections, standards and SOP are skipped entirely when
            // IsDORVERIXTracks is true.
            if (!IsDORVERIXTracks)
            {
                // Corrective action statuses follow the same pattern as categories: one fetch,
                // then a single save that is also wrapped as a stage.
                var corStatusResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    $"Fetching Corrective Action Statuses",
                    () => new CorrectiveActionStatusDAL().Fetch(1, 10000)
                );

                if (corStatusResponse != null && corStatusResponse.CorrectiveActionStatusList != null && corStatusResponse.CorrectiveActionStatusList.Count > 0)
                {
                    ExecuteFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        $"Saving Corrective Action Statuses locally ({corStatusResponse.CorrectiveActionStatusList.Count})",
                        () => new CorrectiveActionStatusDAL().BulkInsertUpdate(corStatusResponse.CorrectiveActionStatusList)
                    );
                }
            }

            currentProgress = currentProgress + progressPerItem;
            UpdateProgress(currentProgress);

            // Sections and standards, plus inspection units on a full fetch, are processed only
            // when IsDORVERIXTracks is false. The else branch fetches inspection units alone,
            // whatever the fetch type.
            if (!IsDORVERIXTracks)
            {
                var sectionsResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    $"Fetching Sections",
                    () => new SectionDAL().Fetch(1, 10000)
                );

                // Sections are saved with a direct call outside ExecuteFetchStep, so no separate
                // save stage is recorded for them.
                if (sectionsResponse != null && sectionsResponse.SectionsList != null && sectionsResponse.SectionsList.Count > 0)
                    new SectionDAL().BulkInsertUpdate(sectionsResponse.SectionsList);

                currentProgress = currentProgress + progressPerItem;
                UpdateProgress(currentProgress);

                var strListResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    $"Fetching Standards",
                    () => new StandardsDAL().Fetch(1, 10000)
                );

                // Standards are saved the same direct way, and only when strList holds at least
                // one entry.
                if (strListResponse.strList != null && strListResponse.strList.Count > 0)
                    new StandardsDAL().BulkInsertUpdate(strListResponse.strList);

                currentProgress = currentProgress + progressPerItem;
                UpdateProgress(currentProgress);


                // When IsDORVERIXTracks is false, inspection units are fetched only on a full fetch.
                // The IsDORVERIXTracks branch below fetches them every time.
                if (DataProcessor.FetchType == ENums.eFetchType.Full)
                {
                    // The third argument is true only when CurrentSettings exists, LicenseType is
                    // not null, and its upper-cased value equals "WEL" or "PVALL". For example,
                    // "pvall" gives true, while "ABC", a null LicenseType or a null
                    // CurrentSettings gives false.
                    var stResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            $"Fetching Inspection Units",
                            () => new InspectionUnitDAL().Fetch(1, 10000,
                                                                DashboardViewModel.CurrentSettings == null ? false : DashboardViewModel.CurrentSettings.LicenseType != null &&
                                                                      (DashboardViewModel.CurrentSettings.LicenseType.ToUpper() == "WEL" || DashboardViewModel.CurrentSettings.LicenseType.ToUpper() == "PVALL"))
                        );

                    // This increment runs between fetch and save, even when no units came back.
                    currentProgress = currentProgress + progressPerItem;
                    UpdateProgress(currentProgress);

                    if (stResponse != null && stResponse.InspectionUnitList != null && stResponse.InspectionUnitList.Count > 0)
                    {
                        // The child lists carried by each inspection unit are flattened and saved
                        // to their own tables first: usage types, then manufacturers, then SWL
                        // entries. Only after these are the units themselves saved, with 250 as
                        // the batch argument.
                        new InspectionUnitUsageTypeDAL().BulkInsertUpdate(
                            ExtractAndFlattenList(
                                stResponse.InspectionUnitList,
                                other => other.InspectionUnitUsageTypeList
                            )
                        );

                        new InspectionUnitManufacturerDAL().BulkInsertUpdate(
                            ExtractAndFlattenList(
                                stResponse.InspectionUnitList,
                                other => other.InspectionUnitManufacturerList
                            )
                        );

                        new InspectionUnitSWLDAL().BulkInsertUpdate(
                            ExtractAndFlattenList(
                                stResponse.InspectionUnitList,
                                other => other.InspectionUnitSWLList
                            )
                        );

                        // The saved total is discarded, and no notification is shown for
                        // inspection units.
                        SaveListInBatches(stResponse.InspectionUnitList, 250, batch => new InspectionUnitDAL().BulkInsertUpdate(batch));
                    }

                    currentProgress = currentProgress + progressPerItem;
                    UpdateProgress(currentProgress);
                }
            }
            else
            {
                // This makes the same request with the same license flag as the full-fetch branch,
                // but it runs on every fetch type.
                var stResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            $"Fetching Inspection Units",
                            () => new InspectionUnitDAL().Fetch(1, 10000,
                                                                DashboardViewModel.CurrentSettings == null ? false : DashboardViewModel.CurrentSettings.LicenseType != null &&
                                                                      (DashboardViewModel.CurrentSettings.LicenseType.ToUpper() == "WEL" || DashboardViewModel.CurrentSettings.LicenseType.ToUpper() == "PVALL"))
                        );

                currentProgress = currentProgress + progressPerItem;
                UpdateProgress(currentProgress);

                // The units are saved in the same child-first order as in the other branch.
                if (stResponse.InspectionUnitList != null && stResponse.InspectionUnitList.Count > 0)
                {
                    new InspectionUnitUsageTypeDAL().BulkInsertUpdate(
                        ExtractAndFlattenList(
                            stResponse.InspectionUnitList,
                            other => other.InspectionUnitUsageTypeList
                        )
                    );

                    new InspectionUnitManufacturerDAL().BulkInsertUpdate(
                        ExtractAndFlattenList(
                            stResponse.InspectionUnitList,
                            other => other.InspectionUnitManufacturerList
                        )
                    );

                    new InspectionUnitSWLDAL().BulkInsertUpdate(
                        ExtractAndFlattenList(
                            stResponse.InspectionUnitList,
                            other => other.InspectionUnitSWLList
                        )
                    );

                    SaveListInBatches(stResponse.InspectionUnitList, 250, batch => new InspectionUnitDAL().BulkInsertUpdate(batch));
                }

                currentProgress = currentProgress + progressPerItem;
                UpdateProgress(currentProgress);
            }

            // This step adds progress once more after either branch, whatever the IsDORVERIXTracks
            // setting.
            currentProgress = currentProgress + progressPerItem;
            UpdateProgress(currentProgress);
            #endregion

            #region UTG / Piping VI
            // The helper's return value is used as the count in the notification, which is shown
            // even when that count is 0.
            var saved = ReloadUtgAndPipingFromServer();
            currentProgress = currentProgress + progressPerItem;
            UpdateProgress(currentProgress);

            Application.Current.Dispatcher.Invoke(() =>
            {
                Alerts alerts = new Alerts();

                alerts.ShowNotification($"{saved} UTG / Piping Visual inspection(s) fetched successfully.", true);
            });
            #endregion

            #region SOP
            if (!IsDORVERIXTracks)
            {
                // SOP and reporting office options are fetched only when IsDORVERIXTracks is
                // false. SOP is requested by job number.
                var sopResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    $"Fetching SOP",
                    () => new SOPDAL().Fetch(FetchDataParam.jobNo)
                );

                // The SOP section adds four half increments. For example, a progressPerItem of 4
                // adds 2 each time, 8 in total, which equals two whole steps.
                currentProgress = currentProgress + progressPerItem / 2;
                UpdateProgress(currentProgress);

                if (sopResponse != null && sopResponse.sopList != null && sopResponse.sopList.Count > 0)
                {
                    int totalSavedSop = new SOPDAL().BulkInsertUpdate(sopResponse.sopList);

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Alerts alerts = new Alerts();

                        // As with daily meetings, the denominator is the server's TotalRecords
                        // rather than the length of the list.
                        alerts.ShowNotification(totalSavedSop.ToString() + "/" + sopResponse.TotalRecords.ToString() + " SOPs Saved Successfully.", true);
                    });
                }

                currentProgress = currentProgress + progressPerItem / 2;
                UpdateProgress(currentProgress);

                // The options result is used directly as a collection with Count, unlike the other
                // responses, which wrap their lists in a property.
                var optResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    $"Fetching Reporting Office Options",
                    () => new OptionSetDAL().Fetch(10000)
                );

                currentProgress = currentProgress + progressPerItem / 2;
                UpdateProgress(currentProgress);

                if (optResponse != null && optResponse.Count > 0)
                {
                    // The saved count is not shown to the user.
                    int totalSavedOpt = new OptionSetDAL().BulkInsertUpdate(optResponse);
                }

                currentProgress = currentProgress + progressPerItem / 2;
                UpdateProgress(currentProgress);
            }
            #endregion

            #region IRATA Hours
            // One IRATAHoursDAL instance is shared by every inspector's batched saves, while each
            // fetch creates its own instance.
            var inspDAL = new Inspector();
            var irataDAL = new IRATAHoursDAL();

            // Inspectors come from the local store, not the server. A null result becomes an empty
            // list, in which case no IRATA hours are fetched and only the closing increment runs.
            var payload = inspDAL.Get(null) ?? new List<InspectorModel>();
            var inspectors = payload.ToList();
            foreach(InspectorModel loggedInspector in inspectors)
            {
                // Each stored inspector triggers a separate request for the current job, keyed by
                // that inspector's Email, with a stage label that names the inspector. Three
                // inspectors mean three requests and three progress increments.
                var irataHoursResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    $"Fetching IRATA Hours for {loggedInspector.InspectorName}",
                    () => new IRATAHoursDAL().Fetch(FetchDataParam.jobNo, loggedInspector.Email, 1, 10000)
                );

                currentProgress = currentProgress + progressPerItem;
                UpdateProgress(currentProgress);

                if (irataHoursResponse != null && irataHoursResponse.InspIRATAExpList != null && irataHoursResponse.InspIRATAExpList.Count > 0)
                {
                    // Removal runs once per inspector, on that inspector's returned list only.
                    RemoveExistingIRATAHoursData(irataHoursResponse.InspIRATAExpList);

                    UpdateFetchSessionStage(
                        fetchSessionId,
                        ref currentFetchStage,
                        $"Saving IRATA Hours for {loggedInspector.InspectorName} locally"
                    );

                    int totalSavedIRATAHours = SaveListInBatches(irataHoursResponse.InspIRATAExpList, 250, batch => irataDAL.BulkInsertUpdate(batch));

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Alerts alerts = new Alerts();

                        // The denominator is the length of the downloaded list for this inspector.
                        alerts.ShowNotification(totalSavedIRATAHours.ToString() + "/" + irataHoursResponse.InspIRATAExpList.Count.ToString() + " IRATA Hours Saved Successfully.", true);
                    });
                }
            }

            currentProgress = currentProgress + progressPerItem;
            UpdateProgress(currentProgress);
            #endregion

            #region Time Sheet
            // Time sheets must be stored before the asset step below, because that step reads them
            // back from the local table.
            var timeSheetResponse = ExecuteFetchStep(
                   fetchSessionId,
                   ref currentFetchStage,
                   $"Fetching Time Sheets",
                   () => new TimeSheetDAL().Fetch(FetchDataParam.jobNo, 1, 10000)
               );

            // Progress is added here but only published after the save, so the visible value moves
            // once this whole step has finished.
            currentProgress = currentProgress + progressPerItem;

            if (timeSheetResponse != null && timeSheetResponse.TimeSheetList != null && timeSheetResponse.TimeSheetList.Count > 0)
            {
                RemoveExistingTimeSheetData(timeSheetResponse.TimeSheetList);

                UpdateFetchSessionStage(
                        fetchSessionId,
                        ref currentFetchStage,
                        $"Saving Time Sheets locally"
                    );

                int totalSavedTimeSheet = SaveListInBatches(timeSheetResponse.TimeSheetList, 250, batch => new TimeSheetDAL().BulkInsertUpdate(batch));

                Application.Current.Dispatcher.Invoke(() =>
                {
                    Alerts alerts = new Alerts();

                    alerts.ShowNotification(totalSavedTimeSheet.ToString() + "/" + timeSheetResponse.TimeSheetList.Count.ToString() + " Time Sheets Saved Successfully.", true);
                });
            }

            UpdateProgress(currentProgress);

            // This reads every local time sheet with a positive server TimeSheetId that is not
            // flagged deleted. Sheets stored before this fetch are included too, and sheets with
            // an id of 0 or less are left out.
            var timeSheetTimeEntrys = Zentanor.RennoVo.SQLiteManager.SQLite.GetAll<TimeSheetModel>("", "SELECT * FROM TimeSheet WHERE TimeSheetId > 0 AND IsDeleted = 0");

            List<TimeSheetAssetInventoryModel> allTimeSheetAssets = new List<TimeSheetAssetInventoryModel>();
            foreach (var ts in timeSheetTimeEntrys)
            {
                // One server request is made per time sheet, keyed by its server TimeSheetId, and
                // every request passes the same stage label.
                var timeSheetAssets = ExecuteFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        $"Fetching TimeSheet Assets",
                        () => new TimeSheetAssetInventoryDAL().Fetch(ts.TimeSheetId)
                    );

                if (timeSheetAssets != null && timeSheetAssets.Count > 0)
                {
                    foreach (var tsAsset in timeSheetAssets)
                    {
                        // Each downloaded asset is prepared as a local row. Its local id is
                        // zeroed, it is linked to the parent sheet's LocalId, its update and
                        // delete flags are cleared, and SyncId holds the server id as text. For
                        // example, server asset 57 under local sheet 3 gets LocalTimeSheetId 3 and
                        // SyncId "57".
                        tsAsset.LocalTimeSheetAssetInventoryId = 0;
                        tsAsset.LocalTimeSheetId = ts.LocalId;
                        tsAsset.IsUpdated = 0;
                        tsAsset.IsDeleted = 0;
                        tsAsset.SyncId = tsAsset.TimeSheetAssetInventoryId.ToString();

                        allTimeSheetAssets.Add(tsAsset);
                    }
                }
            }

            // As with time sheets, the increment is published only after the save below.
            currentProgress = currentProgress + progressPerItem;

            // Assets from all sheets are removed and saved together after the loop, not one sheet
            // at a time.
            if (allTimeSheetAssets.Count > 0)
            {
                RemoveExistingTimeSheetAssetData(allTimeSheetAssets);

                UpdateFetchSessionStage(
                        fetchSessionId,
                        ref currentFetchStage,
                        $"Saving TimeSheet Assets locally"
                    );

                int totalSavedTimeSheetAsset = SaveListInBatches(allTimeSheetAssets, 250, batch => new TimeSheetAssetInventoryDAL().BulkInsertUpdate(batch));

                Application.Current.Dispatcher.Invoke(() =>
                {
                    Alerts alerts = new Alerts();

                    alerts.ShowNotification(totalSavedTimeSheetAsset.ToString() + "/" + allTimeSheetAssets.Count.ToString() + " TimeSheet Assets Saved Successfully.", true);
                });
            }

            UpdateProgress(currentProgress);
            #endregion

            #region Internal Rig Location
            // Internal rig locations are keyed by FetchDataParam.rigId instead of the job number
            // that most other steps use.
            var internalLocResponse = ExecuteFetchStep(
                   fetchSessionId,
                   ref currentFetchStage,
                   $"Fetching Internal Rig Locations",
                   () => new InternalRigLocation().Fetch(FetchDataParam.rigId)
               );

            // Half increments before and after the save add up to one whole step for this
            // category.
            currentProgress = currentProgress + progressPerItem / 2;
            UpdateProgress(currentProgress);

            if (internalLocResponse != null && internalLocResponse.InternalRigLocationList != null && internalLocResponse.InternalRigLocationList.Count > 0)
            {
                RemoveExistingInternalRigLocationData(internalLocResponse.InternalRigLocationList);

                UpdateFetchSessionStage(
                        fetchSessionId,
                        ref currentFetchStage,
                        $"Saving Internal Rig Locations locally"
                    );

                int totalSavedIntLoc = SaveListInBatches(internalLocResponse.InternalRigLocationList, 250, batch => new InternalRigLocation().BulkInsertUpdate(batch));

                Application.Current.Dispatcher.Invoke(() =>
                {
                    Alerts alerts = new Alerts();

                    // The denominator is the server's TotalRecords.
                    alerts.ShowNotification(totalSavedIntLoc.ToString() + "/" + internalLocResponse.TotalRecords.ToString() + " Internal Rig Locations Saved Successfully.", true);
                });
            }

            currentProgress = currentProgress + progressPerItem / 2;
            UpdateProgress(currentProgress);
            #endregion

            #region Tests Performed
            // Tests performed are saved in a single direct call, with no removal step, save stage
            // or notification.
            var testsPerformedResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    $"Fetching Tests Performed",
                    () => new TestPerformedDAL().Fetch(1, 10000)
                );

            if (testsPerformedResponse != null && testsPerformedResponse.TestsList != null && testsPerformedResponse.TestsList.Count > 0)
                new TestPerformedDAL().BulkInsertUpdate(testsPerformedResponse.TestsList);

            currentProgress = currentProgress + progressPerItem / 2;
            UpdateProgress(currentProgress);
            #endregion

            #region Item Tests
            var itemTestsResponse = ExecuteFetchStep(
                    fetchSessionId,
                    ref currentFetchStage,
                    $"Fetching Item Tests",
                    () => new ItemTestsDAL().Fetch(0, 0, 1, 10000)
                );

            // Item tests are saved the same way as tests performed, and only when ItemTestsList is
            // non-empty.
            if (itemTestsResponse.ItemTestsList != null && itemTestsResponse.ItemTestsList.Count > 0)
                new ItemTestsDAL().BulkInsertUpdate(itemTestsResponse.ItemTestsList);

            // The method ends after this step without a summary notification, since each category
            // has already reported its own count.
            currentProgress = currentProgress + progressPerItem / 2;
            UpdateProgress(currentProgress);
            #endregion
        }
    }
}
