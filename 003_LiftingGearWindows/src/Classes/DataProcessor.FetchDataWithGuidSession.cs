/*
 * Downloads reference and inspection data from the server into local storage in a fixed sequence
 * of steps. Each step is an action that is built and invoked at once, so a step starts only after
 * the previous one has returned. Most steps fetch through ExecuteFetchStep, bulk-save any rows,
 * and show a saved/total notification on the UI thread. Inspection Items are instead fetched page
 * by page, with cancellation checks and resume state kept in FetchDataParam and the fetch session
 * record. The shared locals currentProgress, progressPerItem and currentFetchStage carry the
 * progress bar and the last stage reached across all steps. An exception that escapes a step ends
 * the run: the catch tells a requested cancel apart from a failure and records either against the
 * session, and the finally block always resets the cancel flag and writes the logs.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.DAL;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Threading;
using LiftingGear_Windows.Models;
using NLog;
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Views;
using ApiManager;
using System.Windows.Interop;
using System.Security.Policy;
using System.Security.Cryptography;

namespace LiftingGear_Windows.Classes
{
    public partial class DataProcessor : BaseViewModel
    {
        #region FetchData

        /// <summary>
        /// The catch below handles every exception raised by the steps. Callers learn the outcome
        /// through FetchData_RedirectedToMainWindow, which is set only in that catch, and through
        /// the fetch session record, the progress window and the logs.
        /// </summary>
        public void FetchData()
        {


            // Every step's closure shares this value and adds to it. Inspection Items raise it
            // through Math.Max, so it never moves back during a run.
            int currentProgress = 0;
            int progressPerItem = 0;
            // A new id for each run ties this run's stage updates, resume flag and final Cancel or
            // Fail to one session record. The catch also passes it to
            // IsFetchSessionCancellationRequested.
            string fetchSessionId = Guid.NewGuid().ToString();
            // Every ExecuteFetchStep and UpdateFetchSessionStage call takes this by ref, so after
            // an exception it still names the last stage reached. The catch writes that stage into
            // the session's Cancel or Fail record.
            string currentFetchStage = "Starting Fetch";

            try
            {
                // Each planned step is worth 100 / totalSteps. This count only sets the size of
                // each increment. How many increments actually happen depends on the branches
                // taken, such as the job number, whether Work Scope has rows and how many
                // inspectors are stored.
                int totalSteps = 18;
                //only dorverix_tracks
                if (IsDORVERIXTracks)
                {
                    // DORVERIX Tracks runs fewer steps, so the share per step is larger.
                    totalSteps -= 8;
                }
                else
                {
                    // A session record is created only outside DORVERIX Tracks, with no resume support
                    // until Inspection Items begins.
                    _fetchSessionDAL.Upsert(new DORVERIX.Entities.FetchSessionRecord
                    {
                        FetchSessionId = fetchSessionId,
                        SourceMachine = Globals.SystemIP,
                        OrganizationId = Globals.CurrentOrganization?.OrganizationID ?? 0,
                        LastStage = "Starting Fetch",
                        Status = "Running",
                        HasResumeSupport = false,
                        LastSuccessfulPage = 0,
                        TotalPages = 0
                    });
                }


                // Integer division. 100 / 18 gives 5 per step, and 100 / 10 gives 10 with DORVERIX
                // Tracks. The bar does not reach exactly 100 from these steps alone.
                progressPerItem = 100 / totalSteps;


                #region Fetch - Standards
                // Steps are local Actions invoked right after they are defined, so they run
                // strictly in order on this thread. Each one captures currentProgress and
                // currentFetchStage from the method.
                Action fetchStandards = () =>
                {
                    // The first half-step is added once the download returns and the second once
                    // saving is done. With progressPerItem at 5, each half is 5 / 2 = 2 by integer
                    // division, so this step adds 4 in total.
                    StandardsListResponse standardResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Standards", () => new Standards().Fetch(1, 10000, 0, null, ""));
                    currentProgress += progressPerItem / 2;
                    UpdateProgress(currentProgress);

                    // Saving and the notification happen only for a non-empty list. An empty
                    // result still advances the bar by both halves.
                    if (standardResponse.Standards.Count > 0)
                    {
                        // BulkInsertUpdate returns the number of rows it reports as stored. That
                        // number is shown against the server's TotalRecords, for example "120/125
                        // Standards Saved Successfully."
                        int totalStandards = new Standards().BulkInsertUpdate(standardResponse.Standards);
                        // The alert is created on the UI thread through the application
                        // dispatcher. Dispatcher.Invoke waits until that lambda has run before the
                        // fetch continues.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            new Alerts().ShowNotification(totalStandards.ToString() + "/" + standardResponse.TotalRecords.ToString() + " Standards Saved Successfully.", true);
                        });
                    }

                    currentProgress += progressPerItem / 2;
                    UpdateProgress(currentProgress);
                };
                fetchStandards();
                #endregion

                #region Fetch - Inspectors
                Action fetchInspectors = () =>
                {
                    // This follows the same pattern as Standards: download, first half-step, save
                    // if non-empty, notify, then second half-step.
                    InspectorListResponse inspResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Inspectors", () => new Inspector().Fetch(FetchDataParam.jobNo, 1, 10000));
                    currentProgress += progressPerItem / 2;
                    UpdateProgress(currentProgress);

                    if (inspResponse.inspectorList.Count > 0)
                    {
                        int totalInspectors = new Inspector().BulkInsertUpdate(inspResponse.inspectorList);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            new Alerts().ShowNotification(totalInspectors.ToString() + "/" + inspResponse.TotalRecords.ToString() + " Inspectors Saved Successfully.", true);
                        });
                    }

                    // Job Inspectors are fetched only for a positive job number, as a sub-call
                    // inside this step. It adds no progress of its own, so the step still totals
                    // two half-steps.
                    if (FetchDataParam.jobNo > 0)
                    {
                        JobInspectorListResponse jinspResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Job Inspectors", () => new JobInspector().Fetch(FetchDataParam.rigId, FetchDataParam.jobNo, 1, 10000));

                        if (jinspResponse.JobInspectorList.Count > 0)
                        {
                            int totalJobInspectors = new JobInspector().BulkInsertUpdate(jinspResponse.JobInspectorList);
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    new Alerts().ShowNotification(totalJobInspectors.ToString() + "/" + jinspResponse.TotalRecords.ToString() + " Job Inspectors Saved Successfully.", true);
                                });
                            }
                        }
                    }

                    currentProgress += progressPerItem / 2;
                    UpdateProgress(currentProgress);
                };
                fetchInspectors();
                #endregion


                #region Fetch - Suspected Areas
                Action fetchSuspectAreas = () =>
                {
                    // The list is null-checked before it is counted here, so a response without a
                    // list simply skips the save and the notification.
                    SuspectAreaListResponse suspResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Suspect Areas", () => new SuspectedAreas().Fetch(1, 10000));
                    currentProgress += progressPerItem / 2;
                    UpdateProgress(currentProgress);

                    if (suspResponse.suspectAreaList != null && suspResponse.suspectAreaList.Count > 0)
                    {
                        int totalSuspAreas = new SuspectedAreas().BulkInsertUpdate(suspResponse.suspectAreaList);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            new Alerts().ShowNotification(totalSuspAreas.ToString() + "/" + suspResponse.TotalRecords.ToString() + " SuspectAreas Saved Successfully.", true);
                        });
                    }

                    currentProgress += progressPerItem / 2;
                    UpdateProgress(currentProgress);
                };
                fetchSuspectAreas();
                #endregion

                #region Fetch - Asset Inventory
                Action fetchAssetInventory = () =>
                {
                    BulkAssetInventoryListResponse AssetInvResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Asset Inventory", () => new AssetInventoryDAL().Fetch(1, 10000));
                    currentProgress += progressPerItem / 2;
                    UpdateProgress(currentProgress);


                    // The null check on the list means an empty or missing inventory only advances
                    // the bar.
                    if (AssetInvResponse.AssetInventoryList != null && AssetInvResponse.AssetInventoryList.Count > 0)
                    {
                        int totalAssetInv = new AssetInventoryDAL().BulkInsertUpdate(AssetInvResponse.AssetInventoryList);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            new Alerts().ShowNotification(totalAssetInv.ToString() + "/" + AssetInvResponse.TotalRecords.ToString() + " Asset Inventory Saved Successfully.", true);
                        });
                    }

                    currentProgress += progressPerItem / 2;
                    UpdateProgress(currentProgress);
                };
                fetchAssetInventory();
                #endregion


                #region Fetch - RA Category
                Action fetchRACategory = () =>
                {
                    RACategoryListResponse RACategoryResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching RA Category", () => new RACategoryDAL().Fetch(1, 10000));
                    currentProgress += progressPerItem / 2;
                    UpdateProgress(currentProgress);

                    if (RACategoryResponse.RACategories != null && RACategoryResponse.RACategories.Count > 0)
                    {
                        int insertedCount = new RACategoryDAL().BulkInsertUpdate(RACategoryResponse.RACategories);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // The denominator here is the number of categories received, not a
                            // server TotalRecords value. The RA Equip Type step below does the
                            // same.
                            new Alerts().ShowNotification(insertedCount.ToString() + "/" + RACategoryResponse.RACategories.Count.ToString() + " RACategory Records Saved Successfully.", true);
                        });
                    }

                    currentProgress += progressPerItem / 2;
                    UpdateProgress(currentProgress);
                };
                fetchRACategory();
                #endregion

                #region Fetch - RA Equip Type
                Action fetchRAEquipType = () =>
                {
                    RAEquipTypeListResponse raEquipTypeResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching RA Equip Type", () => new RAEquipTypeDAL().Fetch(1, 10000));
                    currentProgress += progressPerItem / 2;
                    UpdateProgress(currentProgress);

                    // The ?. operator covers a null response as well as a null list, so either
                    // case skips the save.
                    if (raEquipTypeResponse?.RAEquipTypes != null && raEquipTypeResponse.RAEquipTypes.Count > 0)
                    {
                        int insertedCount = new RAEquipTypeDAL().BulkInsertUpdate(raEquipTypeResponse.RAEquipTypes);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            new Alerts().ShowNotification(insertedCount.ToString() + "/" + raEquipTypeResponse.RAEquipTypes.Count.ToString() + " RA Equip Type Records Saved Successfully.", true);
                        });
                    }
                    currentProgress += progressPerItem / 2;
                    UpdateProgress(currentProgress);
                };
                fetchRAEquipType();
                #endregion

                #region Fetch - Crane Lifting Media (standalone)
                Action fetchCraneLiftingMedia = () =>
                {
                    // This is the only step whose failure is contained. Any exception from the
                    // fetch or the save is logged, and the run goes on to Inspection Items, which
                    // the log message names as the other source of these records.
                    try
                    {
                        BulkCraneMediaListResponse CraneLifingResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Crane Lifting Media", () => new CraneLifingMediaDAL().Fetch(1, 10000));
                        // This line is reached only when the fetch returned. If the fetch throws,
                        // this step adds just the second half-step after the catch.
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);

                        if (CraneLifingResponse.CraneLiftingMediaList != null && CraneLifingResponse.CraneLiftingMediaList.Count > 0)
                        {
                            int inserted = new CraneLifingMediaDAL().BulkInsertUpdate(CraneLifingResponse.CraneLiftingMediaList);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new Alerts().ShowNotification(inserted.ToString() + "/" + CraneLifingResponse.TotalRecords.ToString() + " Crane Lifting Media Saved Successfully.", true);
                            });
                        }
                    }
                    catch (Exception exception)
                    {
                        // Clears the stored API error so that the "Last API Error" text written by
                        // the outer catch, if a later step fails, does not report this skipped
                        // call.
                        ApiHelper.ClearLastApiError();
                        CommonMethods.LogError("Optional standalone Crane Lifting Media fetch skipped. The records will be loaded from Inspection Items. Error: " + exception.Message, "DataProcessor.FetchData.CraneLiftingMedia", false);
                        // The session's current stage records the skip, so a later cancel or
                        // failure is not attributed to this optional fetch.
                        UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Skipping standalone Crane Lifting Media fetch");
                    }

                    currentProgress += progressPerItem / 2;
                    UpdateProgress(currentProgress);
                };
                fetchCraneLiftingMedia();
                #endregion

                #region Fetch - InspectionItems
                //Inspection Items saved per page as data is fetched so a failure or cancel
                //on a later page or sub-call does not discard the pages already saved locally.
                Action fetchInspectionItems = () =>
                {
                    // The start page comes from GetInspectionItemsStartPage. The last successful
                    // page and the saved page total are read from FetchDataParam only when a
                    // resume was requested; otherwise both start at 0.
                    int paginationStartTime = GetInspectionItemsStartPage();
                    int pageSize = InspectionItemsFetchPageSize;
                    int resumeStartPage = IsInspectionItemsResumeRequested() ? FetchDataParam.resumeInspectionItemsLastSuccessfulPage : 0;
                    int savedTotalPages = IsInspectionItemsResumeRequested() ? FetchDataParam.resumeInspectionItemsTotalPages : 0;
                    // Holds the last positive TotalRecords seen and serves as the denominator of
                    // the final notification.
                    int inspectionItemsTotalRecords = 0;
                    // These counters are passed by ref into SaveInspectionItemsPage for each page
                    // and are never reset inside the loop, so the final notifications report
                    // totals for the pages saved in this run.
                    int totalItems = 0;
                    int totalItemPics = 0;
                    int totalPage = 0;
                    int totalResults = 0;
                    int totalCorActions = 0;
                    int totalCorActionPics = 0;
                    int totalCraneLiftingMedia = 0;

                    // Marks the session resumable for the paged loop. It is switched off again
                    // only after the loop completes, so a cancel or failure partway through leaves
                    // it set for a later resume.
                    _fetchSessionDAL.UpdateResumeSupport(fetchSessionId, true);

                    if (IsInspectionItemsResumeRequested())
                    {
                        // A resumed run records its starting page, the saved total and the last
                        // successful page in the session before fetching anything.
                        UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Resuming Inspection Items from page " + paginationStartTime, paginationStartTime, savedTotalPages, resumeStartPage);
                    }

                    // On a fresh run the bound starts equal to the start page, so the loop makes
                    // one pass and widens once the first response gives the page count. Example:
                    // start page 1 with no saved total gives a bound of 1. If page 1 reports
                    // records that CalculateTotalPages turns into 4, totalPages becomes 4 and
                    // pages 2 to 4 follow.
                    int totalPages = savedTotalPages > 0 ? savedTotalPages : paginationStartTime;

                    for (int pageNo = paginationStartTime; pageNo <= totalPages; pageNo++)
                    {
                        // Cancellation is checked before each request, between fetch and save, and
                        // after the save. A cancel therefore stops at the next boundary, and a
                        // page is recorded as successful only after its save has returned.
                        ThrowIfFetchCancellationRequested();

                        BulkItemsListResponse pagedData = FetchInspectionItemsPageOrThrow(fetchSessionId, ref currentFetchStage, pageNo, pageSize, savedTotalPages, resumeStartPage);

                        // A page that reports 0 records does not overwrite an earlier positive
                        // total.
                        if (pagedData.TotalRecords > 0)
                        {
                            inspectionItemsTotalRecords = pagedData.TotalRecords;
                        }

                        // This block runs at most once per run, because after the first page sets
                        // savedTotalPages above 0 it is skipped. A result of 0 or less, as with no
                        // records, is raised to 1 so the loop stops after this page.
                        if (savedTotalPages <= 0)
                        {
                            savedTotalPages = CalculateTotalPages(inspectionItemsTotalRecords, pageSize);
                            if (savedTotalPages <= 0)
                            {
                                savedTotalPages = 1;
                            }
                            totalPages = savedTotalPages;
                            UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Inspection Items total pages calculated", pageNo, savedTotalPages, resumeStartPage);
                        }

                        ThrowIfFetchCancellationRequested();
                        SaveInspectionItemsPage(fetchSessionId, ref currentFetchStage, pageNo, savedTotalPages, resumeStartPage, pagedData,
                            ref totalItems, ref totalItemPics, ref totalPage, ref totalResults, ref totalCorActions, ref totalCorActionPics, ref totalCraneLiftingMedia);
                        ThrowIfFetchCancellationRequested();

                        // This is set only after the page has saved. The value stored in
                        // FetchDataParam is what a later resume reads as the last successful page.
                        resumeStartPage = pageNo;
                        FetchDataParam.resumeInspectionItemsLastSuccessfulPage = resumeStartPage;
                        UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Inspection Items page " + pageNo + " saved successfully", pageNo, savedTotalPages, resumeStartPage);

                        if (savedTotalPages > 0)
                        {
                            // Inspection Items fill the band from 60 to 80 by the share of pages
                            // done. Example: page 3 of 10 gives 60 + round(0.3 × 20) = 66, and
                            // page 10 gives 80.
                            int itemsProgress = 60 + (int)Math.Round(((double)pageNo / savedTotalPages) * 20.0d);
                            if (itemsProgress > 80)
                            {
                                itemsProgress = 80;
                            }

                            // Math.Max keeps the bar from moving back. With the earlier steps
                            // totalling about 28 when progressPerItem is 5, the first saved page
                            // lifts it straight into the 60 to 80 band.
                            currentProgress = Math.Max(currentProgress, itemsProgress);
                            UpdateProgress(currentProgress);
                        }
                    }

                    // Reached only when the loop ends without an exception. A cancelled or failed
                    // run skips this and keeps its resume page in FetchDataParam and the session
                    // for another attempt.
                    _fetchSessionDAL.UpdateResumeSupport(fetchSessionId, false);
                    FetchDataParam.ResetFetchResumeState();

                    // A single UI call shows every Inspection Items total after the last page, not
                    // page by page.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        new Alerts().ShowNotification(totalItems.ToString() + "/" + inspectionItemsTotalRecords.ToString() + " Inspection Items Fetched Successfully.", true);
                        new Alerts().ShowNotification(totalItemPics.ToString() + " Item Pictures Fetched Successfully.", true);
                        new Alerts().ShowNotification(totalResults.ToString() + " Inspection Results Fetched Successfully.", true);
                        new Alerts().ShowNotification(totalResults.ToString() + " Container Equipment Fetched Successfully.", true);
                        new Alerts().ShowNotification(totalCorActions.ToString() + " Corrective Actions Fetched Successfully.", true);
                        new Alerts().ShowNotification(totalCorActionPics.ToString() + " Corrective Action Pictures Fetched Successfully.", true);
                        new Alerts().ShowNotification(totalCraneLiftingMedia.ToString() + " Crane Lifting Media Fetched Successfully.", true);
                    });
                };
                fetchInspectionItems();
                #endregion

                #region Fetch - Organization Settings
                Action fetchOrganizationSettings = () =>
                {
                    // Organization Settings add a full progressPerItem twice, double the weight of
                    // a half-step pair, and show no notification.
                    OrganizationSettingsResponse getOrgSettings = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Organization Settings", () => new OrganizationSetting().Fetch());
                    currentProgress += progressPerItem;
                    UpdateProgress(currentProgress);
                    if (getOrgSettings.OrganizationSettings.Count > 0)
                    {
                        int totalSettings = new OrganizationSetting().BulkInsertUpdate(getOrgSettings.OrganizationSettings);

                        // The first returned setting becomes Globals.CurrentOrganization,
                        // replacing the organization whose id went into the session record at the
                        // start. With an empty list the global keeps its previous value.
                        Globals.CurrentOrganization = getOrgSettings.OrganizationSettings.FirstOrDefault();
                    }

                    currentProgress += progressPerItem;
                    UpdateProgress(currentProgress);
                };
                fetchOrganizationSettings();
                #endregion

                #region Fetch - Locations
                Action fetchLocations = () =>
                {
                    // Like Organization Settings, Locations add two full progressPerItem
                    // increments. Locations are requested for FetchDataParam.rigId.
                    LocationsResponse locResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Locations", () => new Locations().Fetch(FetchDataParam.rigId, 1, 10000));
                    currentProgress += progressPerItem;
                    UpdateProgress(currentProgress);
                    if (locResponse.LocationList.Count > 0)
                    {
                        int totalLocs = new Locations().BulkInsertUpdate(locResponse.LocationList);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            new Alerts().ShowNotification(totalLocs.ToString() + "/" + locResponse.TotalRecords.ToString() + " Locations Fetched Successfully.", true);
                        });
                    }

                    currentProgress += progressPerItem;
                    UpdateProgress(currentProgress);
                };
                fetchLocations();
                #endregion


                #region Fetch - Project Planning (Daily Meeting)
                Action fetchProjectPlanning = () =>
                {
                    // Daily meetings come from one call for the job, which passes "CreatedOn" and
                    // "DESC" along with the paging values.
                    DailyMeetingResponse dailyMResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Daily Meetings", () => new DailyMeetingDAL().Fetch(
                        FetchDataParam.jobNo,
                        1,
                        10000,
                        null,
                        "CreatedOn",
                        "DESC"
                    ));


                    List<DailyMeetingPicturesModel> dailyMeetingPics = new List<DailyMeetingPicturesModel>();

                    // A null response or a null list becomes an empty list, so the code below can
                    // count it without further null checks.
                    List<DailyMeetingModel> dailyMeetingList = (
                        dailyMResponse != null && dailyMResponse.DailyMeetingList != null
                            ? dailyMResponse.DailyMeetingList
                            : new List<DailyMeetingModel>()
                        );


                    currentProgress += progressPerItem;
                    UpdateProgress(currentProgress);
                    if (dailyMeetingList.Count > 0)
                    {
                        // Pictures are nested inside each meeting. They are gathered into one flat
                        // list so they can be saved separately after the meetings.
                        foreach (var dm in dailyMeetingList)
                        {
                            //Get Dialy Meeting Pics
                            if (dm.DailyMeetingPictures != null)
                            {
                                dailyMeetingPics.AddRange(dm.DailyMeetingPictures);
                            }
                        }

                        // Called with both the meetings and their pictures before any batch is
                        // written, so whatever it does to existing local data finishes before the
                        // inserts.
                        RemoveExistingDailyMeetingData(dailyMeetingList, dailyMeetingPics);

                        UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Daily Meetings locally");

                        // SaveListInBatches hands the list to the save delegate in groups of 250
                        // and returns the count shown in the notification. Pictures below use
                        // groups of 100.
                        int totalDailyMeetings = SaveListInBatches(dailyMeetingList, 250, batch => new DailyMeetingDAL().BulkInsertUpdate(batch));

                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // dailyMResponse cannot be null here, because a non-empty
                            // dailyMeetingList can only come from its own list.
                            new Alerts().ShowNotification(totalDailyMeetings.ToString() + "/" + dailyMResponse.TotalRecords.ToString() + " Daily Meetings Fetched Successfully.", true);
                        });
                    }


                    currentProgress += progressPerItem;
                    UpdateProgress(currentProgress);

                    // dailyMeetingPics is created above and never null, so in practice only the
                    // count decides whether pictures are saved.
                    if (dailyMeetingPics != null && dailyMeetingPics.Count > 0)
                    {
                        UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Daily Meeting Pictures locally");
                        int totalDMPics = SaveListInBatches(dailyMeetingPics, 100, batch => new DailyMeetingPictures().BulkInsertUpdate(batch));

                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            new Alerts().ShowNotification(totalDMPics.ToString() + "/" + dailyMeetingPics.Count.ToString() + " Daily Meeting Pictures Fetched Successfully.", true);
                        });
                    }

                    currentProgress += progressPerItem;
                    UpdateProgress(currentProgress);

                    // Work Scope is fetched inside the Project Planning step, so a failure here
                    // ends the run after the meetings and pictures have already been saved.
                    WorkScopeListResponse workScopeResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Project Planning Work Scope", () => new WorkScopeDAL().Fetch(FetchDataParam.jobNo));

                    if (workScopeResponse != null && workScopeResponse.DailyWorkScopeList != null &&
                        workScopeResponse.DailyWorkScopeList.Count > 0)
                    {
                        RemoveExistingWorkScopeData(workScopeResponse.DailyWorkScopeList);
                        UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Project Planning Work Scope locally");
                        int totalDWS = SaveListInBatches(workScopeResponse.DailyWorkScopeList, 250, batch => new WorkScopeDAL().BulkInsertUpdate(batch));

                        // This increment happens only when Work Scope rows were saved. An empty
                        // Work Scope leaves the whole step one progressPerItem short.
                        currentProgress += progressPerItem;
                        UpdateProgress(currentProgress);

                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            new Alerts().ShowNotification(totalDWS.ToString() + "/" + workScopeResponse.DailyWorkScopeList.Count.ToString() + " Project Planning (Work Scope) Fetched Successfully.", true);
                        });
                    }

                    currentProgress += progressPerItem;
                    UpdateProgress(currentProgress);

                };
                fetchProjectPlanning();
                #endregion

                #region Fetch - SOP
                Action fetchSOP = () =>
                {
                    // SOP and Reporting Office Options are fetched only outside DORVERIX Tracks, which
                    // matches the smaller step count.
                    if (!IsDORVERIXTracks)
                    {
                        SOPListResponse sopResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching SOP", () => new SOPDAL().Fetch(FetchDataParam.jobNo));
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);

                        if (sopResponse.sopList != null && sopResponse.sopList.Count > 0)
                        {
                            int totalSOP = new SOPDAL().BulkInsertUpdate(sopResponse.sopList);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new Alerts().ShowNotification(totalSOP.ToString() + "/" + sopResponse.TotalRecords.ToString() + " SOPs Saved Successfully.", true);
                            });
                        }

                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);

                        #region Fetch - Reporting Office Options

                        // Reporting Office Options are saved without a notification, and the count
                        // returned by the save is not shown.
                        List<OptionSet> options = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Reporting Office Options", () => new OptionSetDAL().Fetch(10000));
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);
                        if (options != null && options.Count > 0)
                        {
                            int totalofice = new OptionSetDAL().BulkInsertUpdate(options);
                        }
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);

                        #endregion
                    }
                };
                fetchSOP();
                #endregion



                #region Fetch - IRATA Hours
                Action fetchIrataHours = () =>
                {
                    // The loop runs over the inspectors returned by Inspector.Get(null), with null
                    // treated as none. With no inspectors, this step only adds its final
                    // increment.
                    Inspector inspectorDAL = new Inspector();
                    List<InspectorModel> allInspectors = inspectorDAL.Get(null) ?? new List<InspectorModel>();
                    IRATAHoursDAL irataDAL = new IRATAHoursDAL();

                    foreach (InspectorModel loggedInspector in allInspectors)
                    {
                        // Each inspector adds a full progressPerItem, so this step's share grows
                        // with the inspector count. For example, 12 inspectors at 5 each add 60
                        // before the final increment.
                        IRATAHoursListResponse irataHoursResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, $"Fetching IRATA Hours for {loggedInspector.InspectorName}", () => new IRATAHoursDAL().Fetch());
                        currentProgress += progressPerItem;
                        UpdateProgress(currentProgress);

                        if (irataHoursResponse != null && irataHoursResponse.InspIRATAExpList != null && irataHoursResponse.InspIRATAExpList.Count > 0)
                        {
                            // Existing IRATA data is handled before each save. One IRATAHoursDAL
                            // instance performs every batch save through the method group passed
                            // to SaveListInBatches.
                            RemoveExistingIRATAHoursData(irataHoursResponse.InspIRATAExpList);
                            UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, $"Saving IRATA Hours for {loggedInspector.InspectorName} locally");
                            int totalIH = SaveListInBatches(irataHoursResponse.InspIRATAExpList, 250, irataDAL.BulkInsertUpdate);

                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new Alerts().ShowNotification(totalIH.ToString() + "/" + irataHoursResponse.TotalRecords.ToString() + " IRATA Hours Fetched Successfully.", true);
                            });
                        }
                    }
                    currentProgress += progressPerItem;
                    UpdateProgress(currentProgress);
                };
                fetchIrataHours();
                #endregion

                #region Fetch - Internal Rig Locations
                Action fetchInternalRigLocations = () =>
                {
                    // Internal Rig Locations are requested for FetchDataParam.rigId and use
                    // half-steps like the earlier reference lists.
                    InternalRigLocationListResponse internalLocResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Internal Rig Locations", () => new InternalRigLocation().Fetch(FetchDataParam.rigId));
                    currentProgress += progressPerItem / 2;
                    UpdateProgress(currentProgress);

                    if (internalLocResponse != null && internalLocResponse.InternalRigLocationList != null && internalLocResponse.InternalRigLocationList.Count > 0)
                    {
                        // Runs before the batch save, so its work on existing local data finishes
                        // before the new rows of 250 per batch are written.
                        RemoveExistingInternalRigLocationData(internalLocResponse.InternalRigLocationList);
                        UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Saving Internal Rig Locations locally");
                        int totalInternalLoc = SaveListInBatches(internalLocResponse.InternalRigLocationList, 250, batch => new InternalRigLocation().BulkInsertUpdate(batch));
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            new Alerts().ShowNotification(totalInternalLoc.ToString() + "/" + internalLocResponse.TotalRecords.ToString() + " Internal Rig Locations Saved Successfully.", true);
                        });
                    }
                    currentProgress += progressPerItem / 2;
                    UpdateProgress(currentProgress);
                };
                fetchInternalRigLocations();
                #endregion
            }
            catch (Exception ex)
            {
                // A cancel is decided by the explicit flag or the session's own cancel state, not
                // by the exception type. Any exception thrown while either is set is treated as a
                // cancel and is not logged as a failure.
                if (FetchData_ExplicitCancellationRequested || IsFetchSessionCancellationRequested(fetchSessionId))
                {
                    // The value is false on cancel and true on failure. It is assigned only in
                    // this catch, so a run that completes leaves it unchanged.
                    FetchData_RedirectedToMainWindow = false;

                    // Records the last stage reached as the point where the cancel took effect.
                    _fetchSessionDAL.Cancel(fetchSessionId, currentFetchStage);

                    // The progress window is updated only when an instance exists, since the fetch
                    // does not create one.
                    if (FetchProgressWindow.Instance != null)
                    {
                        FetchProgressWindow.Instance.MarkCancelled();
                        FetchProgressWindow.Instance.StopFetchTapping();
                    }
                }
                else
                {
                    FetchData_RedirectedToMainWindow = true;
                    // The message, the stack trace and the last stored API error go into one log
                    // entry before the session is marked failed at the stage where the run
                    // stopped.
                    CommonMethods.LogError(ex.Message + Environment.NewLine + ex.StackTrace + Environment.NewLine + "Last API Error: " + ApiHelper.LastApiError, "DataProcessor.FetchData", false);
                    _fetchSessionDAL.Fail(fetchSessionId, currentFetchStage, "Fetch failed: " + ex.Message);
                }
            }
            finally
            {
                // Reset on every exit, so a cancel request from this run cannot make the next
                // run's failures look like cancels.
                FetchData_ExplicitCancellationRequested = false;
                // Logs are written after success, cancel and failure alike.
                FetchData_LogFiles();
            }

        }
        #endregion
    }
}
