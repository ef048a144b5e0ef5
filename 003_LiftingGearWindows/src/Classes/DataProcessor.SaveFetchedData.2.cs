/*
 * Takes paged bulk responses of inspection items, flattens them into one list per child table,
 * clears the local SQLite rows those lists will replace, and saves them in batches while reporting
 * each stage through UpdateFetchSessionStage. Shared helpers read positive integer ids by
 * reflection and delete matching rows in chunks of 250, with a cancellation check before each
 * chunk. The same class also refreshes rigs, jobs and clients from the server on a background task
 * behind a progress window, and maps UTM responses to entity models. It keeps a per-run sync
 * warning log file whose counters sit behind one lock, and counts unsynced rows per table to build
 * a pending-sync summary.
 */
using ApiManager.Response;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Text;
using Zentanor.RennoVo;
using Zentanor.RennoVo.SQLiteManager;
using Newtonsoft.Json;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Views;
using LiftingGear_Windows.ViewModels;
using System.Windows;


namespace LiftingGear_Windows.Classes
{
    public partial class DataProcessor : BaseViewModel
    {
        /// <summary>
        /// Flattens one page of inspection items into seven parallel lists, one per local table, so
        /// each can be saved with its own data access class and batch size.
        /// </summary>
        private void SplitInspectionItemsResponse(
            BulkItemsListResponse response,
            out List<DORVERIX.Entities.InspectionItemModel> itemsList,
            out List<DORVERIX.Entities.InspectionItemPicturesModel> itemPics,
            out List<DORVERIX.Entities.ContainerEquipmentModel> containerEquipment,
            out List<DORVERIX.Entities.InspectionResultModel> inspResults,
            out List<DORVERIX.Entities.CorrectiveActionsModel> corActionsResults,
            out List<DORVERIX.Entities.CorrectiveActionsPicturesModel> corActionPics,
            out List<DORVERIX.Entities.CraneLiftingMediaModel> craneLiftingMediaList)
        {
            // Every out list is created before the empty check, so callers always get non-null
            // lists, empty when the response has no items.
            itemsList = new List<DORVERIX.Entities.InspectionItemModel>();
            itemPics = new List<DORVERIX.Entities.InspectionItemPicturesModel>();
            containerEquipment = new List<DORVERIX.Entities.ContainerEquipmentModel>();
            inspResults = new List<DORVERIX.Entities.InspectionResultModel>();
            corActionsResults = new List<DORVERIX.Entities.CorrectiveActionsModel>();
            corActionPics = new List<DORVERIX.Entities.CorrectiveActionsPicturesModel>();
            craneLiftingMediaList = new List<DORVERIX.Entities.CraneLiftingMediaModel>();

            // A null response, a null item list or an empty one all give back the seven empty
            // lists created above.
            if (response == null || response.InspectionItems == null || response.InspectionItems.Count == 0)
                return;

            // Item rows come from CommonMethods.CopyToList over the whole response list. Child
            // collections are gathered separately below.
            itemsList.AddRange(CommonMethods.CopyToList<DORVERIX.Entities.InspectionItemModel>(response.InspectionItems));

            foreach (var item in response.InspectionItems)
            {
                // A null child collection on an item counts as empty, so one item without media or
                // pictures does not stop the others from being collected.
                craneLiftingMediaList.AddRange(item.CraneLiftingMediaList ?? new List<DORVERIX.Entities.CraneLiftingMediaModel>());
                itemPics.AddRange(item.InspectionItemPictures ?? new List<DORVERIX.Entities.InspectionItemPicturesModel>());
                containerEquipment.AddRange(item.ContainerEquipmentList ?? new List<DORVERIX.Entities.ContainerEquipmentModel>());
                inspResults.AddRange(item.InspectionPromtResultList ?? new List<DORVERIX.Entities.InspectionResultModel>());

                // Corrective actions are copied through CommonMethods.CopyToList. Their pictures
                // sit one level deeper and are collected from each action in turn.
                if (item.CorrectiveActions != null)
                {
                    corActionsResults.AddRange(CommonMethods.CopyToList<DORVERIX.Entities.CorrectiveActionsModel>(item.CorrectiveActions));

                    foreach (var c in item.CorrectiveActions)
                        corActionPics.AddRange(c.CorrectiveActionPictures ?? new List<DORVERIX.Entities.CorrectiveActionsPicturesModel>());
                }
            }
        }

