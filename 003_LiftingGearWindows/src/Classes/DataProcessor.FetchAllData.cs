/*
 * Downloads reference data from the server and stores it locally. When a job is selected, it then
 * downloads that job's daily meetings, pictures, work scope, SOPs and optional inspection data.
 * FetchAllData builds a list of thirty step lambdas. Each step calls ExecuteFetchStep with a stage
 * name and currentFetchStage by ref, moves a shared progress counter, bulk-saves the result and
 * shows a count notification. The steps run one at a time on pool threads, and the job data is
 * fetched inline afterwards. The session opened by InitializeFetchSession ends in
 * MarkFetchCompletedAsync on success, or in LogFetchFailureAsync from the offline branch or the
 * catch block.
 */
using ApiManager.Response;
using LiftingGear_Windows.DataModel;
using DORVERIX.Entities;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using Ookii.Dialogs.Wpf;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Threading.Tasks;
using System.Windows;

namespace LiftingGear_Windows.Classes
{
    public partial class DataProcessor : ViewModels.BaseViewModel
    {
        /// <summary>
        /// Downloads master data, then job data when a jobId is set, and stores both locally.
        /// Progress and counts are shown along the way, and the session is logged as completed or
        /// as failed with its stage.
        /// </summary>
        public async Task FetchAllData()
        {
            // Initialize fetch session
            int fetchSessionId = InitializeFetchSession();
            // Starts as "Initializing". It becomes "Master Data Fetch" before the step list and
            // "Job Data Fetch" after it. In between, ExecuteFetchStep receives it by ref for each
            // step, so a failure log carries whatever value it holds at the moment of the throw.
            string currentFetchStage = "Initializing";
            // An empty or non-numeric jobId leaves logJobId at 0 for the failure log.
            int.TryParse(FetchDataParam.jobId, out int logJobId);

            // The HUD is closed on every exit path: offline return, success, and the catch block.
            var HUD = Models.ObjHudManager.GetObject;

            // Any exception from the network check, a step or the job stage lands in the single
            // catch below. There is no per-step retry, so one failing step stops every later step.
            // The catch does not undo saves made by steps that already finished.
            try
            {
                // The counter is reset and the text shown before the network check, so even an
                // offline run refreshes this text.
                currentTaskCount = 0;
                TaskData = string.Format(Resources.Resources.GettingTasksUpdated, currentTaskCount.ToString(), totalTaskCount.ToString());

                // Connectivity is checked before any fetch. When offline, the session is logged as
                // failed with stage "Initializing" and nothing is downloaded.
                if (!await NetworkConnectionManager.IsInternetAvailable().ConfigureAwait(false))
                {
                    // The offline notice is shown on the UI thread, because the await above used
                    // ConfigureAwait(false) and may have resumed elsewhere.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Alerts _alert = new Alerts();
                        _alert.ShowNotification(Resources.Resources.NoInternetException);
                    });
                    await LogFetchFailureAsync(
                        fetchSessionId,
                        logJobId,
                        "Data fetch aborted because the device is offline.",
                        currentFetchStage).ConfigureAwait(false);
                    // This return skips MarkFetchCompletedAsync, so an offline run is recorded
                    // only as a failure.
                    HUD.Close();
                    return;
                }

                // Awaiting an empty dispatcher call lets the UI thread handle its queued work
                // before the steps start. Because the awaits use ConfigureAwait(false), the code
                // after them may run off the UI thread. That is why the UI updates below go
                // through Dispatcher.Invoke.
                await Application.Current.Dispatcher.InvokeAsync(() => { });
                // Created here, but used only by the job-stage Save...Sync calls further down, not
                // by any step in the list.
                MasterDataWorker _masterDataWorker = new MasterDataWorker();

                // currentProgress is shared by every step lambda and by the job stage. The steps
                // run strictly one after another, so no two of them update it at the same time.
                int currentProgress = 0;
                int progressPerItem = 0;
                currentFetchStage = "Master Data Fetch";

