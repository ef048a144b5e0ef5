/*
 * Downloads reference lists one at a time, stores each in the local database through its DAL
 * class's BulkInsertUpdate, and reports the saved count on the UI thread. Every method follows the
 * same shape. ExecuteFetchStep runs the fetch under the given session id and stage label. The
 * running progress counter then moves by half the item's share, the list is saved if the guard
 * allows, and the counter moves by the second half. The caller owns the progress counter and the
 * stage text, which are passed by reference so each step builds on the values the previous step
 * left. Rigs, Jobs and Clients pass the logged-in user id, and job equipment passes the job number
 * from FetchDataParam.
 */
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.Classes
{
    public partial class DataProcessor : BaseViewModel
    {
        #region Fetch reference lists

        /// <summary>
        /// Saves sub categories. The step order here is repeated in every other method of this
        /// region, so a change to that order usually belongs in all of them.
        /// </summary>
        private void FetchSubCategory(int fetchSessionId, ref string currentFetchStage, ref int CurrentProgress, int progressPerItem)
        {
            // ExecuteFetchStep receives the session id, the stage variable by reference and the
            // label for this step, and returns the response produced by the lambda's Fetch call.
            SubCategoryListResponse subCatResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Sub Categories", () => new DAL.SubCategory().Fetch(1, 10000));
            // Integer division: with a progressPerItem of 5, each half adds 2, so the whole step
            // moves the counter by 4 rather than 5; an even share such as 10 adds exactly 5 plus
            // 5.
            CurrentProgress += (progressPerItem / 2);
            UpdateProgress(CurrentProgress);
            // Saving and the notification happen only when the list is present and has entries;
            // otherwise the method just completes its progress.
            if (subCatResponse.SubCategoryList != null && subCatResponse.SubCategoryList.Count > 0)
            {
                // count is the number BulkInsertUpdate returns, which the notice shows against the
                // response's TotalRecords, for example 98/100.
                int count = new DAL.SubCategory().BulkInsertUpdate(subCatResponse.SubCategoryList);
                // Dispatcher.Invoke runs the notification on the UI thread and blocks this thread
                // until it finishes, so the second progress update comes after the notice is
                // shown.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    new Alerts().ShowNotification(count.ToString() + "/" + subCatResponse.TotalRecords.ToString() + " Sub Categories Saved Successfully.", true);
                });
            }
            // This second half is added even when nothing was saved, so the counter advances by
            // the same amount for an empty list as for a full one.
            CurrentProgress += (progressPerItem / 2);
            UpdateProgress(CurrentProgress);
        }

        private void FetchCorrectiveActionStatus(int fetchSessionId, ref string currentFetchStage, ref int CurrentProgress, int progressPerItem)
        {
            // Corrective action statuses follow the same flow; their Fetch takes only the 1 and
            // 10000 arguments.
            CorrectiveActionStatusListResponse corStatusResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Corrective Action Status", () => new DAL.CorrectiveActionStatus().Fetch(1, 10000));
            CurrentProgress += (progressPerItem / 2);
            UpdateProgress(CurrentProgress);
            // Same null-and-empty guard as sub categories, applied to CorrectiveActionStatuses.
            if (corStatusResponse.CorrectiveActionStatuses != null && corStatusResponse.CorrectiveActionStatuses.Count > 0)
            {
                int count = new DAL.CorrectiveActionStatus().BulkInsertUpdate(corStatusResponse.CorrectiveActionStatuses);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    new Alerts().ShowNotification(count.ToString() + "/" + corStatusResponse.TotalRecords.ToString() + " Corrective Action Status Saved Successfully.", true);
                });
            }
            CurrentProgress += (progressPerItem / 2);
            UpdateProgress(CurrentProgress);
        }

        private void FetchInspectionResultOption(int fetchSessionId, ref string currentFetchStage, ref int CurrentProgress, int progressPerItem)
        {
            // Inspection result options are read from InspectionPromptResultOptForMobileList on
            // the response.
            InspectionResultOptionListResponse inspResultOptionResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Inspection Result Options", () => new DAL.InspectionResultOption().Fetch(1, 10000));
            CurrentProgress += (progressPerItem / 2);
            UpdateProgress(CurrentProgress);
            if (inspResultOptionResponse.InspectionPromptResultOptForMobileList != null && inspResultOptionResponse.InspectionPromptResultOptForMobileList.Count > 0)
            {
                int count = new DAL.InspectionResultOption().BulkInsertUpdate(inspResultOptionResponse.InspectionPromptResultOptForMobileList);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    new Alerts().ShowNotification(count.ToString() + "/" + inspResultOptionResponse.TotalRecords.ToString() + " Inspection Options Saved Successfully.", true);
                });
            }
            // Completes this item's share after the optional save.
            CurrentProgress += (progressPerItem / 2);
            UpdateProgress(CurrentProgress);
        }

        private void FetchRigs(int fetchSessionId, ref string currentFetchStage, ref int CurrentProgress, int progressPerItem)
        {
            // Rigs are requested with the logged-in user's id, followed by 1, 10000 and a trailing
            // 0.
            RigsListResponse rigsResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Rigs", () => new DAL.Rigs().Fetch(GetLoginParameter.UserId, 1, 10000, 0));
            CurrentProgress += (progressPerItem / 2);
            UpdateProgress(CurrentProgress);
            // This check reads Rigs.Count directly with no null test, so it relies on the response
            // and its list being non-null.
            if (rigsResponse.Rigs.Count > 0)
            {
                int count = new DAL.Rigs().BulkInsertUpdate(rigsResponse.Rigs);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    new Alerts().ShowNotification(count.ToString() + "/" + rigsResponse.TotalRecords.ToString() + " Rigs Saved Successfully.", true);
                });
            }
            CurrentProgress += (progressPerItem / 2);
            UpdateProgress(CurrentProgress);
        }

        private void FetchJobEquipment(int fetchSessionId, ref string currentFetchStage, ref int CurrentProgress, int progressPerItem)
        {
            // Job equipment uses the job number held in FetchDataParam.jobNo at the moment the
            // fetch runs.
            JobEquipmentResponse jobEquipmentResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Job Equipment", () => new DAL.JobEquipmentDAL().Fetch(FetchDataParam.jobNo, 1, 10000));
            CurrentProgress += (progressPerItem / 2);
            UpdateProgress(CurrentProgress);
            // This guard tests for a null response and a null list but not for an empty one, so an
            // empty list is still passed to BulkInsertUpdate and the notice still appears.
            if (jobEquipmentResponse != null && jobEquipmentResponse.JobEquipmentsList != null)
            {
                int count = new DAL.JobEquipmentDAL().BulkInsertUpdate(jobEquipmentResponse.JobEquipmentsList);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    new Alerts().ShowNotification(count.ToString() + "/" + jobEquipmentResponse.TotalRecords.ToString() + " Job Equipment Saved Successfully.", true);
                });
            }
            // Progress moves on regardless of whether job equipment was saved.
            CurrentProgress += (progressPerItem / 2);
            UpdateProgress(CurrentProgress);
        }

        private void FetchJobs(int fetchSessionId, ref string currentFetchStage, ref int CurrentProgress, int progressPerItem)
        {
            // Jobs are fetched with the logged-in user's id.
            JobsListResponse jobsResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Jobs", () => new DAL.Jobs().Fetch(GetLoginParameter.UserId, 1, 10000));
            CurrentProgress += (progressPerItem / 2);
            UpdateProgress(CurrentProgress);
            // As with rigs, only Count is tested, so the response and its Jobs list must be
            // non-null here.
            if (jobsResponse.Jobs.Count > 0)
            {
                int count = new DAL.Jobs().BulkInsertUpdate(jobsResponse.Jobs);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    new Alerts().ShowNotification(count.ToString() + "/" + jobsResponse.TotalRecords.ToString() + " Jobs Saved Successfully.", true);
                });
            }
            CurrentProgress += (progressPerItem / 2);
            UpdateProgress(CurrentProgress);
        }

        private void FetchClients(int fetchSessionId, ref string currentFetchStage, ref int CurrentProgress, int progressPerItem)
        {
            // Clients pass the logged-in user's id with a trailing 0, the same argument pattern as
            // rigs.
            ClientsListResponse clientsResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Clients", () => new DAL.Clients().Fetch(GetLoginParameter.UserId, 1, 10000, 0));
            CurrentProgress += (progressPerItem / 2);
            UpdateProgress(CurrentProgress);
            // Count-only check, so a null Clients list is not tolerated here.
            if (clientsResponse.Clients.Count > 0)
            {
                int count = new DAL.Clients().BulkInsertUpdate(clientsResponse.Clients);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    new Alerts().ShowNotification(count.ToString() + "/" + clientsResponse.TotalRecords.ToString() + " Clients Saved Successfully.", true);
                });
            }
            CurrentProgress += (progressPerItem / 2);
            UpdateProgress(CurrentProgress);
        }

        private void FetchInspectionUnit(int fetchSessionId, ref string currentFetchStage, ref int CurrentProgress, int progressPerItem)
        {
            // Inspection units pass 0, null and an empty string after 1 and 10000.
            InspectionUnitListResponse insepctionUnitResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Inspection Units", () => new DAL.InspectionUnit().Fetch(1, 10000, 0, null, ""));
            CurrentProgress += (progressPerItem / 2);
            UpdateProgress(CurrentProgress);
            // Saving runs only when InspectionUnitList is present and not empty.
            if (insepctionUnitResponse.InspectionUnitList != null && insepctionUnitResponse.InspectionUnitList.Count > 0)
            {
                int count = new DAL.InspectionUnit().BulkInsertUpdate(insepctionUnitResponse.InspectionUnitList);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    new Alerts().ShowNotification(count.ToString() + "/" + insepctionUnitResponse.TotalRecords.ToString() + " Inspection Units Saved Successfully.", true);
                });
            }
            CurrentProgress += (progressPerItem / 2);
            UpdateProgress(CurrentProgress);
        }

        private void FetchCategoryTypes(int fetchSessionId, ref string currentFetchStage, ref int CurrentProgress, int progressPerItem)
        {
            // Category types are read from CategoryTypMobileList on the response.
            CategoryTypeListResponse catTypeResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Category Types", () => new DAL.CategoryType().Fetch(1, 10000));
            CurrentProgress += (progressPerItem / 2);
            UpdateProgress(CurrentProgress);
            // Same null-and-empty guard as sub categories.
            if (catTypeResponse.CategoryTypMobileList != null && catTypeResponse.CategoryTypMobileList.Count > 0)
            {
                int count = new DAL.CategoryType().BulkInsertUpdate(catTypeResponse.CategoryTypMobileList);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    new Alerts().ShowNotification(count.ToString() + "/" + catTypeResponse.TotalRecords.ToString() + " Category Types Saved Successfully.", true);
                });
            }
            CurrentProgress += (progressPerItem / 2);
            UpdateProgress(CurrentProgress);
        }

        private void FetchCategories(int fetchSessionId, ref string currentFetchStage, ref int CurrentProgress, int progressPerItem)
        {
            // Categories use the plain 1 and 10000 arguments.
            CategoryListResponse catResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Categories", () => new DAL.Category().Fetch(1, 10000));
            CurrentProgress += (progressPerItem / 2);
            UpdateProgress(CurrentProgress);
            // Only Count is tested, so CategoryList must be non-null.
            if (catResponse.CategoryList.Count > 0)
            {
                int count = new DAL.Category().BulkInsertUpdate(catResponse.CategoryList);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    new Alerts().ShowNotification(count.ToString() + "/" + catResponse.TotalRecords.ToString() + " Categories Saved Successfully.", true);
                });
            }
            CurrentProgress += (progressPerItem / 2);
            UpdateProgress(CurrentProgress);
        }

        private void FetchItemTypes(int fetchSessionId, ref string currentFetchStage, ref int CurrentProgress, int progressPerItem)
        {
            // Item types also pass the strings "CreatedOn" and "DESC" after 1, 10000, 0 and null,
            // and end with an empty string.
            ItemTypesListResponse itemTypeResponse = ExecuteFetchStep(fetchSessionId, ref currentFetchStage, "Fetching Item Types", () => new DAL.ItemType().Fetch(1, 10000, 0, null, "CreatedOn", "DESC", ""));
            CurrentProgress += (progressPerItem / 2);
            UpdateProgress(CurrentProgress);
            // Count-only check on ItemTypes, like rigs, jobs and categories.
            if (itemTypeResponse.ItemTypes.Count > 0)
            {
                int count = new DAL.ItemType().BulkInsertUpdate(itemTypeResponse.ItemTypes);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    new Alerts().ShowNotification(count.ToString() + "/" + itemTypeResponse.TotalRecords.ToString() + " Item Types Saved Successfully.", true);
                });
            }
            // Last half-share of this item, leaving the counter at its entry value plus twice
            // progressPerItem / 2.
            CurrentProgress += (progressPerItem / 2);
            UpdateProgress(CurrentProgress);
        }
        #endregion
    }
}