        /// <summary>
        /// Clears the local rows that the incoming page will replace, so the later bulk inserts
        /// write onto a clean slate for these items. The crane lifting media list is not passed in,
        /// so that table is cleared only through ItemId.
        /// </summary>
        private void RemoveExistingInspectionItemsPageData(
            int sessionId,
            ref string currentFetchStage,
            int pageNumber,
            int totalPages,
            int lastSuccessfulPage,
            List<DORVERIX.Entities.InspectionItemModel> itemsList,
            List<DORVERIX.Entities.InspectionItemPicturesModel> itemPics,
            List<DORVERIX.Entities.ContainerEquipmentModel> containerEquipment,
            List<DORVERIX.Entities.InspectionResultModel> inspResults,
            List<DORVERIX.Entities.CorrectiveActionsModel> corActionsResults,
            List<DORVERIX.Entities.CorrectiveActionsPicturesModel> corActionPics)
        {
            // When every passed list is null or empty, nothing is deleted and no stage update is
            // posted.
            if ((itemsList == null || itemsList.Count == 0)
                && (itemPics == null || itemPics.Count == 0)
                && (inspResults == null || inspResults.Count == 0)
                && (corActionsResults == null || corActionsResults.Count == 0)
                && (corActionPics == null || corActionPics.Count == 0)
                && (containerEquipment == null || containerEquipment.Count == 0))
                return;

            // With pageNumber 3 and totalPages 10 this gives "3 of 10". With totalPages 0 it gives
            // just "3".
            string pageText = totalPages > 0
                ? pageNumber.ToString() + " of " + totalPages.ToString()
                : pageNumber.ToString();

            UpdateFetchSessionStage(
                sessionId,
                ref currentFetchStage,
                "Preparing local Inspection Items page " + pageText + " for save",
                pageNumber,
                totalPages,
                lastSuccessfulPage);

            // Each id list holds distinct positive values read by property name. A name that does
            // not exist on the model type yields an empty list, and that delete step is then
            // skipped.
            List<int> itemIds = GetIntPropertyValues(itemsList, "ItemId");
            List<int> pictureIds = GetIntPropertyValues(itemPics, "PictureId");
            List<int> containerEquipmentIds = GetIntPropertyValues(containerEquipment, "ContainerEquipmentId");
            List<int> inspectionResultIds = GetIntPropertyValues(inspResults, "InspectionPromptResultId");
            List<int> correctiveActionIds = GetIntPropertyValues(corActionsResults, "carID");
            List<int> correctiveActionPictureIds = GetIntPropertyValues(corActionPics, "CarPicId");

            // Child tables are cleared both by their own ids and by their parent ids. The parent
            // match also removes local rows of these items that the new page no longer lists, such
            // as a picture deleted on the server. Corrective action pictures and corrective
            // actions go first and ItemMaster goes last, so rows are removed from the leaf tables
            // toward the item rows.
            DeleteRowsByIds("Corrective_Actions_Pictures", "CarPicId", correctiveActionPictureIds);
            DeleteRowsByIds("Corrective_Actions_Pictures", "CarID", correctiveActionIds);
            DeleteRowsByIds("Corrective_Actions", "carID", correctiveActionIds);
            DeleteRowsByIds("Corrective_Actions", "ItemID", itemIds);

            DeleteRowsByIds("Inspection_Results", "InspectionPromptResultId", inspectionResultIds);
            DeleteRowsByIds("Inspection_Results", "ItemId", itemIds);

            DeleteRowsByIds("Inspection_Item_Pictures", "PictureId", pictureIds);
            DeleteRowsByIds("Inspection_Item_Pictures", "ItemId", itemIds);

            DeleteRowsByIds("ContainerEquipment", "ItemId", itemIds);
            DeleteRowsByIds("ContainerEquipment", "ContainerEquipmentId", containerEquipmentIds);

            DeleteRowsByIds("CraneLiftingMedia", "ItemId", itemIds);

            DeleteRowsByIds("ItemMaster", "ItemId", itemIds);
        }

