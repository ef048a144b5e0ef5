/*
 * Pulls reference data and inspection records from the server into local storage in a fixed
 * sequence, reporting status, progress and per-step counts to the main window. FetchData first
 * checks the connection and six background workers. It then runs each step as its own Task.Run,
 * awaited in turn, so steps never overlap while sharing the captured progress counter and stage
 * label. Most steps pass their API call to ExecuteFetchStep under one session id, bulk-save any
 * records and show a count notice through the dispatcher. Inspection items are paged and record
 * their last committed page so an interrupted run can resume.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ApiManager.Response;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels;
using DORVERIX.Entities;
#endregion

namespace LiftingGear_Windows.Classes
{
    public partial class DataProcessor : BaseViewModel
    {
        /// <summary>
        /// Fetches and saves all required data from API
        /// </summary>
        public async void FetchData()
        {
            // Each awaited step rethrows its exception at the await, so every failure ends up in
            // the catch at the bottom, which only logs it. Callers cannot await an async void
            // method, so this catch is the only place errors are handled.
            try
            {
                // The start entry is written before the connection check, so it appears even for
                // runs that stop at once.
                CommonMethods.LogService.Info("Data fetch status: Start(Synchronizing data with server)");
                // Update process window status
                Globals.mainWindow.popupProcess.UpdateStatus("Fetching data from server");
                // Check internet connection first, before proceeding further
                if (!ApiHelper.CheckConnection())
                {
                    // Without a connection no step runs and progress is not touched; the method
                    // only sets the status text and logs a warning.
                    Globals.mainWindow.popupProcess.UpdateStatus("No Internet Connection");
                    CommonMethods.LogService.Warn("Data fetch status: No Internet Connection");
                }
                else
                {
                    // check thread status, and abort download if any thread still begin fetched
                    var isThreadFetching = (Globals.bwObject.IsBusy ||
                        Globals.bwConObject.IsBusy ||
                        Globals.bwRigObject.IsBusy ||
                        Globals.bwGearObject.IsBusy ||
                        Globals.bwInspectionItemsObject.IsBusy ||
                        Globals.bwChartsObject.IsBusy);
                    // If any one of the six workers is busy, the whole run is skipped rather than
                    // queued.
                    if (isThreadFetching)
                    {
                        // The status and log entry are the only effects of the skip; nothing else
                        // about the session is changed.
                        Globals.mainWindow.popupProcess.UpdateStatus("Data Sync Progress Already Running...");
                        CommonMethods.LogService.Info("Data fetch status: Sync Cancelled Due To Already Data are Fetching");
                    }
                    else
                    {
                        // Everything from here down runs only when connected and no worker is
                        // busy.
                        CommonMethods.LogService.Info("Data fetch status: Sync Execution Started.");
                        // The force-stop flag is cleared before any step starts, so a stop request
                        // left over from an earlier run does not carry into this one.
                        Globals.IsForceStoppedDownload = false; // Initialize to default state
                        // A fresh default token replaces whatever the shared field held before
                        // this run.
                        _fetchCancellationToken = new System.Threading.CancellationToken();

                        // progressPerItem / 2 is integer division, so 5 / 2 gives 2. Each ordinary
                        // step adds 2 after its fetch and 2 after its save, 4 in all. The 17 steps
                        // before the inspection items therefore bring the bar to 68 when they all
                        // complete.
                        int currentProgress = 0; int progressPerItem = 5;
                        // The session id is read only after this refresh call has run. That one id
                        // is then passed to every step, so all stage updates in this run go to the
                        // same session.
                        RefreshFetchSessionState();
                        var fetchSessionId = LiftingGear_Windows.Models.FetchDataParam.activeFetchSessionId;
                        string currentFetchStage = string.Empty;
                        // The opening stage is recorded with zero for the page, total-pages and
                        // last-successful-page values, since no paging has begun.
                        UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Preparing data refresh", 0, 0, 0);
                        // This status text replaces the "Fetching data from server" message set at
                        // the start.
                        Globals.mainWindow.popupProcess.UpdateStatus("Starting data refresh");

                        // Step 2 Fetch Item Type Categories
                        await Task.Run(() =>
                        {
                            // Unlike the other steps, this fetch returns the list itself rather
                            // than a response wrapper. It is called with (0, 0) instead of a page
                            // number and size.
                            List<ItemTypeCategoryModel> ItemTypeCategories = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Item Type Categories",
                                () => new ItemTypeCategory().Fetch(0, 0));
                            // The first half-step of progress is added right after the fetch
                            // returns, before anything is saved.
                            currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                            // An empty list skips both the save and the notice, but the two
                            // progress increments around it still run.
                            if (ItemTypeCategories.Count > 0)
                            {
                                int savedCount = new ItemTypeCategory().BulkInsertUpdate(ItemTypeCategories);
                                // The step body runs on a thread-pool thread, so the notice is
                                // marshalled to the UI thread. Invoke blocks the step until that
                                // delegate returns.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    // The denominator here is the list's own Count, because this
                                    // response has no TotalRecords.
                                    new Alerts().ShowNotification(savedCount.ToString() + "/" + ItemTypeCategories.Count.ToString() + " Item Type Categories Saved Successfully.", true);
                                });
                            }
                            currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                        });

                        // Step 6 Fetch Inspection Prompts
                        await Task.Run(() =>
                        {
                            // Requests page 1 with a size of 10000, so the step makes a single
                            // request.
                            InspectionPromptListResponse inspectionPromptResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Inspection Prompts",
                                () => new InspectionPrompts().Fetch(1, 10000));
                            currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                            // The notice below compares the saved count with the server's
                            // TotalRecords. For example, 950 saved of 1000 reported reads
                            // "950/1000".
                            if (inspectionPromptResponse.InspectionPromptList.Count > 0)
                            {
                                int savedCount = new InspectionPrompts().BulkInsertUpdate(inspectionPromptResponse.InspectionPromptList);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    new Alerts().ShowNotification(savedCount.ToString() + "/" + inspectionPromptResponse.TotalRecords.ToString() + " Inspection Prompts Saved Successfully.", true);
                                });
                            }
                            currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                        });

                        // Step 7 Fetch Criticalities
                        await Task.Run(() =>
                        {
                            // Uses the same single-request pattern as the previous step: page 1,
                            // size 10000.
                            CriticalityListResponse criticalityResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Criticality List",
                                () => new Criticality().Fetch(1, 10000));
                            currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                            if (criticalityResponse.CriticalityList.Count > 0)
                            {
                                int savedCount = new Criticality().BulkInsertUpdate(criticalityResponse.CriticalityList);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    new Alerts().ShowNotification(savedCount.ToString() + "/" + criticalityResponse.TotalRecords.ToString() + " Criticality List Saved Successfully.", true);
                                });
                            }
                            currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                        });

                        // Step 8 Fetch Sections
                        await Task.Run(() =>
                        {
                            // Sections are fetched without paging arguments; the step is otherwise
                            // the same as the others.
                            SectionListResponse sectionsResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Sections",
                                () => new Sections().Fetch());
                            currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                            if (sectionsResponse.SectionDatalist.Count > 0)
                            {
                                int savedCount = new Sections().BulkInsertUpdate(sectionsResponse.SectionDatalist);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    new Alerts().ShowNotification(savedCount.ToString() + "/" + sectionsResponse.TotalRecords.ToString() + " Sections Saved Successfully.", true);
                                });
                            }
                            currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                        });

                        // Step 3 & 4 Fetch Manufacturers
                        await Task.Run(() =>
                        {
                            // The request is sorted by ManufactureId in ascending order. The
                            // fourth argument passed is 0.
                            ManufacturerListResponse manufacturersResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Manufacturers",
                                () => new Manufacturer().Fetch(1, 10000, 0, "ManufactureId", "ASC"));
                            currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                            if (manufacturersResponse.ManufactureList.Count > 0)
                            {
                                int savedCount = new Manufacturer().BulkInsertUpdate(manufacturersResponse.ManufactureList);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    new Alerts().ShowNotification(savedCount.ToString() + "/" + manufacturersResponse.TotalRecords.ToString() + " Manufacturers Saved Successfully.", true);
                                });
                            }
                            currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                        });

                        // Step 5 Fetch Item Type Manufacturers
                        await Task.Run(() =>
                        {
                            // The list property on this response is named ItemType_M_List rather
                            // than following the other steps' naming.
                            ItemTypeManufacturerListResponse itemTypeManufacturersResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Item Type Manufacturers",
                                () => new ItemTypeManufacturer().Fetch(1, 10000));
                            currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                            if (itemTypeManufacturersResponse.ItemType_M_List.Count > 0)
                            {
                                int savedCount = new ItemTypeManufacturer().BulkInsertUpdate(itemTypeManufacturersResponse.ItemType_M_List);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    new Alerts().ShowNotification(savedCount.ToString() + "/" + itemTypeManufacturersResponse.TotalRecords.ToString() + " Item Type Manufacturers Saved Successfully.", true);
                                });
                            }
                            currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                        });

                        // Fetch Pipe Details
                        await Task.Run(() =>
                        {
                            // The filter arguments are passed as null and an empty string, and the
                            // sort direction is "DESC".
                            PipeDetailListResponse pipeDetailsResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Pipe Details",
                                () => new PipeDetail().Fetch(1, 10000, 0, null, "", "DESC"));
                            currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                            if (pipeDetailsResponse.PipeDetailsList.Count > 0)
                            {
                                int savedCount = new PipeDetail().BulkInsertUpdate(pipeDetailsResponse.PipeDetailsList);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    new Alerts().ShowNotification(savedCount.ToString() + "/" + pipeDetailsResponse.TotalRecords.ToString() + " Pipe Details Saved Successfully.", true);
                                });
                            }
                            currentProgress += (int)(progressPerItem / 2);
                            UpdateProgress(currentProgress);
                        });

                        // Fetch Pipe Inspection Tools
                        await Task.Run(() =>
                        {
                            // The first argument is an empty string, with the page arguments
                            // following it instead of leading.
                            PipeInspectionToolListResponse pitResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Pipe Inspection Tools",
                                () => new PipeInspectionTool().Fetch(string.Empty, 1, 10000));
                            currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                            if (pitResponse.PipeInspectionToolList.Count > 0)
                            {
                                int savedCount = new PipeInspectionTool().BulkInsertUpdate(pitResponse.PipeInspectionToolList);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    new Alerts().ShowNotification(savedCount.ToString() + "/" + pitResponse.TotalRecords.ToString() + " Pipe Inspection Tools Saved Successfully.", true);
                                });
                            }
                            currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                        });

                        // Fetch Standard Types
                        await Task.Run(() =>
                        {
                            // Uses the same argument layout as Standards below: page 1, size
                            // 10000, 0, null and an empty string.
                            StandardTypesListResponse standardTypeResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Standard Types",
                                () => new StandardType().Fetch(1, 10000, 0, null, ""));
                            currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                            if (standardTypeResponse.StandardTypes.Count > 0)
                            {
                                int savedCount = new StandardType().BulkInsertUpdate(standardTypeResponse.StandardTypes);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    new Alerts().ShowNotification(savedCount.ToString() + "/" + standardTypeResponse.TotalRecords.ToString() + " Standard Types Saved Successfully.", true);
                                });
                            }
                            currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                        });

                        // Fetch Standards
                        await Task.Run(() =>
                        {
                            // Standards are fetched after Standard Types because the await makes
                            // each step finish before the next starts.
                            StandardsListResponse standardResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Standards",
                                () => new Standards().Fetch(1, 10000, 0, null, ""));
                            currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                            if (standardResponse.Standards.Count > 0)
                            {
                                int savedCount = new Standards().BulkInsertUpdate(standardResponse.Standards);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    new Alerts().ShowNotification(savedCount.ToString() + "/" + standardResponse.TotalRecords.ToString() + " Standards Saved Successfully.", true);
                                });
                            }
                            currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                        });

                        // Fetch Inspectors
                        await Task.Run(() =>
                        {
                            // The inspector request is filtered by the job number held in
                            // FetchDataParam.
                            InspectorListResponse inspResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Inspectors",
                                () => new Inspector().Fetch(FetchDataParam.jobNo, 1, 10000));
                            currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                            if (inspResponse.inspectorList.Count > 0)
                            {
                                int savedCount = new Inspector().BulkInsertUpdate(inspResponse.inspectorList);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    new Alerts().ShowNotification(savedCount.ToString() + "/" + inspResponse.TotalRecords.ToString() + " Inspectors Saved Successfully.", true);
                                });
                            }
                            // Job inspectors are fetched only for a positive job number. This
                            // inner fetch adds no progress, so the block still moves the bar by 4.
                            if (FetchDataParam.jobNo > 0)
                            {
                                // This is the one step that runs two ExecuteFetchStep calls inside
                                // a single Task.Run. A failure here therefore ends the run after
                                // the inspectors have already been saved.
                                JobInspectorListResponse jinspResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Job Inspectors",
                                    () => new JobInspector().Fetch(FetchDataParam.rigId, FetchDataParam.jobNo, 1, 10000));
                                if (jinspResponse.JobInspectorList.Count > 0)
                                {
                                    int savedCount = new JobInspector().BulkInsertUpdate(jinspResponse.JobInspectorList);
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        new Alerts().ShowNotification(savedCount.ToString() + "/" + jinspResponse.TotalRecords.ToString() + " Job Inspectors Saved Successfully.", true);
                                    });
                                }
                            }
                            currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                        });

                        // Fetch Suspected Areas
                        await Task.Run(() =>
                        {
                            // From this step on, most steps check the list for null before reading
                            // Count.
                            SuspectAreaListResponse suspResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Suspect Areas",
                                () => new SuspectedAreas().Fetch(1, 10000));
                            currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                            // A null list is treated the same as an empty one: nothing is saved
                            // and no notice is shown.
                            if (suspResponse.suspectAreaList != null && suspResponse.suspectAreaList.Count > 0)
                            {
                                int savedCount = new SuspectedAreas().BulkInsertUpdate(suspResponse.suspectAreaList);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    new Alerts().ShowNotification(savedCount.ToString() + "/" + suspResponse.TotalRecords.ToString() + " SuspectAreas Saved Successfully.", true);
                                });
                            }
                            currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                        });

                        // Fetch Asset Inventory
                        await Task.Run(() =>
                        {
                            // Asset inventory is fetched as a single page of 10000 through its DAL
                            // class.
                            BulkAssetInventoryListResponse AssetInvResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Asset Inventory",
                                () => new AssetInventoryDAL().Fetch(1, 10000));
                            currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                            if (AssetInvResponse.AssetInventoryList != null && AssetInvResponse.AssetInventoryList.Count > 0)
                            {
                                int savedCount = new AssetInventoryDAL().BulkInsertUpdate(AssetInvResponse.AssetInventoryList);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    new Alerts().ShowNotification(savedCount.ToString() + "/" + AssetInvResponse.TotalRecords.ToString() + " Asset Inventory Saved Successfully.", true);
                                });
                            }
                            currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                        });

                        // Fetch RA Category List
                        await Task.Run(() =>
                        {
                            // RA categories use the same single-request pattern through their DAL
                            // class.
                            RACategoryListResponse RACategoryResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching RA Category",
                                () => new RACategoryDAL().Fetch(1, 10000));
                            currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                            if (RACategoryResponse.RACategories != null && RACategoryResponse.RACategories.Count > 0)
                            {
                                int savedCount = new RACategoryDAL().BulkInsertUpdate(RACategoryResponse.RACategories);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    // The denominator is the list's Count, not a server total, so
                                    // a full save shows equal numbers, such as 40/40.
                                    new Alerts().ShowNotification(savedCount.ToString() + "/" + RACategoryResponse.RACategories.Count.ToString() + " RACategory Records Saved Successfully.", true);
                                });
                            }
                            currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                        });

                        // Fetch RA Equip Type List
                        await Task.Run(() =>
                        {
                            RAEquipTypeListResponse raEquipTypeResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching RA Equip Type",
                                () => new RAEquipTypeDAL().Fetch(1, 10000));
                            currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                            // The null-conditional operator also covers a null response object,
                            // not only a null list.
                            if (raEquipTypeResponse?.RAEquipTypes != null && raEquipTypeResponse.RAEquipTypes.Count > 0)
                            {
                                int savedCount = new RAEquipTypeDAL().BulkInsertUpdate(raEquipTypeResponse.RAEquipTypes);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    // As with RA categories, the notice compares the saved count
                                    // with the list's Count.
                                    new Alerts().ShowNotification(savedCount.ToString() + "/" + raEquipTypeResponse.RAEquipTypes.Count.ToString() + " RA Equip Type Records Saved Successfully.", true);
                                });
                            }
                            currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                        });

                        // Fetch Crane Lifting Media List
                        await Task.Run(() =>
                        {
                            // This is the only step with its own catch. A failed fetch or save
                            // here is logged and the run continues instead of ending.
                            try
                            {
                                // Any exception thrown inside ExecuteFetchStep for this call is
                                // caught below rather than reaching the outer catch.
                                BulkCraneMediaListResponse CraneLifingResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Crane Lifting Media",
                                    () => new CraneLifingMediaDAL().Fetch(1, 10000));
                                // If the fetch throws, this increment is skipped. The step then
                                // adds only 2, so the bar stands at 66 instead of 68 before the
                                // inspection items.
                                currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                                if (CraneLifingResponse.CraneLiftingMediaList != null && CraneLifingResponse.CraneLiftingMediaList.Count > 0)
                                {
                                    int savedCount = new CraneLifingMediaDAL().BulkInsertUpdate(CraneLifingResponse.CraneLiftingMediaList);
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        new Alerts().ShowNotification(savedCount.ToString() + "/" + CraneLifingResponse.TotalRecords.ToString() + " Crane Lifting Media Saved Successfully.", true);
                                    });
                                }
                            }
                            catch (Exception ex)
                            {
                                // The stored API error is cleared so this skipped step does not
                                // leave an error behind for later checks.
                                ApiHelper.ClearLastApiError();
                                // The log text itself states that crane lifting media will come
                                // from the inspection items. The inspection-items step below does
                                // count crane lifting media per page.
                                CommonMethods.LogError("Optional standalone Crane Lifting Media fetch skipped. The records will be loaded from Inspection Items. Error: " + ex.Message, "DataProcessor.FetchData.CraneLiftingMedia", false);
                                // The skip is recorded as a stage with zero page values, matching
                                // the opening stage.
                                UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Skipping standalone Crane Lifting Media fetch", 0, 0, 0);
                            }
                            // This second increment sits outside the try, so it runs whether the
                            // crane step succeeded or failed.
                            currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                        });

                        // Fetch UTI Items List
                        await Task.Run(() =>
                        {
                            // UTI items are fetched without paging arguments.
                            UTIItemsListResponse utiItemsResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching UTI Items",
                                () => new UTIItemsDAL().Fetch());
                            currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                            if (utiItemsResponse.ItemsList != null && utiItemsResponse.ItemsList.Count > 0)
                            {
                                int savedCount = new UTIItemsDAL().BulkInsertUpdate(utiItemsResponse.ItemsList);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    // The denominator is the list's Count rather than a server
                                    // total.
                                    new Alerts().ShowNotification(savedCount.ToString() + "/" + utiItemsResponse.ItemsList.Count.ToString() + " UTI Items Saved Successfully.", true);
                                });
                            }
                            currentProgress += (int)(progressPerItem / 2); UpdateProgress(currentProgress);
                        });

                        // Fetch Inspection Items List //
                        await Task.Run(() =>
                        {
                            // The start page comes from the resume logic, so a resumed run can
                            // begin after page 1.
                            int startPage = GetInspectionItemsStartPage();
                            int pageSize = InspectionItemsFetchPageSize;
                            // Without a resume request, both the last successful page and the
                            // total pages start at 0. The total is then learned from the first
                            // page fetched.
                            int lastSuccessfulPage = IsInspectionItemsResumeRequested() ? LiftingGear_Windows.Models.FetchDataParam.resumeInspectionItemsLastSuccessfulPage : 0;
                            int totalPages = IsInspectionItemsResumeRequested() ? LiftingGear_Windows.Models.FetchDataParam.resumeInspectionItemsTotalPages : 0;
                            // The eight counters below are passed by ref into
                            // SaveInspectionItemsPage, which adds each page's amounts to them.
                            int inspectionItemsTotalRecords = 0;
                            int totalItems = 0;
                            int totalItemPics = 0;
                            int totalInspResult = 0;
                            int totalResults = 0;
                            int totalCorActions = 0;
                            int totalCorActionPics = 0;
                            int totalCraneLiftingMedia = 0;
                            int totalUTIReadings = 0;

                            // Resume support is switched on before the first page. It is switched
                            // off only after the loop ends normally, so an exception inside the
                            // loop leaves it on.
                            _fetchSessionDAL.UpdateResumeSupport(fetchSessionId, true);
                            if (IsInspectionItemsResumeRequested())
                            {
                                // The resume stage carries the saved total and last successful
                                // page, so the session shows where the resumed run picks up.
                                UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Resuming Inspection Items from page " + startPage.ToString(), startPage, totalPages, lastSuccessfulPage);
                            }
                            // When the total is unknown, endPage equals startPage, so the loop
                            // still requests its first page.
                            int endPage = (totalPages > 0) ? totalPages : startPage;

                            // The loop condition reads endPage on every pass. Raising endPage
                            // after the first page therefore extends the loop to the real page
                            // count.
                            for (int pageNumber = startPage; pageNumber <= endPage; pageNumber++)
                            {
                                // Cancellation is checked before each request, so a stop takes
                                // effect between pages rather than in the middle of one.
                                ThrowIfFetchCancellationRequested();
                                BulkItemsListResponse inspectionItemsResponse = FetchInspectionItemsPageOrThrow(fetchSessionId, ref currentFetchStage, pageNumber, pageSize, totalPages, lastSuccessfulPage);
                                // Only a positive TotalRecords replaces the stored total, so a
                                // later page that reports 0 does not erase it.
                                if (inspectionItemsResponse.TotalRecords > 0)
                                {
                                    inspectionItemsTotalRecords = inspectionItemsResponse.TotalRecords;
                                }

                                // The total is calculated only once, from the first page fetched,
                                // when no resumed total exists.
                                if (totalPages <= 0)
                                {
                                    totalPages = CalculateTotalPages(inspectionItemsTotalRecords, pageSize);
                                    // A result of zero or less becomes 1, which keeps endPage at 1
                                    // or more and lets the loop finish after this page.
                                    if (totalPages <= 0) totalPages = 1;
                                    endPage = totalPages;
                                    UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Inspection Items total pages calculated", pageNumber, totalPages, lastSuccessfulPage);
                                }

                                // A stop requested during the fetch is honoured before anything
                                // from this page is written.
                                ThrowIfFetchCancellationRequested();
                                // The page number, total and last successful page are passed in
                                // with the response, along with the eight running totals by ref.
                                SaveInspectionItemsPage(fetchSessionId, ref currentFetchStage, pageNumber, totalPages, lastSuccessfulPage,
                                    inspectionItemsResponse, ref totalItems, ref totalItemPics, ref totalInspResult, ref totalResults,
                                    ref totalCorActions, ref totalCorActionPics, ref totalCraneLiftingMedia, ref totalUTIReadings);
                                // A cancellation caught here comes after the page was saved but
                                // before it is recorded. The resume state then still points to the
                                // previous page.
                                ThrowIfFetchCancellationRequested();

                                // Record progress only after the page and its transactions have committed.
                                lastSuccessfulPage = pageNumber;
                                // The page is written to the static FetchDataParam, so the resume
                                // point outlives this run if a later page fails.
                                LiftingGear_Windows.Models.FetchDataParam.resumeInspectionItemsLastSuccessfulPage = lastSuccessfulPage;
                                UpdateFetchSessionStage(fetchSessionId, ref currentFetchStage, "Inspection Items page " + pageNumber.ToString() + " saved successfully", pageNumber, totalPages, lastSuccessfulPage);

                                if (totalPages > 0)
                                {
                                    // Inspection items move the bar within 60 to 80. For example,
                                    // page 2 of 8 gives 60 + round(0.25 × 20) = 65, and page 8 of
                                    // 8 gives 80.
                                    int modifiedProgress = 60 + (int)Math.Round((double)pageNumber / totalPages * 20);
                                    // The cap at 80 guards the upper end of this range.
                                    if (modifiedProgress > 80) modifiedProgress = 80;
                                    // Math.Max stops the bar from moving backwards. For example,
                                    // the 68 reached by earlier steps outlasts 65 at page 2 of 8.
                                    currentProgress = Math.Max(currentProgress, modifiedProgress);
                                    UpdateProgress(currentProgress);
                                }
                            }
                            // These two calls run only when the loop ends without an exception, so
                            // an interrupted run keeps its resume data.
                            _fetchSessionDAL.UpdateResumeSupport(fetchSessionId, false);
                            // Clearing the resume state means the next run starts from the
                            // beginning unless new resume data is stored.
                            FetchDataParam.ResetFetchResumeState();

                            // All eight totals are shown together in one dispatcher call, after
                            // every page has been saved.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // The first notice compares the items saved with the last positive
                                // TotalRecords seen during paging.
                                new Alerts().ShowNotification(totalItems.ToString() + "/" + inspectionItemsTotalRecords.ToString() + " Inspection Items Fetched Successfully.", true);
                                new Alerts().ShowNotification(totalItemPics.ToString() + " Item Pictures Fetched Successfully.", true);
                                new Alerts().ShowNotification(totalInspResult.ToString() + " Inspection Results Fetched Successfully.", true);
                                new Alerts().ShowNotification(totalResults.ToString() + " Container Equipment Fetched Successfully.", true);
                                new Alerts().ShowNotification(totalCorActions.ToString() + " Corrective Actions Fetched Successfully.", true);
                                new Alerts().ShowNotification(totalCorActionPics.ToString() + " Corrective Action Pictures Fetched Successfully.", true);
                                new Alerts().ShowNotification(totalCraneLiftingMedia.ToString() + " Crane Lifting Media Fetched Successfully.", true);
                                new Alerts().ShowNotification(totalUTIReadings.ToString() + " UTI Readings Fetched Successfully.", true);
                            });
                        });

                        // Fetch Organization Settings //
                        await Task.Run(() =>
                        {
                            // Organization settings are fetched without paging arguments.
                            OrganizationSettingsResponse orgSettingResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Organization Settings",
                                () => new OrganizationSetting().Fetch());
                            // From here on each increment is the full 5, not 2, so each of the
                            // last two steps adds 10.
                            currentProgress += (int)(progressPerItem); UpdateProgress(currentProgress);
                            if (orgSettingResponse.OrganizationSettings.Count > 0)
                            {
                                int savedCount = new OrganizationSetting().BulkInsertUpdate(orgSettingResponse.OrganizationSettings);
                                // The first setting becomes the current organization.
                                // Globals.CurrentOrganization is replaced only when the list is
                                // not empty.
                                Globals.CurrentOrganization = orgSettingResponse.OrganizationSettings.FirstOrDefault();
                            }
                            currentProgress += (int)(progressPerItem); UpdateProgress(currentProgress);
                        });

                        // Fetch Locations //
                        await Task.Run(() =>
                        {
                            // Locations are filtered by the rig id held in FetchDataParam.
                            LocationsResponse locResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Locations",
                                () => new Locations().Fetch(FetchDataParam.rigId, 1, 10000));
                            currentProgress += (int)(progressPerItem); UpdateProgress(currentProgress);
                            if (locResponse.LocationList.Count > 0)
                            {
                                int savedCount = new Locations().BulkInsertUpdate(locResponse.LocationList);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    new Alerts().ShowNotification(savedCount.ToString() + "/" + locResponse.TotalRecords.ToString() + " Locations Fetched Successfully.", true);
                                });
                            }
                            // When every step succeeds the bar ends at 100: 80 after the last
                            // page, then 10 each for settings and locations.
                            currentProgress += (int)(progressPerItem); UpdateProgress(currentProgress);
                        });
                    }
                    // This entry is also written when the run was skipped because a worker was
                    // busy. It is not written after a missing connection or an exception.
                    CommonMethods.LogService.Info("Data fetch status: Sync Execution Complete.");
                }
            }
            catch (Exception ex)
            {
                // Only the outermost exception and one level of inner exception are included in
                // the message.
                string message = ex.Message;
                // The two messages are joined with " --> ", for example "outer message --> inner
                // message".
                if (ex.InnerException != null) { message += " --> " + ex.InnerException.Message; }
                // Logging is the only handling here; the method returns normally and the remaining
                // steps do not run.
                CommonMethods.LogError(message, "DataProcessor.FetchData");
            }
        }
    }
}
