/*
 * Turns paged bulk inspection-item responses into local SQLite rows. Each page is flattened into
 * one list per table, local rows sharing those ids are deleted in chunked IN-list statements, and
 * the lists are then bulk-inserted in batches, with a fetch-stage update before each step and
 * ThrowIfFetchCancellationRequested calls between chunks and batches. The same reflection-based id
 * extraction and chunked delete back the smaller RemoveExisting helpers for meetings, work scope,
 * IRATA hours, timesheets, assets and internal rig locations. The rest refreshes rigs, jobs and
 * clients on background tasks, resets the per-run sync error log, pushes pending UTG and piping
 * records, and clears their local rows after keeping a snapshot of sketch marks.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using DORVERIX.Entities;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels;
using System.Data.SQLite;
using LiftingGear_Windows.Views;
using System.Linq;
using System.Collections;
using System.Reflection;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.Classes
{
    public partial class DataProcessor : BaseViewModel
    {
        /// <summary>
        /// All eight out lists are assigned new empty lists before any early return, so callers can
        /// read Count without null checks. Items are copied whole with CommonMethods.CopyToList,
        /// and each item's nested child collections are appended into one page-wide list per child
        /// type.
        /// </summary>
        void SplitInspectionItemsResponse(ApiManager.Response.BulkItemsListResponse response,
            out List<InspectionItemModel> itemsList,
            out List<InspectionItemPicturesModel> itemPics,
            out List<ContainerEquipmentModel> containerEquipment,
            out List<InspectionResultModel> inspResults,
            out List<CorrectiveActionsModel> corActionsResults,
            out List<CorrectiveActionsPicturesModel> corActionPics,
            out List<CraneLiftingMediaModel> craneLiftingMediaList,
            out List<UTIReadingsModel> utiReadings)
        {
            itemsList = new List<InspectionItemModel>();
            itemPics = new List<InspectionItemPicturesModel>();
            containerEquipment = new List<ContainerEquipmentModel>();
            utiReadings = new List<UTIReadingsModel>();
            inspResults = new List<InspectionResultModel>();
            corActionsResults = new List<CorrectiveActionsModel>();
            corActionPics = new List<CorrectiveActionsPicturesModel>();
            craneLiftingMediaList = new List<CraneLiftingMediaModel>();

            // A null response, null item list or empty page leaves every list empty;
            // SaveInspectionItemsPage then stops at its itemsList.Count check, so nothing is
            // deleted or saved.
            if (response == null || response.InspectionItems == null || response.InspectionItems.Count == 0) return;

            itemsList.AddRange(CommonMethods.CopyToList<InspectionItemModel>(response.InspectionItems));

            foreach (ApiManager.Response.BulkItemResponse item in response.InspectionItems)
            {
                // A null child collection is replaced by an empty list, so that item simply adds
                // no rows of that kind.
                craneLiftingMediaList.AddRange(item.CraneLiftingMediaList ?? new List<CraneLiftingMediaModel>());
                itemPics.AddRange(item.InspectionItemPictures ?? new List<InspectionItemPicturesModel>());
                containerEquipment.AddRange(item.ContainerEquipmentList ?? new List<ContainerEquipmentModel>());
                inspResults.AddRange(item.InspectionPromtResultList ?? new List<InspectionResultModel>());
                utiReadings.AddRange(item.UTIReadingList ?? new List<UTIReadingsModel>());

                // The other child lists are filled before this check, so an item without
                // corrective actions still contributes its media, pictures, equipment, results and
                // readings.
                if (item.CorrectiveActions == null) continue;

                corActionsResults.AddRange(CommonMethods.CopyToList<CorrectiveActionsModel>(item.CorrectiveActions));

                // Corrective action pictures are nested under each corrective action, not under
                // the item, so they are gathered in this inner loop.
                foreach (ApiManager.Response.CorrectiveActionsResponse carItem in item.CorrectiveActions)
                {
                    corActionPics.AddRange(carItem.CorrectiveActionPictures ?? new List<CorrectiveActionsPicturesModel>());
                }
            }
        }

        /// <summary>
        /// Clears local rows that the incoming page will replace. Each child table is cleared both
        /// by its own ids and by the parent ItemId, so rows stored for a page item are removed even
        /// when the new page no longer lists them. Crane lifting media has no list here and is
        /// removed only through ItemId.
        /// </summary>
        void RemoveExistingInspectionItemsPageData(int sessionId, ref string currentFetchStage, int pageNumber, int totalPages, int lastSuccessfulPage,
            List<InspectionItemModel> itemsList,
            List<InspectionItemPicturesModel> itemPics,
            List<ContainerEquipmentModel> containerEquipment,
            List<InspectionResultModel> inspResults,
            List<CorrectiveActionsModel> corActionsResults,
            List<CorrectiveActionsPicturesModel> corActionPics,
            List<UTIReadingsModel> utiReadings)
        {
            // With every list null or empty, it returns before any stage update or delete.
            if ((itemsList == null || itemsList.Count == 0) &&
                (itemPics == null || itemPics.Count == 0) &&
                (inspResults == null || inspResults.Count == 0) &&
                (corActionsResults == null || corActionsResults.Count == 0) &&
                (corActionPics == null || corActionPics.Count == 0) &&
                (containerEquipment == null || containerEquipment.Count == 0) &&
                (utiReadings == null || utiReadings.Count == 0))
            {
                return;
            }

            // For page 3 of 10 this gives "3 of 10"; with totalPages 0 it gives just "3".
            string pageProgressText = totalPages > 0 ? pageNumber.ToString() + " of " + totalPages.ToString() : pageNumber.ToString();
            UpdateFetchSessionStage(sessionId, ref currentFetchStage, "Preparing local Inspection Items page " + pageProgressText + " for save", pageNumber, totalPages, lastSuccessfulPage);

            // Property names are matched exactly, so "carID" and "CarPicId" must match the model
            // property casing; an unmatched name yields an empty list and that delete is skipped.
            List<int> itemIds = GetIntPropertyValues(itemsList, "ItemId");
            List<int> itemPictureIds = GetIntPropertyValues(itemPics, "PictureId");
            List<int> containerEquipmentIds = GetIntPropertyValues(containerEquipment, "ContainerEquipmentId");
            List<int> utiReadingIds = GetIntPropertyValues(utiReadings, "UTIReadingId");
            List<int> inspectionResultIds = GetIntPropertyValues(inspResults, "InspectionPromptResultId");
            List<int> correctiveActionIds = GetIntPropertyValues(corActionsResults, "carID");
            List<int> correctiveActionPictureIds = GetIntPropertyValues(corActionPics, "CarPicId");

            // Every id list was built from the incoming page before the first delete, so the order
            // of these statements does not change which rows match. Corrective action pictures are
            // removed both by their own id and by the CarID of the incoming corrective actions.
            DeleteRowsByIds("Corrective_Actions_Pictures", "CarPicId", correctiveActionPictureIds);
            DeleteRowsByIds("Corrective_Actions_Pictures", "CarID", correctiveActionIds);
            DeleteRowsByIds("Corrective_Actions", "carID", correctiveActionIds);
            DeleteRowsByIds("Corrective_Actions", "ItemID", itemIds);
            DeleteRowsByIds("Inspection_Results", "InspectionPromptResultId", inspectionResultIds);
            DeleteRowsByIds("Inspection_Results", "ItemId", itemIds);
            DeleteRowsByIds("Inspection_Item_Pictures", "PictureId", itemPictureIds);
            DeleteRowsByIds("Inspection_Item_Pictures", "ItemId", itemIds);
            DeleteRowsByIds("ContainerEquipment", "ItemId", itemIds);
            DeleteRowsByIds("ContainerEquipment", "ContainerEquipmentId", containerEquipmentIds);
            DeleteRowsByIds("CraneLiftingMedia", "ItemId", itemIds);
            DeleteRowsByIds("ItemMaster", "ItemId", itemIds);
            DeleteRowsByIds("UTIReadings", "ItemId", itemIds);
            DeleteRowsByIds("UTIReadings", "UTIReadingId", utiReadingIds);
        }

        /// <summary>
        /// Looks up a public instance property on the static type T by name, reads it from each
        /// record and keeps it if its ToString form parses as a positive int. For values {5, 0,
        /// "5", null, -2} the result is [5]. Null records, null values, zero, negatives,
        /// non-numeric text and values outside int range are skipped, and duplicates are removed.
        /// </summary>
        List<int> GetIntPropertyValues<T>(IEnumerable<T> records, string propertyName)
        {
            List<int> values = new List<int>();
            if (records == null || string.IsNullOrWhiteSpace(propertyName)) return values;

            PropertyInfo property = typeof(T).GetProperty(propertyName);
            if (property == null) return values;

            foreach (T record in records)
            {
                if (record == null) continue;

                object rawValue = property.GetValue(record, null);
                if (rawValue == null) continue;

                int intValue;
                if (int.TryParse(rawValue.ToString(), out intValue) && intValue > 0)
                {
                    values.Add(intValue);
                }
            }

            return values.Distinct().ToList();
        }

        /// <summary>
        /// Deletes in chunks of 250 ids per statement; 600 distinct positive ids run as three
        /// statements of 250, 250 and 100. Table and column names are placed into the SQL text
        /// exactly as given, so they must match the schema.
        /// </summary>
        void DeleteRowsByIds(string tableName, string columnName, List<int> ids)
        {
            if (string.IsNullOrWhiteSpace(tableName) || string.IsNullOrWhiteSpace(columnName) || ids == null || ids.Count == 0) return;

            // Non-positive ids and duplicates are removed again here, because callers can pass any
            // list.
            List<int> distinctIds = ids.Where(x => x > 0).Distinct().ToList();
            if (distinctIds.Count == 0) return;

            const int chunkSize = 250;
            for (int index = 0; index < distinctIds.Count; index += chunkSize)
            {
                // This check runs before each chunk, so chunks deleted earlier stay deleted if it
                // stops the loop.
                ThrowIfFetchCancellationRequested();
                string idList = string.Join(",", distinctIds.Skip(index).Take(chunkSize));
                if (string.IsNullOrWhiteSpace(idList)) continue;

                string query = "DELETE FROM " + tableName + " WHERE " + columnName + " IN (" + idList + ");";
                // A failing chunk is only logged; the loop moves on to the next chunk and the
                // caller goes on to insert as if the delete had worked.
                try
                {
                    SQLiteHelper.ExecuteQuery(query, false, false, null);
                }
                catch (Exception ex)
                {
                    CommonMethods.LogError(ex.Message, "DataProcessor.DeleteRowsByIds", false);
                }
            }
        }

        /// <summary>
        /// Handles one fetched page: split, delete matching local rows, then insert items and each
        /// child type in a fixed order. The saved counts are ref totals, so each page adds to what
        /// earlier pages saved.
        /// </summary>
        void SaveInspectionItemsPage(int sessionId, ref string currentFetchStage, int pageNumber, int totalPages, int lastSuccessfulPage, ApiManager.Response.BulkItemsListResponse response,
            ref int savedItems, ref int savedItemPictures, ref int savedContainerEquipment, ref int savedInspectionResults,
            ref int savedCorrectiveActions, ref int savedCorrectiveActionPictures, ref int savedCraneLiftingMedia, ref int savedUTIReadings)
        {
            List<InspectionItemModel> itemsList;
            List<InspectionItemPicturesModel> itemPics;
            List<ContainerEquipmentModel> containerEquipment;
            List<InspectionResultModel> inspResults;
            List<CorrectiveActionsModel> corActionsResults;
            List<CorrectiveActionsPicturesModel> corActionPics;
            List<CraneLiftingMediaModel> craneLiftingMediaList;
            List<UTIReadingsModel> utiReadings;

            SplitInspectionItemsResponse(response, out itemsList, out itemPics, out containerEquipment,
                out inspResults, out corActionsResults, out corActionPics, out craneLiftingMediaList, out utiReadings);

            // Child rows come only from items, so an empty item list means the whole page is
            // empty.
            if (itemsList.Count == 0) return;

            string pageProgressText = totalPages > 0 ? pageNumber.ToString() + " of " + totalPages.ToString() : pageNumber.ToString();

            // All deletes finish before the first insert, so the inserts go into tables that no
            // longer hold rows for these ids.
            RemoveExistingInspectionItemsPageData(sessionId, ref currentFetchStage, pageNumber, totalPages, lastSuccessfulPage,
                itemsList, itemPics, containerEquipment, inspResults, corActionsResults, corActionPics, utiReadings);

            UpdateFetchSessionStage(sessionId, ref currentFetchStage, "Saving Inspection Items page " + pageProgressText + " locally", pageNumber, totalPages, lastSuccessfulPage);
            // Items are saved in one BulkInsertUpdate call for the whole page; only child lists
            // are split into batches of 100 or 250.
            savedItems += new InspectionItem().BulkInsertUpdate(itemsList);

            UpdateFetchSessionStage(sessionId, ref currentFetchStage, "Saving Inspection Item Pictures for page " + pageProgressText + " locally", pageNumber, totalPages, lastSuccessfulPage);
            savedItemPictures += SaveListInBatches(itemPics, 100, delegate(List<InspectionItemPicturesModel> batch)
            {
                return new InspectionItemPictures().BulkInsertUpdate(batch);
            });

            UpdateFetchSessionStage(sessionId, ref currentFetchStage, "Saving Container Equipment for page " + pageProgressText + " locally", pageNumber, totalPages, lastSuccessfulPage);
            savedContainerEquipment += SaveListInBatches(containerEquipment, 100, delegate(List<ContainerEquipmentModel> batch)
            {
                return new ContainerEquipDAL().BulkInsertUpdate(batch);
            });

            UpdateFetchSessionStage(sessionId, ref currentFetchStage, "Saving Inspection Results for page " + pageProgressText + " locally", pageNumber, totalPages, lastSuccessfulPage);
            savedInspectionResults += SaveListInBatches(inspResults, 250, delegate(List<InspectionResultModel> batch)
            {
                return new InspectionResults().BulkInsertUpdate(batch);
            });

            UpdateFetchSessionStage(sessionId, ref currentFetchStage, "Saving Corrective Actions for page " + pageProgressText + " locally", pageNumber, totalPages, lastSuccessfulPage);
            savedCorrectiveActions += SaveListInBatches(corActionsResults, 250, delegate(List<CorrectiveActionsModel> batch)
            {
                return new CorrectiveActions().BulkInsertUpdate(batch);
            });

            UpdateFetchSessionStage(sessionId, ref currentFetchStage, "Saving Corrective Action Pictures for page " + pageProgressText + " locally", pageNumber, totalPages, lastSuccessfulPage);
            savedCorrectiveActionPictures += SaveListInBatches(corActionPics, 100, delegate(List<CorrectiveActionsPicturesModel> batch)
            {
                return new CorrectiveActionsPictures().BulkInsertUpdate(batch);
            });

            UpdateFetchSessionStage(sessionId, ref currentFetchStage, "Saving Crane Lifting Media for page " + pageProgressText + " locally", pageNumber, totalPages, lastSuccessfulPage);
            savedCraneLiftingMedia += SaveListInBatches(craneLiftingMediaList, 250, delegate(List<CraneLiftingMediaModel> batch)
            {
                return new CraneLifingMediaDAL().BulkInsertUpdate(batch);
            });

            UpdateFetchSessionStage(sessionId, ref currentFetchStage, "Saving UTI Readings for page " + pageProgressText + " locally", pageNumber, totalPages, lastSuccessfulPage);
            savedUTIReadings += SaveListInBatches(utiReadings, 100, delegate(List<UTIReadingsModel> batch)
            {
                return new UTIReadingsDAL().BulkInsertUpdate(batch);
            });
        }

        /// <summary>
        /// Slices the list with Skip and Take and adds up what saveBatch returns for each slice.
        /// With 230 records and a batch size of 100, saveBatch runs three times, on 100, 100 and 30
        /// records. A null or empty list or a null delegate returns 0, and a batch size of zero or
        /// less falls back to 100.
        /// </summary>
        int SaveListInBatches<T>(List<T> records, int batchSize, Func<List<T>, int> saveBatch)
        {
            if (records == null || records.Count == 0 || saveBatch == null) return 0;
            if (batchSize <= 0) batchSize = 100;

            int savedCount = 0;
            for (int index = 0; index < records.Count; index += batchSize)
            {
                // ThrowIfFetchCancellationRequested runs before and after each batch, so a stop
                // happens only between saves and batches already written stay written.
                ThrowIfFetchCancellationRequested();
                List<T> batch = records.Skip(index).Take(batchSize).ToList();
                savedCount += saveBatch(batch);
                ThrowIfFetchCancellationRequested();
            }

            return savedCount;
        }

        /// <summary>
        /// Meeting pictures are removed by their own id and by the meeting id before the meeting
        /// rows themselves.
        /// </summary>
        void RemoveExistingDailyMeetingData(List<DailyMeetingModel> dailyMeetings, List<DailyMeetingPicturesModel> dailyMeetingPictures)
        {
            List<int> meetingIds = GetIntPropertyValues(dailyMeetings, "DailyMeetingId");
            List<int> meetingPictureIds = GetIntPropertyValues(dailyMeetingPictures, "PictureId");

            DeleteRowsByIds("Daily_Meeting_Pictures", "PictureId", meetingPictureIds);
            DeleteRowsByIds("Daily_Meeting_Pictures", "DailyMeetingId", meetingIds);
            DeleteRowsByIds("DailyMeeting", "DailyMeetingId", meetingIds);
        }

        /// <summary>
        /// Deleting by DailyMeetingId also removes every local work scope row under those meetings,
        /// including rows the incoming list no longer contains.
        /// </summary>
        void RemoveExistingWorkScopeData(List<WorkScopeModel> workScopeList)
        {
            List<int> workScopeIds = GetIntPropertyValues(workScopeList, "WorkScopeId");
            List<int> dailyMeetingIds = GetIntPropertyValues(workScopeList, "DailyMeetingId");

            DeleteRowsByIds("DailyWrokScope", "WorkScopeId", workScopeIds);
            DeleteRowsByIds("DailyWrokScope", "DailyMeetingId", dailyMeetingIds);
        }

        /// <summary>
        /// Deleting by InspectorId removes every local hours row for the inspectors in the list,
        /// not only the rows being replaced.
        /// </summary>
        void RemoveExistingIRATAHoursData(List<IRATAHoursModel> irataHoursList)
        {
            List<int> irataExpIds = GetIntPropertyValues(irataHoursList, "IRATAExpId");
            List<int> inspectorIds = GetIntPropertyValues(irataHoursList, "InspectorId");

            DeleteRowsByIds("IRATAHours", "IRATAExpId", irataExpIds);
            DeleteRowsByIds("IRATAHours", "InspectorId", inspectorIds);
        }

        /// <summary>
        /// Only rows whose TimeSheetId appears in the incoming list are removed.
        /// </summary>
        void RemoveExistingTimeSheetData(List<TimeSheetModel> timeSheetList)
        {
            List<int> timeSheetIds = GetIntPropertyValues(timeSheetList, "TimeSheetId");
            DeleteRowsByIds("TimeSheet", "TimeSheetId", timeSheetIds);
        }

        /// <summary>
        /// Asset rows are removed by their own id and by the TimeSheetId they belong to.
        /// </summary>
        void RemoveExistingTimeSheetAssetData(List<TimeSheetAssetInventoryModel> assetList)
        {
            List<int> assetIds = GetIntPropertyValues(assetList, "TimeSheetAssetInventoryId");
            List<int> assetTimeSheetIds = GetIntPropertyValues(assetList, "TimeSheetId");

            DeleteRowsByIds("TimeSheetAssetInventory", "TimeSheetAssetInventoryId", assetIds);
            DeleteRowsByIds("TimeSheetAssetInventory", "TimeSheetId", assetTimeSheetIds);
        }

        /// <summary>
        /// Removal is by the Id property alone.
        /// </summary>
        void RemoveExistingInternalRigLocationData(List<InternalRigLocationModel> internalLocations)
        {
            List<int> internalLocationIds = GetIntPropertyValues(internalLocations, "Id");
            DeleteRowsByIds("InternalRigLocation", "Id", internalLocationIds);
        }

        /// <summary>
        /// Starts a background task without waiting for it, so the caller returns at once. Clients,
        /// rigs and jobs are fetched as page 1 with a page size of 10000 and bulk inserted without
        /// clearing local rows first. Only the client count is sent through InformUI.
        /// </summary>
        public void GetInitialData()
        {
            Task.Factory.StartNew(() =>
            {
                // Clients can still be refreshed without blocking the normal app usage.
                ApiManager.Response.ClientsListResponse responses = new Clients().Fetch(GetLoginParameter.UserId, 1, 10000, 0);
                if (responses.Clients.Count > 0)
                {
                    var affectedRows = new Clients().BulkInsertUpdate(responses.Clients);
                    InformUI(affectedRows + "/" + responses.TotalRecords + " Clients Saved Successfully.", true);
                }

                ApiManager.Response.RigsListResponse rigs = new Rigs().Fetch(GetLoginParameter.UserId, 1, 10000, 0);
                if (rigs.Rigs.Count > 0)
                {
                    var affectedRows = new Rigs().BulkInsertUpdate(rigs.Rigs);
                }

                ApiManager.Response.JobsListResponse jobs = new Jobs().Fetch(GetLoginParameter.UserId, 1, 10000);
                if (jobs.Jobs.Count > 0)
                {
                    var affectedRows = new Jobs().BulkInsertUpdate(jobs.Jobs);
                }

                // The closing notification is shown on the UI thread through the dispatcher
                // because this code runs on a worker thread.
                Application.Current.Dispatcher.Invoke(delegate
                {
                    new Alerts().ShowNotification("System Initialized Successfully.", true);
                });
            });
        }

        /// <summary>
        /// Returns early when EnsureInternetAvailableForServerOperation reports no connection.
        /// Otherwise it clears the sync error log, shows a progress bar that cannot be cancelled,
        /// and does the fetching on a background task.
        /// </summary>
        public void DefaultOrRefreshData()
        {
            if (!EnsureInternetAvailableForServerOperation("Fetch latest rig data", true))
                return;

            ResetSyncErrorLog();
            progressBar = new frmProgressBar();
            progressBar.IsCancelVisible = false;
            progressBar.Progress = 0;
            progressBar.Show();
            progressBar.Start();

            Task.Factory.StartNew(() =>
            {
                // The progress bar is a UI object, so the worker reaches it only through the
                // dispatcher.
                Application.Current.Dispatcher.Invoke(delegate
                {
                    progressBar.Start();
                });

                try
                {
                    // Local rigs, jobs and clients are each cleared only once their fresh list has
                    // arrived, so a failed fetch keeps the rows already stored.
                    int total = 33;
                    int completed = 0;

                    // get rigs

                    ApiManager.Response.RigsListResponse rigs = new LiftingGear_Windows.DAL.Rigs().Fetch(GetLoginParameter.UserId, 1, 10000, 0);

                    completed += total / 2;
                    UpdateProgress(completed);

                    // An empty rig list is treated like a failed fetch: nothing is cleared and the
                    // stored rigs stay.
                    if (rigs.Rigs != null && rigs.Rigs.Count > 0)
                    {
                        new LiftingGear_Windows.DAL.Rigs().Clear();
                        var affectedRows = new LiftingGear_Windows.DAL.Rigs().BulkInsertUpdate(rigs.Rigs);

                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            new Alerts().ShowNotification(affectedRows + "/" + rigs.TotalRecords + " Rigs Saved Successfully.", true);
                        });
                    }
                    completed += total / 2;
                    UpdateProgress(completed);

                    ApiManager.Response.JobsListResponse jobs = new Jobs().Fetch(GetLoginParameter.UserId, 1, 10000);
                    completed += total / 2;
                    UpdateProgress(completed);
                    if (jobs.Jobs.Count > 0)
                    {
                        new LiftingGear_Windows.DAL.Jobs().Clear();
                        var affectedRows = new Jobs().BulkInsertUpdate(jobs.Jobs);
                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            new Alerts().ShowNotification(affectedRows + "/" + jobs.TotalRecords + " Jobs Saved Successfully.", true);
                        });
                    }
                    completed += total / 2;
                    UpdateProgress(completed);
                    ApiManager.Response.ClientsListResponse clients = new Clients().Fetch(GetLoginParameter.UserId, 1, 10000, 0);
                    completed += total / 2;
                    UpdateProgress(completed);
                    if (clients.Clients.Count > 0)
                    {
                        new LiftingGear_Windows.DAL.Clients().Clear();
                        var affectedRows = new Clients().BulkInsertUpdate(clients.Clients);
                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            new Alerts().ShowNotification(affectedRows + "/" + clients.TotalRecords + " Clients Saved Successfully.", true);
                        });
                    }

                    completed += total / 2;
                    UpdateProgress(completed);
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        progressBar.Close();
                    });

                    // OnCompleted is raised with null sender and arguments only after a run
                    // without exceptions, once the progress bar has closed.
                    if (OnCompleted != null)
                        OnCompleted(null, null);
                }
                catch (Exception ex)
                {
                    // On failure the progress bar is closed, then the exception message and any
                    // inner exception message are shown one after the other; OnCompleted is not
                    // raised.
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        progressBar.Close();
                    });
                    MessageBox.Show(ex.Message);
                    if (ex.InnerException != null)
                        MessageBox.Show(ex.InnerException.Message);
                }
            });
        }

        /// <summary>
        /// Copies each bulk response into a model. Null ids become 0, null created and modified
        /// dates become DateTime.MinValue, and text and measurement fields are copied as they are.
        /// Select needs a non-null list.
        /// </summary>
        private List<UTMInspectionModel> MapToUTMInspectionModel(List<ApiManager.Response.BulkUTMItemResponse> responseList)
        {
            return responseList.Select(item => new UTMInspectionModel
            {
                UTMInspectId = item.UTMInspectId ?? 0,
                ItemtypeId = item.ItemtypeId ?? 0,
                JobNo = item.JobNo ?? 0,
                InspectorId = item.InspectorId ?? 0,
                StandardId = item.StandardId ?? 0,
                SubcategoryId = item.SubcategoryId ?? 0,
                CategoryId = item.CategoryId ?? 0,
                SerialNumber = item.SerialNumber,
                Representative = item.Representative,
                OrgThk = item.OrgThk,
                RuleThk = item.RuleThk,
                MaxAllowDim = item.MaxAllowDim,
                GaugedPort = item.GaugedPort,
                GaugedStarboard = item.GaugedStarboard,
                DimPort = item.DimPort,
                DimPortPct = item.DimPortPct,
                DimStarboard = item.DimStarboard,
                DimStarboardPct = item.DimStarboardPct,
                Comments = item.Comments,
                CreatedOn = item.CreatedOn ?? DateTime.MinValue,
                CreatedBy = item.CreatedBy,
                ModifiedOn = item.ModifiedOn ?? DateTime.MinValue,
                ModifiedBy = item.ModifiedBy
            }).ToList();
        }

        /// <summary>
        /// The log file sits in the application base directory, so every run writes to the same
        /// path.
        /// </summary>
        private string GetSyncErrorLogFilePath()
        {
            return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sync_errlogs.txt");
        }

        /// <summary>
        /// Under _syncWarningLock both warning counters are set to zero and the file is overwritten
        /// with a timestamped header, so it holds only the current run. If the write fails, the
        /// error is logged and the counters stay reset.
        /// </summary>
        private void ResetSyncErrorLog()
        {
            lock (_syncWarningLock)
            {
                _syncWarningCount = 0;
                _syncWarningRecordCount = 0;

                try
                {
                    string header = "Sync started on: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + Environment.NewLine +
                                    "Only warnings/errors from this sync run are shown in this file." + Environment.NewLine + Environment.NewLine;

                    System.IO.File.WriteAllText(GetSyncErrorLogFilePath(), header);
                }
                catch (Exception ex)
                {
                    CommonMethods.LogError(ex.Message, "DataProcessor.ResetSyncErrorLog", false);
                }
            }
        }

        /// <summary>
        /// Pushes pending UTG rows first and piping rows second, and records any non-empty returned
        /// message as a warning under that source's label. An exception in the UTG call skips the
        /// piping call and is logged under "UTG Inspections".
        /// </summary>
        private void SyncPendingUtgRecords()
        {
            try
            {
                string utgMessage = new UTGInspectionDAL((int)UTGDataSources.UTG).SyncPending();
                if (!string.IsNullOrWhiteSpace(utgMessage))
                    LogSyncWarning("UTG Inspections", utgMessage, null, 0);

                string pipingMessage = new UTGInspectionDAL((int)UTGDataSources.Piping).SyncPending();
                if (!string.IsNullOrWhiteSpace(pipingMessage))
                    LogSyncWarning("Piping Visual", pipingMessage, null, 0);
            }
            catch (Exception ex)
            {
                LogSyncWarning("UTG Inspections", ex.Message, ex, 0);
            }
        }

        /// <summary>
        /// Reads the marks only while the field is null, so a second call keeps the first snapshot
        /// instead of reading again.
        /// </summary>
        private void RememberSketchMarks()
        {
            if (_sketchMarksBeforeClear != null)
                return;

            _sketchMarksBeforeClear = new UTGItemPictureDAL().ReadSketchMarks();
        }

        /// <summary>
        /// The snapshot is taken before either clear, so it holds the marks stored before this
        /// clear ran.
        /// </summary>
        private void ClearUtgAndPipingLocal()
        {
            RememberSketchMarks();

            new UTGInspectionDAL((int)UTGDataSources.UTG).Clear();
            new UTGInspectionDAL((int)UTGDataSources.Piping).Clear();
        }
    }
}