        /// <summary>
        /// Reads one named property from each record through reflection and keeps values that parse
        /// as integers greater than zero. Null records, null values and values that fail to parse
        /// are skipped. For example, values 5, 0, 5, "abc" and 12 give [5, 12].
        /// </summary>
        private List<int> GetIntPropertyValues<T>(IEnumerable<T> records, string propertyName)
        {
            List<int> values = new List<int>();

            if (records == null || string.IsNullOrWhiteSpace(propertyName))
                return values;

            // GetProperty uses the compile-time type T and an exact, case-sensitive name. A
            // property that exists only on a derived type, or a name with the wrong casing, is not
            // found.
            var property = typeof(T).GetProperty(propertyName);

            if (property == null)
                return values;

            foreach (var record in records)
            {
                if (record == null)
                    continue;

                var rawValue = property.GetValue(record, null);

                if (rawValue == null)
                    continue;

                int parsedValue;

                // The value goes through ToString before parsing, so a long or string property
                // works as long as its text is a positive integer within int range.
                if (int.TryParse(rawValue.ToString(), out parsedValue) && parsedValue > 0)
                {
                    values.Add(parsedValue);
                }
            }

            // Distinct keeps the order in which values first appeared.
            return values.Distinct().ToList();
        }

        /// <summary>
        /// Deletes rows whose column value is in the id list, sending 250 ids per statement so no
        /// single IN list grows without limit. For example, 600 ids are sent as batches of 250, 250
        /// and 100.
        /// </summary>
        private void DeleteRowsByIds(string tableName, string columnName, List<int> ids)
        {
            if (string.IsNullOrWhiteSpace(tableName)
                || string.IsNullOrWhiteSpace(columnName)
                || ids == null
                || ids.Count == 0)
                return;

            // Ids that are zero or negative are dropped and duplicates are removed again, so
            // callers can pass raw lists.
            List<int> distinctIds = ids.Where(x => x > 0).Distinct().ToList();

            if (distinctIds.Count == 0)
                return;

            const int batchSize = 250;

            for (int index = 0; index < distinctIds.Count; index += batchSize)
            {
                // The cancellation check runs before each batch, so a long delete can stop between
                // statements. Batches already sent stay deleted.
                ThrowIfFetchCancellationRequested();

                string idsText = string.Join(",", distinctIds.Skip(index).Take(batchSize));

                if (string.IsNullOrWhiteSpace(idsText))
                    continue;

                // The id text holds only joined integers. The table and column names come straight
                // from the callers' string constants.
                string deleteQuery = "DELETE FROM " + tableName + " WHERE " + columnName + " IN (" + idsText + ");";

                // A failed batch is logged and skipped, and the loop goes on with the next batch.
                // Callers are not told that some rows may remain.
                try
                {
                    SQLiteHelper.ExecuteQuery(deleteQuery, false, false, null);
                }
                catch (Exception ex)
                {
                    CommonMethods.LogError(ex.Message, "DataProcessor.DeleteRowsByIds", false);
                }
            }
        }