                // List order is run order. The job stage below reads AppSettings values that the
                // Organization Settings step reloads, so that step must come first. Each entry is
                // a plain Action that handles its own result, so nothing flows back to the loop.
                List<Action> fetchSteps = new List<Action>
                {
                    // Sub Categories
                    () =>
                    {
                        // currentFetchStage is passed by ref, so ExecuteFetchStep can assign it.
                        // Whatever it holds when an exception reaches the catch block is the stage
                        // that gets logged.
                        var subCatResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Fetching Sub Categories",
                            () => new SubCategory().Fetch());
                        // Steps split their share into two halves: one after the fetch and one
                        // after the save. With progressPerItem 3, each half is 3 / 2 = 1, so a
                        // step adds 2, not 3.
                        currentProgress += progressPerItem / 2;
                        // With progressPerItem at 3, the first step moves the counter from 0 to 1
                        // here and from 1 to 2 after the save. UpdateProgress is called from the
                        // pool thread that runs the step.
                        UpdateProgress(currentProgress);

                        // A null or empty list skips the save and the notification, but the second
                        // progress half below is still added.
                        if (subCatResponse.SubCategoryList != null && subCatResponse.SubCategoryList.Count > 0)
                        {
                            // savedCount is whatever BulkInsertUpdate returns. It is shown next to
                            // the server's TotalRecords, and the two are never compared.
                            int savedCount = new SubCategory().BulkInsertUpdate(subCatResponse.SubCategoryList);
                            // Steps run on a pool thread, so the notification is marshalled to the
                            // UI thread.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new Alerts().ShowNotification($"{savedCount}/{subCatResponse.TotalRecords} Sub Categories Saved Successfully.", true);
                            });
                        }
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);
                    },

                    // Corrective Action Statuses
                    () =>
                    {
                        // Same shape as the first step: fetch, half share, save if the list has
                        // items, notify, then the second half share.
                        var corStatusResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Fetching Corrective Action Status",
                            () => new CorrectiveActionStatus().Fetch());
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);

                        if (corStatusResponse.CorrectiveActionStatuses != null && corStatusResponse.CorrectiveActionStatuses.Count > 0)
                        {
                            int savedCount = new CorrectiveActionStatus().BulkInsertUpdate(corStatusResponse.CorrectiveActionStatuses);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new Alerts().ShowNotification($"{savedCount}/{corStatusResponse.TotalRecords} Corrective Action Status Saved Successfully.", true);
                            });
                        }
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);
                    },

                    // Inspection Result Options
                    () =>
                    {
                        // Only this one call is made for this step, with the fixed arguments 1 and
                        // 10000. No further pages are requested.
                        var inspResultOptionResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Fetching Inspection Result Options",
                            () => new InspectionResultOption().Fetch(1, 10000));
                        // After three steps of 2 each, the counter stands at 5 here and at 6 once
                        // this step ends.
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);

                        if (inspResultOptionResponse.InspectionPromptResultOptForMobileList != null && inspResultOptionResponse.InspectionPromptResultOptForMobileList.Count > 0)
                        {
                            int savedCount = new InspectionResultOption().BulkInsertUpdate(inspResultOptionResponse.InspectionPromptResultOptForMobileList);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new Alerts().ShowNotification($"{savedCount}/{inspResultOptionResponse.TotalRecords} Inspection Options Saved Successfully.", true);
                            });
                        }
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);
                    },

                    // Rigs
                    () =>
                    {
                        // Scoped to the logged-in user through GetLoginParameter.UserId, with a
                        // single request.
                        var rigsResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Fetching Rigs",
                            () => new Rigs().Fetch(GetLoginParameter.UserId, 1, 10000, 0));
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);

                        // Rigs is read without a null test, so this step needs both the response
                        // and its list to be non-null. A null here throws and ends the run through
                        // the catch block.
                        if (rigsResponse.Rigs.Count > 0)
                        {
                            int savedCount = new Rigs().BulkInsertUpdate(rigsResponse.Rigs);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new Alerts().ShowNotification($"{savedCount}/{rigsResponse.TotalRecords} Rigs Saved Successfully.", true);
                            });
                        }
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);
                    },

                    // Job Equipment
                    () =>
                    {
                        // Although it sits in the master list, this step is filtered by
                        // FetchDataParam.jobNo. It runs even when jobId is empty.
                        var jobEquipmentResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Fetching Job Equipment",
                            () => new JobEquipmentDAL().Fetch(FetchDataParam.jobNo, 1, 10000));
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);

                        // Unlike most steps, this one saves whenever the list is non-null, even
                        // when it is empty.
                        if (jobEquipmentResponse != null && jobEquipmentResponse.JobEquipmentsList != null)
                        {
                            int savedCount = new JobEquipmentDAL().BulkInsertUpdate(jobEquipmentResponse.JobEquipmentsList);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new Alerts().ShowNotification($"{savedCount}/{jobEquipmentResponse.TotalRecords} Job Equipment Saved Successfully.", true);
                            });
                        }
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);
                    },

                    // Jobs
                    () =>
                    {
                        // Jobs are scoped by user id, not by jobNo, so all of the user's jobs are
                        // fetched and saved here.
                        var jobsResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Fetching Jobs",
                            () => new Jobs().Fetch(GetLoginParameter.UserId, 1, 10000));
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);

                        if (jobsResponse.Jobs.Count > 0)
                        {
                            int savedCount = new Jobs().BulkInsertUpdate(jobsResponse.Jobs);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new Alerts().ShowNotification($"{savedCount}/{jobsResponse.TotalRecords} Jobs Saved Successfully.", true);
                            });
                        }
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);
                    },

                    // Customers
                    () =>
                    {
                        // Takes only the user id; the stage name and the notification both say
                        // Clients.
                        var clientsResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Fetching Clients",
                            () => new Clients().Fetch(GetLoginParameter.UserId));
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);

                        if (clientsResponse.Clients.Count > 0)
                        {
                            int savedCount = new Clients().BulkInsertUpdate(clientsResponse.Clients);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new Alerts().ShowNotification($"{savedCount}/{clientsResponse.TotalRecords} Clients Saved Successfully.", true);
                            });
                        }
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);
                    },

                    // Inspection Units
                    () =>
                    {
                        var insepctionUnitResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Fetching Inspection Units",
                            () => new InspectionUnit().Fetch());
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);

                        // This step null-checks its list before counting, like Sub Categories and
                        // Inspection Result Options.
                        if (insepctionUnitResponse.InspectionUnitList != null && insepctionUnitResponse.InspectionUnitList.Count > 0)
                        {
                            int savedCount = new InspectionUnit().BulkInsertUpdate(insepctionUnitResponse.InspectionUnitList);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new Alerts().ShowNotification($"{savedCount}/{insepctionUnitResponse.TotalRecords} Inspection Units Saved Successfully.", true);
                            });
                        }
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);
                    },

                    // Category Types
                    () =>
                    {
                        // Category types are saved in this step, one step before categories, so
                        // when both arrive they are stored in that order.
                        var catTypeResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Fetching Category Types",
                            () => new CategoryType().Fetch());
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);

                        if (catTypeResponse.CategoryTypMobileList != null && catTypeResponse.CategoryTypMobileList.Count > 0)
                        {
                            int savedCount = new CategoryType().BulkInsertUpdate(catTypeResponse.CategoryTypMobileList);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new Alerts().ShowNotification($"{savedCount}/{catTypeResponse.TotalRecords} Category Types Saved Successfully.", true);
                            });
                        }
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);
                    },

                    // Categories
                    () =>
                    {
                        // Runs after Category Types, so the types are already saved when
                        // categories are stored.
                        var catResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Fetching Categories",
                            () => new Category().Fetch());
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);

                        if (catResponse.CategoryList.Count > 0)
                        {
                            int savedCount = new Category().BulkInsertUpdate(catResponse.CategoryList);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new Alerts().ShowNotification($"{savedCount}/{catResponse.TotalRecords} Categories Saved Successfully.", true);
                            });
                        }
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);
                    },

                    // Item Types
                    () =>
                    {
                        // Item types are saved before the Item Type Categories and Item Type
                        // Manufacturers steps that follow.
                        var itemTypeResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Fetching Item Types",
                            () => new ItemType().Fetch());
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);

                        if (itemTypeResponse.ItemTypes.Count > 0)
                        {
                            int savedCount = new ItemType().BulkInsertUpdate(itemTypeResponse.ItemTypes);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new Alerts().ShowNotification($"{savedCount}/{itemTypeResponse.TotalRecords} Item Types Saved Successfully.", true);
                            });
                        }
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);
                    },

                    // Item Type Categories
                    () =>
                    {
                        // Unlike the other steps, this fetch returns the list itself, so
                        // ItemTypeCategories is both the gate and the data saved.
                        var ItemTypeCategories = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Fetching Item Type Categories",
                            () => new ItemTypeCategory().Fetch());
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);

                        if (ItemTypeCategories.Count > 0)
                        {
                            int savedCount = new ItemTypeCategory().BulkInsertUpdate(ItemTypeCategories);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // Item Type Categories come back as a bare list, so the total
                                // shown is the list count rather than a server TotalRecords.
                                new Alerts().ShowNotification($"{savedCount}/{ItemTypeCategories.Count} Item Type Categories Saved Successfully.", true);
                            });
                        }
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);
                    },

                    // Inspection Prompts
                    () =>
                    {
                        var inspectionPromptResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Fetching Inspection Prompts",
                            () => new InspectionPrompts().Fetch());
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);

                        if (inspectionPromptResponse.InspectionPromptList.Count > 0)
                        {
                            int savedCount = new InspectionPrompts().BulkInsertUpdate(inspectionPromptResponse.InspectionPromptList);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new Alerts().ShowNotification($"{savedCount}/{inspectionPromptResponse.TotalRecords} Inspection Prompts Saved Successfully.", true);
                            });
                        }
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);
                    },

                    // Criticality List
                    () =>
                    {
                        // From here to Pipe Inspection Tools, each step follows the same pattern,
                        // gated on its list's Count.
                        var criticalityResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Fetching Criticality List",
                            () => new Criticality().Fetch());
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);

                        if (criticalityResponse.CriticalityList.Count > 0)
                        {
                            int savedCount = new Criticality().BulkInsertUpdate(criticalityResponse.CriticalityList);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new Alerts().ShowNotification($"{savedCount}/{criticalityResponse.TotalRecords} Criticality List Saved Successfully.", true);
                            });
                        }
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);
                    },

                    // Sections
                    () =>
                    {
                        var sectionsResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Fetching Sections",
                            () => new Sections().Fetch());
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);

                        if (sectionsResponse.SectionDatalist.Count > 0)
                        {
                            int savedCount = new Sections().BulkInsertUpdate(sectionsResponse.SectionDatalist);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new Alerts().ShowNotification($"{savedCount}/{sectionsResponse.TotalRecords} Sections Saved Successfully.", true);
                            });
                        }
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);
                    },

                    // Manufacturers
                    () =>
                    {
                        var manufacturersResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Fetching Manufacturers",
                            () => new Manufacturer().Fetch());
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);

                        if (manufacturersResponse.ManufactureList.Count > 0)
                        {
                            int savedCount = new Manufacturer().BulkInsertUpdate(manufacturersResponse.ManufactureList);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new Alerts().ShowNotification($"{savedCount}/{manufacturersResponse.TotalRecords} Manufacturers Saved Successfully.", true);
                            });
                        }
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);
                    },

                    // Item Type Manufacturers
                    () =>
                    {
                        // Runs after both Item Types and Manufacturers have been saved.
                        var itemTypeManufacturersResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Fetching Item Type Manufacturers",
                            () => new ItemTypeManufacturer().Fetch());
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);

                        if (itemTypeManufacturersResponse.ItemType_M_List.Count > 0)
                        {
                            int savedCount = new ItemTypeManufacturer().BulkInsertUpdate(itemTypeManufacturersResponse.ItemType_M_List);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new Alerts().ShowNotification($"{savedCount}/{itemTypeManufacturersResponse.TotalRecords} Item Type Manufacturers Saved Successfully.", true);
                            });
                        }
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);
                    },

                    // Pipe Details
                    () =>
                    {
                        var pipeDetailsResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Fetching Pipe Details",
                            () => new PipeDetail().Fetch());
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);

                        if (pipeDetailsResponse.PipeDetailsList.Count > 0)
                        {
                            int savedCount = new PipeDetail().BulkInsertUpdate(pipeDetailsResponse.PipeDetailsList);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new Alerts().ShowNotification($"{savedCount}/{pipeDetailsResponse.TotalRecords} Pipe Details Saved Successfully.", true);
                            });
                        }
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);
                    },

                    // Pipe Inspection Tools
                    () =>
                    {
                        var pitResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Fetching Pipe Inspection Tools",
                            () => new PipeInspectionTool().Fetch());
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);

                        if (pitResponse.PipeInspectionToolList.Count > 0)
                        {
                            int savedCount = new PipeInspectionTool().BulkInsertUpdate(pitResponse.PipeInspectionToolList);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new Alerts().ShowNotification($"{savedCount}/{pitResponse.TotalRecords} Pipe Inspection Tools Saved Successfully.", true);
                            });
                        }
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);
                    },

                    // Standard Types
                    () =>
                    {
                        // Standard types are saved one step before the standards themselves.
                        var standardTypeResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Fetching Standard Types",
                            () => new StandardType().Fetch());
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);

                        if (standardTypeResponse.StandardTypes.Count > 0)
                        {
                            int savedCount = new StandardType().BulkInsertUpdate(standardTypeResponse.StandardTypes);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new Alerts().ShowNotification($"{savedCount}/{standardTypeResponse.TotalRecords} Standard Types Saved Successfully.", true);
                            });
                        }
                        currentProgress += progressPerItem / 2;
                        UpdateProgress(currentProgress);
                    },

                    // Standards
                    () =>
                    {
                        var standardsResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Fetching Standards",
                            () => new Standards().Fetch());
                        // Steps from here on add their full share once, right after the fetch,
                        // with no second half after the save.
                        currentProgress += progressPerItem;
                        UpdateProgress(currentProgress);

                        // The save is gated on the server's TotalRecords here, not on the list
                        // count.
                        if (standardsResponse.TotalRecords > 0)
                        {
                            // If TotalRecords is above 0 but StandardList is shorter, whatever the
                            // list holds is saved, and the notification still shows TotalRecords
                            // as the total.
                            int savedCount = new Standards().BulkInsertUpdate(standardsResponse.StandardList);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new Alerts().ShowNotification($"{savedCount}/{standardsResponse.TotalRecords} Standards Saved Successfully.", true);
                            });
                        }
                    },

                    // Inspectors
                    () =>
                    {
                        // Filtered by FetchDataParam.jobNo, like Job Equipment.
                        var inspectorsResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Fetching Inspectors",
                            () => new Inspector().Fetch(FetchDataParam.jobNo));
                        // The first twenty steps add 2 each, which is 40. These ten full-share
                        // steps add 3 each, which is 30, so the counter stands at 70 once the list
                        // finishes.
                        currentProgress += progressPerItem;
                        UpdateProgress(currentProgress);

                        if (inspectorsResponse.InspectorInfoList.Count > 0)
                        {
                            int savedCount = new Inspector().BulkInsertUpdate(inspectorsResponse.InspectorInfoList);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new Alerts().ShowNotification($"{savedCount}/{inspectorsResponse.TotalRecords} Inspectors Saved Successfully.", true);
                            });
                        }
                    },

                    // Job Inspectors
                    () =>
                    {
                        // Filtered by both rigId and jobNo from FetchDataParam.
                        var jobInspectorsResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Fetching Job Inspectors",
                            () => new JobInspector().Fetch(FetchDataParam.rigId, FetchDataParam.jobNo));
                        currentProgress += progressPerItem;
                        UpdateProgress(currentProgress);

                        if (jobInspectorsResponse.JobsInspectorList.Count > 0)
                        {
                            int savedCount = new JobInspector().BulkInsertUpdate(jobInspectorsResponse.JobsInspectorList);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new Alerts().ShowNotification($"{savedCount}/{jobInspectorsResponse.TotalRecords} Job Inspectors Saved Successfully.", true);
                            });
                        }
                    },

                    // Suspected Areas
                    () =>
                    {
                        var suspectedAreasResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Fetching Suspected Areas",
                            () => new SuspectedAreas().Fetch());
                        currentProgress += progressPerItem;
                        UpdateProgress(currentProgress);

                        if (suspectedAreasResponse.SuspectedAreasList.Count > 0)
                        {
                            int savedCount = new SuspectedAreas().BulkInsertUpdate(suspectedAreasResponse.SuspectedAreasList);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new Alerts().ShowNotification($"{savedCount}/{suspectedAreasResponse.TotalRecords} Suspected Areas Saved Successfully.", true);
                            });
                        }
                    },

                    // Asset Inventory
                    () =>
                    {
                        // Same single-share pattern, gated on the bulk list's Count.
                        var assetInventoryResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Fetching Asset Inventory",
                            () => new AssetInventoryDAL().Fetch());
                        currentProgress += progressPerItem;
                        UpdateProgress(currentProgress);

                        if (assetInventoryResponse.AssetInventoryBulkList.Count > 0)
                        {
                            int savedCount = new AssetInventoryDAL().BulkInsertUpdate(assetInventoryResponse.AssetInventoryBulkList);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new Alerts().ShowNotification($"{savedCount}/{assetInventoryResponse.TotalRecords} Asset Inventory Saved Successfully.", true);
                            });
                        }
                    },

                    // RA Category Types
                    () =>
                    {
                        var raCatResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Fetching RA Category Types",
                            () => new RACategoryDAL().Fetch());
                        currentProgress += progressPerItem;
                        UpdateProgress(currentProgress);

                        if (raCatResponse.AssetInventoryRaCatBulkList.Count > 0)
                        {
                            int savedCount = new RACategoryDAL().BulkInsertUpdate(raCatResponse.AssetInventoryRaCatBulkList);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new Alerts().ShowNotification($"{savedCount}/{raCatResponse.TotalRecords} RA Category Types Saved Successfully.", true);
                            });
                        }
                    },

                    // RA Equipment Types
                    () =>
                    {
                        var raEquipResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Fetching RA Equipment Types",
                            () => new RAEquipTypeDAL().Fetch());
                        currentProgress += progressPerItem;
                        UpdateProgress(currentProgress);

                        if (raEquipResponse.AssetInventoryEquipTypeBulkList.Count > 0)
                        {
                            int savedCount = new RAEquipTypeDAL().BulkInsertUpdate(raEquipResponse.AssetInventoryEquipTypeBulkList);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new Alerts().ShowNotification($"{savedCount}/{raEquipResponse.TotalRecords} RA Equipment Types Saved Successfully.", true);
                            });
                        }
                    },

                    // Crane Lifting Media
                    () =>
                    {
                        var craneMediaResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Fetching Crane Lifting Media",
                            () => new CraneLifingMediaDAL().Fetch());
                        currentProgress += progressPerItem;
                        UpdateProgress(currentProgress);

                        if (craneMediaResponse.MediaListBulkList.Count > 0)
                        {
                            int savedCount = new CraneLifingMediaDAL().BulkInsertUpdate(craneMediaResponse.MediaListBulkList);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                new Alerts().ShowNotification($"{savedCount}/{craneMediaResponse.TotalRecords} Crane Lifting Media Saved Successfully.", true);
                            });
                        }
                    },

                    // Organization Settings
                    () =>
                    {
                        // This step shows no count notification. Its effect is the change to
                        // AppSettings, which the job stage reads later.
                        var orgSettingsResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Fetching Organization Settings",
                            () => new OrganizationSetting().Fetch());
                        currentProgress += progressPerItem;
                        UpdateProgress(currentProgress);
                        // Settings are applied only when both the response and its settings are
                        // present. Otherwise the settings already stored stay in effect.
                        if ((orgSettingsResponse != null) && (orgSettingsResponse.settings != null))
                        {
                            // Get the application's local data directory (non-roaming, per-machine)
                            string localDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                            // Settings are written under the per-user local application data
                            // folder, then reloaded into AppSettings.
                            InspectionDAL.ApplySettings(orgSettingsResponse.settings, localDataPath);
                            // Reloading straight after writing means AppSettings.settings holds
                            // the new values before the job stage checks hasOtherInspection.
                            AppSettings.updateSettings();
                        }
                    },

                    //now need to fetch beacon info
                    () =>
                    {
                        // This first call, made without a page number, is used only for its list
                        // check and TotalCounts. Its own locations are not saved, because the loop
                        // below fetches page 1 again.
                        var locFetchResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Fetching Locations",
                            () => new Locations().Fetch(FetchDataParam.rigId));
                        currentProgress += progressPerItem;
                        UpdateProgress(currentProgress);
                        // A null or empty first list skips all paging, whatever TotalCounts says.
                        if ((locFetchResponse.Locations != null) && (locFetchResponse.Locations.Count > 0))
                        {
                            // Locations are fetched in pages of 20. For example, TotalCounts 45
                            // gives Math.Ceiling(2.25) = 3 batches, pages 1 to 3. A TotalCounts of
                            // 0 gives no batches, even when the first response has locations.
                            int totalBatch = (int)Math.Ceiling(1.0f * locFetchResponse.TotalCounts / 20);
                            // i runs from 0 to totalBatch − 1. The page sent and the stage label
                            // both use i + 1, so 3 batches request pages 1, 2 and 3.
                            for (int i = 0; i <= totalBatch - 1; i++)
                            {
                                // The loop variable is copied first, so the fetch lambda keeps
                                // this iteration's page number.
                                int currentIteration = i;
                                // Each page is fetched and saved before the next one is requested.
                                // A throw on page 2 therefore leaves page 1 saved, with "Fetching
                                // Locations - (Iteration 2)" as the stage name passed for that
                                // call.
                                LocationManagerResponse responseList = ExecuteFetchStep(
                                    fetchSessionId,
                                    ref currentFetchStage,
                                    $"Fetching Locations - (Iteration {i + 1})",
                                    () => new Locations().Fetch(FetchDataParam.rigId, currentIteration + 1));
                                //save location requests and respective picture requests offline so when the network commes we can send these request to server one by one
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    // Both saves run inside Dispatcher.Invoke, so they execute on
                                    // the UI thread while this pool thread waits. Positions are
                                    // saved before their pictures.
                                    SyncLocations syncLocations = new SyncLocations();
                                    syncLocations.SaveLocationOffline<Position>(responseList.Locations);
                                    syncLocations.SaveLocationPictures(responseList.Locations);
                                });
                            }
                        }
                    }
                };

                // The step lambdas capture progressPerItem as a variable, not a value, so setting
                // it here after the list is built still reaches every step. Integer division: 30
                // steps give 100 / 30 = 3, so the steps add about 90 in total, not 100.
                progressPerItem = 100 / fetchSteps.Count;

                foreach (Action fetchStep in fetchSteps)
                {
                    // Each step runs on a pool thread but is awaited before the next starts, so
                    // the steps run one at a time in list order. A step that throws stops the loop
                    // and jumps to the catch block.
                    await Task.Run(fetchStep).ConfigureAwait(false);
                }

                // Set only after all thirty steps succeed. A failure in the job stage carries this
                // name unless ExecuteFetchStep replaces it.
                currentFetchStage = "Job Data Fetch";

                // Marshalled to the UI thread because this code runs after a ConfigureAwait(false)
                // await. TaskData uses the "{0} - {1}/{2}" format here, not the resource format
                // string used at the start.
                Application.Current.Dispatcher.Invoke(new Action(delegate
                {
                    UpdateProgress(currentProgress);
                    TaskData = string.Format("{0} - {1}/{2}", Resources.Resources.GettingTasksUpdated, currentTaskCount, totalTaskCount);
                }));

                // Job-specific data is fetched only when a jobId is set. With an empty jobId,
                // progress stays wherever the master steps left it.
                if (FetchDataParam.jobId != "") // this we will have to do for job wise stuff
                {
                    // The job stage advances progress once before the first fetch as well as after
                    // each fetch.
                    currentProgress += progressPerItem;
                    // From 70 this gives 73. Each later job fetch adds 3: 76, 79, 82, 85, then 88
                    // and 91 for the two optional steps.
                    UpdateProgress(currentProgress);
                    // The job stage calls ExecuteFetchStep directly, not through Task.Run. These
                    // fetches and saves run in sequence on whichever thread the last await resumed
                    // on.
                    var dailyMeetingResponse = ExecuteFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        "Fetching Daily Toolbox",
                        () => new DailyMeetingDAL().Fetch(FetchDataParam.jobNo));
                    currentProgress += progressPerItem;
                    UpdateProgress(currentProgress);
                    // Gated on the server's totalItems, not on the length of the dailyMeetings
                    // list.
                    if (dailyMeetingResponse.totalItems > 0)
                    {
                        // Saved through MasterDataWorker's Sync method rather than a DAL
                        // BulkInsertUpdate. The returned count is shown against totalItems.
                        int savedCount = _masterDataWorker.SaveDailyMeetingsSync(dailyMeetingResponse.dailyMeetings);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            Alerts daly = new Alerts();
                            daly.ShowNotification($"{savedCount}/{dailyMeetingResponse.totalItems} Daily Toolbox Saved Successfully.", true);
                        });
                    }

                    // Pictures are fetched only after the meeting save has returned.
                    var dailyMeetingPicturesResponse = ExecuteFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        "Fetching Daily Toolbox Pictures",
                        () => new DailyMeetingPictures().Fetch(FetchDataParam.jobNo));
                    currentProgress += progressPerItem;
                    UpdateProgress(currentProgress);
                    if (dailyMeetingPicturesResponse.totalItems > 0)
                    {
                        int savedCount = _masterDataWorker.SaveDailyMeetingPicturesSync(dailyMeetingPicturesResponse.dailyMeetingPictures);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            Alerts pics = new Alerts();
                            pics.ShowNotification($"{savedCount}/{dailyMeetingPicturesResponse.totalItems} Daily Toolbox Pictures Saved Successfully.", true);
                        });
                    }

                    var workScopeResponse = ExecuteFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        "Fetching Work Scope",
                        () => new WorkScopeDAL().Fetch(FetchDataParam.jobNo));
                    currentProgress += progressPerItem;
                    UpdateProgress(currentProgress);
                    // Gated on WorkScopeList.Count, while the notification shows TotalRecords as
                    // the total.
                    if (workScopeResponse.WorkScopeList.Count > 0)
                    {
                        int savedCount = _masterDataWorker.SaveWorkScopeSync(workScopeResponse.WorkScopeList);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            Alerts scope = new Alerts();
                            scope.ShowNotification($"{savedCount}/{workScopeResponse.TotalRecords} Work Scope Saved Successfully.", true);
                        });
                    }

                    // SOPs are fetched by jobNo and saved through MasterDataWorker, like the work
                    // scope.
                    var sopResponse = ExecuteFetchStep(
                        fetchSessionId,
                        ref currentFetchStage,
                        "Fetching SOP",
                        () => new SOPDAL().Fetch(FetchDataParam.jobNo));
                    currentProgress += progressPerItem;
                    UpdateProgress(currentProgress);
                    // SOP save
                    if (sopResponse.SOPs.Count > 0)
                    {
                        int savedCount = _masterDataWorker.SaveSopSync(sopResponse.SOPs);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            Alerts sop = new Alerts();
                            sop.ShowNotification($"{savedCount}/{sopResponse.TotalRecords} SOP Saved Successfully.", true);
                        });
                    }

                    // This reads settings that the Organization Settings step loads through
                    // AppSettings.updateSettings. That step must stay in the list above, which
                    // runs before this point, or this flag will reflect older settings.
                    if (AppSettings.settings.hasOtherInspection)
                    {
                        // Fetched with no job or rig filter. The response is itself a list, so its
                        // Count is both the gate and the total shown.
                        var optionListResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Fetching Option Sets",
                            () => new OptionSetDAL().Fetch());
                        currentProgress += progressPerItem;
                        UpdateProgress(currentProgress);
                        // OptionSets save
                        if (optionListResponse.Count > 0)
                        {
                            int savedCount = _masterDataWorker.SaveOptionSets(optionListResponse);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                Alerts os = new Alerts();
                                os.ShowNotification($"{savedCount}/{optionListResponse.Count} Option Sets Saved Successfully.", true);
                            });
                        }
                    }
                    else
                        currentProgress += progressPerItem;

                    // When hasOtherInspection is false, both optional steps are skipped. Each else
                    // branch still adds 3 without calling UpdateProgress, so the counter reaches
                    // 91 either way before being forced to 100.
                    if (AppSettings.settings.hasOtherInspection)
                    {
                        // internal rig location fetch
                        var internalRigLocationResponse = ExecuteFetchStep(
                            fetchSessionId,
                            ref currentFetchStage,
                            "Fetching Internal Rig Locations",
                            () => new InternalRigLocation().Fetch(FetchDataParam.rigId));
                        currentProgress += progressPerItem;
                        UpdateProgress(currentProgress);
                        // InternalRigLocation Save
                        if (internalRigLocationResponse.InternalRigLocationList.Count > 0)
                        {
                            // The notification's total is the list count, not a server total.
                            var savedCount = _masterDataWorker.SaveInternalRigLocationSync(internalRigLocationResponse.InternalRigLocationList);
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                Alerts irm = new Alerts();
                                irm.ShowNotification($"{savedCount}/{internalRigLocationResponse.InternalRigLocationList.Count} Internal Rig Locations Saved Successfully.", true);
                            });
                        }
                    }
                    else
                        currentProgress += progressPerItem;

                    // Progress is forced to 100 because the integer shares never add up to it
                    // exactly.
                    currentProgress = 100; // fixing 100%
                    // On the UI thread, the bar is set to 100 and focus returns to the main window
                    // if one exists. This only happens in the job branch; with an empty jobId the
                    // bar stays at 70.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        UpdateProgress(currentProgress);

                        if (Application.Current.MainWindow != null)
                            Application.Current.MainWindow.Focus();
                    });
                }

                // The task counter text is refreshed whether or not the job stage ran.
                Application.Current.Dispatcher.Invoke(new Action(delegate
                {
                    TaskData = string.Format("{0} - {1}/{2}", Resources.Resources.GettingTasksUpdated, currentTaskCount, totalTaskCount);
                }));

                // Mark fetch session as completed and log summary
                await MarkFetchCompletedAsync(fetchSessionId).ConfigureAwait(false);

                // The HUD closes only after the completion is recorded. If MarkFetchCompletedAsync
                // throws, the catch block runs and logs a failure for the same session.
                HUD.Close();

                // Focus is given back to the main window again here, after the HUD has closed.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (Application.Current.MainWindow != null)
                        Application.Current.MainWindow.Focus();
                });
            }
            catch (Exception fetchEx)
            {
                // The HUD is closed before logging, so the error alert is not hidden behind it.
                // The logged stage is whatever currentFetchStage held when the exception was
                // thrown.
                HUD.Close();
                // Awaited before the alert is shown, so the failure is recorded for this session
                // first.
                await LogFetchFailureAsync(
                    fetchSessionId,
                    logJobId,
                    fetchEx.ToString(),
                    currentFetchStage).ConfigureAwait(false);
                // fetchEx.Message goes to the user, while the full fetchEx.ToString() goes to the
                // session log.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The alert is created and shown on the UI thread; Show is called on the
                    // object that ShowAlert returns.
                    new Alerts().ShowAlert($"Oops, there are some issues loading the Data. Details: {fetchEx.Message}. Contact the System Administrator")
                                .Show();
                });
            }
        }
    }
}