        /// <summary>
        /// Saves one page of inspection items. It splits the response, clears the matching local
        /// rows, then saves items and each child table in turn, posting a stage message before each
        /// save. The ref counters add to totals kept by the caller across pages.
        /// </summary>
        private void SaveInspectionItemsPage(
            int sessionId,
            ref string currentFetchStage,
            int pageNumber,
            int totalPages,
            int lastSuccessfulPage,
            BulkItemsListResponse response,
            ref int savedItems,
            ref int savedItemPictures,
            ref int savedContainerEquipment,
            ref int savedInspectionResults,
            ref int savedCorrectiveActions,
            ref int savedCorrectiveActionPictures,
            ref int savedCraneLiftingMedia)
        {
            List<DORVERIX.Entities.InspectionItemModel> tempList;
            List<DORVERIX.Entities.InspectionItemPicturesModel> tempItemPics;
            List<DORVERIX.Entities.ContainerEquipmentModel> tempContainerEquipment;
            List<DORVERIX.Entities.InspectionResultModel> tempInspResults;
            List<DORVERIX.Entities.CorrectiveActionsModel> tempCorActionsResults;
            List<DORVERIX.Entities.CorrectiveActionsPicturesModel> tempCarPicts;
            List<DORVERIX.Entities.CraneLiftingMediaModel> tempCraneLiftingMediaList;

            SplitInspectionItemsResponse(
                response,
                out tempList,
                out tempItemPics,
                out tempContainerEquipment,
                out tempInspResults,
                out tempCorActionsResults,
                out tempCarPicts,
                out tempCraneLiftingMediaList);

            // A page with no items saves nothing at all, not even child rows. Split only fills
            // child lists from items, so those lists would be empty anyway.
            if (tempList.Count == 0)
                return;

            string pageText = totalPages > 0
                ? pageNumber.ToString() + " of " + totalPages.ToString()
                : pageNumber.ToString();

            RemoveExistingInspectionItemsPageData(
                sessionId,
                ref currentFetchStage,
                pageNumber,
                totalPages,
                lastSuccessfulPage,
                tempList,
                tempItemPics,
                tempContainerEquipment,
                tempInspResults,
                tempCorActionsResults,
                tempCarPicts);

            UpdateFetchSessionStage(
                sessionId,
                ref currentFetchStage,
                "Saving Inspection Items page " + pageText + " locally",
                pageNumber,
                totalPages,
                lastSuccessfulPage);

            // Items are written in one BulkInsertUpdate call. Their child rows are written
            // afterwards, each through SaveListInBatches.
            savedItems += new LiftingGear_Windows.DAL.InspectionItem().BulkInsertUpdate(tempList);

            UpdateFetchSessionStage(
                sessionId,
                ref currentFetchStage,
                "Saving Inspection Item Pictures for page " + pageText + " locally",
                pageNumber,
                totalPages,
                lastSuccessfulPage);

            // Pictures and container equipment use batches of 100. Inspection results, corrective
            // actions and crane lifting media below use 250.
            savedItemPictures += SaveListInBatches(
                tempItemPics,
                100,
                batch => new LiftingGear_Windows.DAL.InspectionItemPictures().BulkInsertUpdate(batch));

            UpdateFetchSessionStage(
                sessionId,
                ref currentFetchStage,
                "Saving Container Equipment for page " + pageText + " locally",
                pageNumber,
                totalPages,
                lastSuccessfulPage);

            savedContainerEquipment += SaveListInBatches(
                tempContainerEquipment,
                100,
                batch => new LiftingGear_Windows.DAL.ContainerEquipDAL().BulkInsertUpdate(batch));

            UpdateFetchSessionStage(
                sessionId,
                ref currentFetchStage,
                "Saving Inspection Results for page " + pageText + " locally",
                pageNumber,
                totalPages,
                lastSuccessfulPage);

            savedInspectionResults += SaveListInBatches(
                tempInspResults,
                250,
                batch => new LiftingGear_Windows.DAL.InspectionResults().BulkInsertUpdate(batch));

            UpdateFetchSessionStage(
                sessionId,
                ref currentFetchStage,
                "Saving Corrective Actions for page " + pageText + " locally",
                pageNumber,
                totalPages,
                lastSuccessfulPage);

            savedCorrectiveActions += SaveListInBatches(
                tempCorActionsResults,
                250,
                batch => new LiftingGear_Windows.DAL.CorrectiveActions().BulkInsertUpdate(batch));

            UpdateFetchSessionStage(
                sessionId,
                ref currentFetchStage,
                "Saving Corrective Action Pictures for page " + pageText + " locally",
                pageNumber,
                totalPages,
                lastSuccessfulPage);

            savedCorrectiveActionPictures += SaveListInBatches(
                tempCarPicts,
                100,
                batch => new LiftingGear_Windows.DAL.CorrectiveActionsPictures().BulkInsertUpdate(batch));

            UpdateFetchSessionStage(
                sessionId,
                ref currentFetchStage,
                "Saving Crane Lifting Media for page " + pageText + " locally",
                pageNumber,
                totalPages,
                lastSuccessfulPage);

            savedCraneLiftingMedia += SaveListInBatches(
                tempCraneLiftingMediaList,
                250,
                batch => new LiftingGear_Windows.DAL.CraneLifingMediaDAL().BulkInsertUpdate(batch));
        }

        /// <summary>
        /// Runs saveBatch over consecutive slices of the list and adds up the counts it returns.
        /// For example, 230 records with a batch size of 100 give slices of 100, 100 and 30.
        /// </summary>
        private int SaveListInBatches<T>(List<T> records, int batchSize, Func<List<T>, int> saveBatch)
        {
            // A null or empty list, or a missing save delegate, saves nothing and returns 0.
            if (records == null || records.Count == 0 || saveBatch == null)
                return 0;

            // A batch size of zero or less falls back to 100. Without this, a zero step would
            // never move the loop forward.
            if (batchSize <= 0)
                batchSize = 100;

            int savedCount = 0;

            for (int index = 0; index < records.Count; index += batchSize)
            {
                // Checking for cancellation both before and after each save lets a cancel request
                // land between batches. Batches already saved stay in the database.
                ThrowIfFetchCancellationRequested();

                List<T> batch = records.Skip(index).Take(batchSize).ToList();

                savedCount += saveBatch(batch);
                ThrowIfFetchCancellationRequested();
            }

            return savedCount;
        }

        /// <summary>
        /// Clears daily meeting pictures by their own ids and by meeting id, then the meetings
        /// themselves, so the fetched rows can be inserted again.
        /// </summary>
        private void RemoveExistingDailyMeetingData(
            List<LiftingGear_Windows.DataModel.DailyMeetingModel> dailyMeetings,
            List<LiftingGear_Windows.DataModel.DailyMeetingPicturesModel> dailyMeetingPictures)
        {
            List<int> dailyMeetingIds = GetIntPropertyValues(dailyMeetings, "DailyMeetingId");
            List<int> pictureIds = GetIntPropertyValues(dailyMeetingPictures, "PictureId");

            DeleteRowsByIds("Daily_Meeting_Pictures", "PictureId", pictureIds);
            DeleteRowsByIds("Daily_Meeting_Pictures", "DailyMeetingId", dailyMeetingIds);
            DeleteRowsByIds("DailyMeeting", "DailyMeetingId", dailyMeetingIds);
        }

        /// <summary>
        /// Besides the fetched work scope ids, every DailyWrokScope row under any daily meeting
        /// present in the list is deleted. That also drops local scopes of those meetings that the
        /// new list leaves out.
        /// </summary>
        private void RemoveExistingWorkScopeData(List<DORVERIX.Entities.WorkScopeModel> workScopeList)
        {
            List<int> workScopeIds = GetIntPropertyValues(workScopeList, "WorkScopeId");
            List<int> dailyMeetingIds = GetIntPropertyValues(workScopeList, "DailyMeetingId");

            DeleteRowsByIds("DailyWrokScope", "WorkScopeId", workScopeIds);
            DeleteRowsByIds("DailyWrokScope", "DailyMeetingId", dailyMeetingIds);
        }

        /// <summary>
        /// Deleting by InspectorId removes every IRATAHours row of each inspector in the list, not
        /// just the fetched entries.
        /// </summary>
        private void RemoveExistingIRATAHoursData(List<DORVERIX.Entities.IRATAHoursModel> irataHoursList)
        {
            List<int> irataExpIds = GetIntPropertyValues(irataHoursList, "IRATAExpId");
            List<int> inspectorIds = GetIntPropertyValues(irataHoursList, "InspectorId");

            DeleteRowsByIds("IRATAHours", "IRATAExpId", irataExpIds);
            DeleteRowsByIds("IRATAHours", "InspectorId", inspectorIds);
        }

        /// <summary>
        /// Internal rig locations are cleared only by their own Id values.
        /// </summary>
        private void RemoveExistingInternalRigLocationData(List<DORVERIX.Entities.InternalRigLocationModel> internalLocations)
        {
            List<int> internalRigLocationIds = GetIntPropertyValues(internalLocations, "Id");

            DeleteRowsByIds("InternalRigLocation", "Id", internalRigLocationIds);
        }

        /// <summary>
        /// Fetches clients, rigs and jobs on a background task and upserts them with
        /// BulkInsertUpdate without clearing existing rows. Only the client count is reported. Each
        /// list is requested as page 1 with up to 10000 rows.
        /// </summary>
        public void GetInitialData()
        {
            Task.Factory.StartNew(() =>
            {
                // Nothing in this task catches exceptions, so a failed fetch ends the task before
                // the later steps and before the final notification.
                ClientsListResponse clients = new Clients().Fetch(GetLoginParameter.UserId, 1, 10000, 0);
                if (clients.Clients.Count > 0)
                {
                    var flag = new Clients().BulkInsertUpdate(clients.Clients);
                    InformUI(flag.ToString() + "/" + clients.TotalRecords.ToString() + " Clients Saved Successfully.", true);
                }

                RigsListResponse rigs = new Rigs().Fetch(GetLoginParameter.UserId, 1, 10000, 0);
                if (rigs.Rigs.Count > 0)
                {
                    var flag = new Rigs().BulkInsertUpdate(rigs.Rigs);
                }

                JobsListResponse jobs = new Jobs().Fetch(GetLoginParameter.UserId, 1, 10000);
                if (jobs.Jobs.Count > 0)
                {
                    var flag = new Jobs().BulkInsertUpdate(jobs.Jobs);
                }

                // The notification is shown through the application dispatcher because this code
                // runs off the UI thread.
                App.Current.Dispatcher.Invoke((Action)delegate
                {
                    new Alerts().ShowNotification("System Initialized Successfully.", true);
                });
            });
        }

        /// <summary>
        /// Replaces local rigs, jobs and clients with fresh server lists behind a progress window.
        /// It returns at once when EnsureInternetAvailableForServerOperation reports no connection.
        /// The sync warning log is reset before any work starts.
        /// </summary>
        public void DefaultOrRefreshData()
        {
            if (!EnsureInternetAvailableForServerOperation("Fetch latest rig data", true))
                return;

            ResetSyncErrorLog();

            // The progress window is created and shown on the calling thread, so this method must
            // be called from the UI thread. The background task calls Start on it again through
            // the dispatcher.
            progressBar = new frmProgressBar();
            progressBar.IsCancelVisible = false;
            progressBar.Progress = 0;
            progressBar.Show();
            progressBar.Start();

            Task.Factory.StartNew(() =>
            {
                App.Current.Dispatcher.Invoke((Action)delegate
                {
                    progressBar.Start();
                });

                try
                {
                    // Rigs, jobs and clients are each cleared only once their fresh list has
                    // arrived, so a failed fetch keeps the rows already stored.

                    var m = 33;
                    // m / 2 is integer division, so each step adds 16. Six steps give 16, 32, 48,
                    // 64, 80 and 96, and the bar reaches 96 rather than 100 before it closes.
                    var p = 0;
                    var rigsResponse = new Rigs().Fetch(GetLoginParameter.UserId, 1, 10000, 0);
                    p += (m / 2);
                    UpdateProgress(p);

                    // Only the rigs check guards against a null list. The jobs and clients checks
                    // read Count directly.
                    if (rigsResponse.Rigs != null && rigsResponse.Rigs.Count > 0)
                    {
                        // Each table is cleared just before its insert. If the insert throws, the
                        // table is left empty and the catch block reports the error.
                        var r = new Rigs().Clear();
                        var rigsInserted = new Rigs().BulkInsertUpdate(rigsResponse.Rigs);
                        App.Current.Dispatcher.Invoke((Action)delegate
                        {
                            new Alerts().ShowNotification(rigsInserted.ToString() + "/" + rigsResponse.TotalRecords.ToString() + " Rigs Saved Successfully.", true);
                        });
                    }

                    p += m / 2;
                    UpdateProgress(p);
                    var jobsResponse = new Jobs().Fetch(GetLoginParameter.UserId, 1, 10000);
                    p += (m / 2);
                    UpdateProgress(p);
                    if (jobsResponse.Jobs.Count > 0)
                    {
                        var j = new Jobs().Clear();
                        var jobsInserted = new Jobs().BulkInsertUpdate(jobsResponse.Jobs);
                        App.Current.Dispatcher.Invoke((Action)delegate
                        {
                            new Alerts().ShowNotification(jobsInserted.ToString() + "/" + jobsResponse.TotalRecords.ToString() + " Jobs Saved Successfully.", true);
                        });
                    }

                    p += m / 2;
                    UpdateProgress(p);
                    var clientsResponse = new Clients().Fetch(GetLoginParameter.UserId, 1, 10000, 0);
                    p += (m / 2);
                    UpdateProgress(p);
                    if (clientsResponse.Clients.Count > 0)
                    {
                        var c = new Clients().Clear();
                        var clientsInserted = new Clients().BulkInsertUpdate(clientsResponse.Clients);
                        App.Current.Dispatcher.Invoke((Action)delegate
                        {
                            new Alerts().ShowNotification(clientsInserted.ToString() + "/" + clientsResponse.TotalRecords.ToString() + " Clients Saved Successfully.", true);
                        });
                    }
                    p += m / 2;
                    UpdateProgress(p);
                    App.Current.Dispatcher.Invoke((Action)delegate
                    {
                        progressBar.Close();
                    });
                    // OnCompleted is raised on the background thread after the progress window
                    // closes. Handlers that touch UI elements need to marshal to the dispatcher.
                    OnCompleted?.Invoke(null, null);
                }
                catch (Exception ex)
                {
                    // On any failure the window is closed through the dispatcher. The error, and
                    // its inner error if there is one, are then shown in message boxes raised from
                    // the background thread.
                    App.Current.Dispatcher.Invoke((Action)delegate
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
        /// Copies UTM responses into entity models. Missing integer ids become 0 and missing dates
        /// become DateTime.MinValue, while strings and measurements are copied as they are. A null
        /// responseList makes Select throw ArgumentNullException.
        /// </summary>
        private List<DORVERIX.Entities.UTMInspectionModel> MapToUTMInspectionModel(List<BulkUTMItemResponse> responseList)
        {
            return responseList.Select(item => new DORVERIX.Entities.UTMInspectionModel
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
                CreatedBy = item.CreatedBy,
                CreatedOn = item.CreatedOn ?? DateTime.MinValue,
                ModifiedBy = item.ModifiedBy,
                ModifiedOn = item.ModifiedOn ?? DateTime.MinValue
            }).ToList();
        }

        /// <summary>
        /// The log file sits in the application base directory, so every run writes to the same
        /// path.
        /// </summary>
        private string GetSyncErrorLogFilePath()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sync_errlogs.txt");
        }

        /// <summary>
        /// Starts a new sync run. The warning counters are zeroed and the log file is overwritten
        /// with a fresh header, which drops the previous run's entries. A failed write is logged,
        /// but the counters are still reset.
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

                    File.WriteAllText(GetSyncErrorLogFilePath(), header);
                }
                catch (Exception ex)
                {
                    CommonMethods.LogError(ex.Message, "DataProcessor.ResetSyncErrorLog", false);
                }
            }
        }

        /// <summary>
        /// Records one warning. The counters and the file append share the lock, so entries from
        /// parallel stages do not interleave and the counts stay consistent with the file. A blank
        /// stage or message is written with a fallback text.
        /// </summary>
        private void LogSyncWarning(string stageName, string message, Exception exception = null, int affectedRecords = 0)
        {
            lock (_syncWarningLock)
            {
                _syncWarningCount++;

                // The warning count grows on every call, but the affected-record total grows only
                // for positive counts. Zero or negative values still log an entry.
                if (affectedRecords > 0)
                    _syncWarningRecordCount += affectedRecords;

                try
                {
                    StringBuilder details = new StringBuilder();
                    details.AppendLine("------------------------------------------------------------");
                    details.AppendLine("Time: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    details.AppendLine("Stage: " + (string.IsNullOrWhiteSpace(stageName) ? "Unknown sync stage" : stageName));
                    details.AppendLine("Affected Records: " + affectedRecords.ToString());
                    details.AppendLine("Message: " + (string.IsNullOrWhiteSpace(message) ? "Unknown sync warning." : message));

                    if (exception != null)
                    {
                        details.AppendLine("Exception: " + exception.Message);

                        if (exception.InnerException != null)
                            details.AppendLine("Inner Exception: " + exception.InnerException.Message);
                    }

                    details.AppendLine();
                    File.AppendAllText(GetSyncErrorLogFilePath(), details.ToString());
                }
                catch (Exception ex)
                {
                    CommonMethods.LogError(ex.Message, "DataProcessor.LogSyncWarning", false);
                }
            }

            // This general log call runs outside the lock, on every call, even when the file
            // append above failed.
            CommonMethods.LogError(
                "Stage=" + stageName + ", Message=" + message,
                "DataProcessor.SyncData.Warning",
                false);
        }

        /// <summary>
        /// Reads under the same lock as LogSyncWarning, so a caller never sees a count taken while
        /// another thread is partway through an update.
        /// </summary>
        private int GetSyncWarningCount()
        {
            lock (_syncWarningLock)
            {
                return _syncWarningCount;
            }
        }

        private int GetSyncWarningRecordCount()
        {
            lock (_syncWarningLock)
            {
                return _syncWarningRecordCount;
            }
        }

        /// <summary>
        /// Adds up unsynced rows across local tables and writes one "Name: count" line for each
        /// table that has any pending rows, in the fixed order below. Tables whose count fails to
        /// load add 0, so the total can fall short when errors occur.
        /// </summary>
        private int BuildPendingSyncSummary(StringBuilder pendingDetails)
        {
            int pendingTotal = 0;

            // Item types, standard types and standards take their counts from the GetSafe helpers.
            // The other tables are counted by loading their unsynced rows by table name.
            pendingTotal += AppendPendingCount(pendingDetails, "Item Types", GetSafeUnsyncedItemTypeCount());
            pendingTotal += AppendPendingSyncCount<DORVERIX.Entities.ManufacturerModel>(pendingDetails, "Manufacturers", "Manufacturer");
            pendingTotal += AppendPendingSyncCount<DORVERIX.Entities.SuspectAreaModel>(pendingDetails, "Suspect Areas", "SuspectArea");
            pendingTotal += AppendPendingSyncCount<DORVERIX.Entities.SOPModel>(pendingDetails, "SOP", "SOP");
            pendingTotal += AppendPendingSyncCount<DORVERIX.Entities.UTMInspectionModel>(pendingDetails, "UTM Inspection Items", "UTM_Item_Inspections");
            pendingTotal += AppendPendingSyncCount<DORVERIX.Entities.InspectionUnitModel>(pendingDetails, "Inspection Units", "InspectionUnits");
            pendingTotal += AppendPendingCount(pendingDetails, "Standard Types", GetSafeUnsyncedStandardTypeCount());
            pendingTotal += AppendPendingCount(pendingDetails, "Standards", GetSafeUnsyncedStandardCount());
            pendingTotal += AppendPendingSyncCount<DORVERIX.Entities.InspectionItemModel>(pendingDetails, "Inspection Items", "ItemMaster");
            pendingTotal += AppendPendingSyncCount<DORVERIX.Entities.InspectionResultModel>(pendingDetails, "Inspection Results", "Inspection_Results");
            pendingTotal += AppendPendingSyncCount<DORVERIX.Entities.InspectionItemPicturesModel>(pendingDetails, "Inspection Item Pictures", "Inspection_Item_Pictures");
            pendingTotal += AppendPendingSyncCount<LiftingGear_Windows.DataModel.DailyMeetingModel>(pendingDetails, "Daily Meetings", "DailyMeeting");
            pendingTotal += AppendPendingSyncCount<LiftingGear_Windows.DataModel.DailyMeetingPicturesModel>(pendingDetails, "Daily Meeting Pictures", "Daily_Meeting_Pictures");
            pendingTotal += AppendPendingSyncCount<DORVERIX.Entities.IRATAHoursModel>(pendingDetails, "IRATA Hours", "IRATAHours");
            pendingTotal += AppendPendingSyncCount<DORVERIX.Entities.WorkScopeModel>(pendingDetails, "Work Scope", "DailyWrokScope");
            pendingTotal += AppendPendingSyncCount<DORVERIX.Entities.CorrectiveActionsModel>(pendingDetails, "Corrective Actions", "Corrective_Actions");
            pendingTotal += AppendPendingSyncCount<DORVERIX.Entities.CraneLiftingMediaModel>(pendingDetails, "Crane Lifting Media", "CraneLiftingMedia");
            pendingTotal += AppendPendingSyncCount<DORVERIX.Entities.CorrectiveActionsPicturesModel>(pendingDetails, "Corrective Action Pictures", "Corrective_Actions_Pictures");
            pendingTotal += AppendPendingLocationSyncCount<DORVERIX.Entities.InternalRigLocationModel>(pendingDetails, "Internal Rig Locations", "InternalRigLocation");

            return pendingTotal;
        }

        /// <summary>
        /// Counts of zero or less add nothing and write no line. A null builder still lets the
        /// count be added to the total. For example, 3 manufacturers append "Manufacturers: 3" and
        /// return 3.
        /// </summary>
        private int AppendPendingCount(StringBuilder pendingDetails, string displayName, int pendingCount)
        {
            if (pendingCount <= 0)
                return 0;

            if (pendingDetails != null)
                pendingDetails.AppendLine(displayName + ": " + pendingCount.ToString());

            return pendingCount;
        }

        /// <summary>
        /// Loads the unsynced rows of tableName as T and counts them. A null result counts as 0,
        /// and an exception is logged under the table name and also counts as 0, so one failing
        /// table does not stop the summary.
        /// </summary>
        private int AppendPendingSyncCount<T>(StringBuilder pendingDetails, string displayName, string tableName)
        {
            try
            {
                var pendingItems = SQLite.GetUnsync<T>(tableName) ?? new List<T>();
                return AppendPendingCount(pendingDetails, displayName, pendingItems.Count);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.AppendPendingSyncCount." + tableName, false);
                return 0;
            }
        }
    }
}
