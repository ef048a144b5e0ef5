/*
 * Writes lists of records from API response objects into local storage in fixed-size chunks and
 * reports progress as on-screen notifications. Every public Save method except the sub-category
 * one passes three things to ProcessInBatchesAsync: its list, a lambda that builds a DAL and calls
 * its insert method, and a lambda that shows a running "saved/total" alert. ProcessInBatchesAsync
 * buffers the items, runs each insert on a thread-pool task and calls the notifier with the
 * running count. Sub-categories use their own loop so that each insert also carries the images of
 * that batch's sub-categories. The daily-meeting method runs three such passes one after another.
 */
using ApiManager;
using ApiManager.Response;
using DORVERIX.Entities;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LiftingGear_Windows.Classes
{
    /// <summary>
    /// No fields are declared here, and each call builds its own DAL and Alerts objects.
    /// </summary>
    public class DataProcessor : BaseViewModel
    {
        #region Helpers
        /// <summary>
        /// Fills a buffer of up to batchSize items and passes each full buffer to batchInsertFunc
        /// on a thread-pool task. It adds the int that call returns to a running total and passes
        /// the total to notify after every batch. For example, 1,200 items with the default 500
        /// give inserts of 500, 500 and 200 items. If each insert returns its list size, notify
        /// receives 500, 1000 and 1200. Empty input makes no insert and no notify call. An
        /// exception from either delegate ends the loop and reaches the caller through the awaited
        /// task.
        /// </summary>
        private async Task ProcessInBatchesAsync<T>(IEnumerable<T> items, Func<List<T>, int> batchInsertFunc, Action<int> notify, int batchSize = 500)
        {
            // Pre-sized to batchSize. A negative batchSize throws from the List constructor. A
            // batchSize of 0 makes every item its own batch, because Count >= 0 is true after each
            // Add.
            var batch = new List<T>(batchSize);
            // Sums what batchInsertFunc returns, not how many items were handed over, so the
            // reported number depends on what the DAL counts.
            int savedCount = 0;
            foreach (var item in items)
            {
                batch.Add(item);
                if (batch.Count >= batchSize)
                {
                    // The insert gets its own copy, so the Clear and refill of the buffer that
                    // follow leave the list it was given unchanged.
                    var localBatch = batch.ToList();
                    // The insert runs off the calling thread. If the caller is on the UI thread,
                    // the await resumes there, so notify and the alerts it raises run on that
                    // thread.
                    savedCount += await Task.Run(() => batchInsertFunc(localBatch));
                    // Called once per batch with the cumulative total, so a long list produces
                    // several alerts in a row.
                    notify(savedCount);
                    // Runs only after the insert task has finished. It empties the buffer but
                    // keeps its capacity for the next batch.
                    batch.Clear();
                }
            }
            // Flushes the partial last batch, for example the final 200 of 1,200 items. When the
            // count is an exact multiple of batchSize the buffer is empty here, and no empty
            // insert is made.
            if (batch.Count > 0)
            {
                var localBatch = batch.ToList();
                savedCount += await Task.Run(() => batchInsertFunc(localBatch));
                notify(savedCount);
            }
        }
        #endregion
        #region Category Management
        /// <summary>
        /// Uses the same batching as ProcessInBatchesAsync, but written out so each
        /// SubCategoryDAL.BulkInsertOrUpdate call also receives the images of that batch's
        /// sub-categories. Progress is not shown per batch. One alert at the end shows the summed
        /// DAL results against the response's TotalRecords, for example "730/800 Sub Categories
        /// Saved Successfully.".
        /// </summary>
        public async Task SaveSubCategoriesInBatches(SubCategoryListResponse subCatResponse, int batchSize = 500)
        {
            var subCats = new List<SubCategoryModel>(batchSize);
            // Gathers images only from the sub-categories in the current batch. It is cleared
            // together with subCats, so every image is written in the same call as its parent.
            var subCatImageList = new List<SubCategoryImagesModel>(256);

            int savedCount = 0;

            foreach (var obj in subCatResponse.SubCategoryList)
            {
                subCats.Add(obj);
                // A null SubCatImages list makes the comparison false, so it counts as having no
                // images.
                if (obj.SubCatImages?.Count > 0)
                    subCatImageList.AddRange(obj.SubCatImages);

                // The batch size counts sub-categories only. A batch can carry any number of
                // images.
                if (subCats.Count >= batchSize)
                {
                    var localBatch = new List<SubCategoryModel>(subCats);
                    // Passes null rather than an empty list when no sub-category in the batch has
                    // images.
                    var localImages = subCatImageList.Count > 0 ? new List<SubCategoryImagesModel>(subCatImageList) : null;
                    savedCount += await Task.Run(() =>
                    {
                        // The DAL is created inside the task, so it is built and used on the
                        // thread-pool thread.
                        var dal = new SubCategoryDAL();
                        return dal.BulkInsertOrUpdate(localBatch, localImages);
                    });
                    // Both buffers are cleared only after the insert has completed, which keeps
                    // images paired with their own batch.
                    subCats.Clear();
                    subCatImageList.Clear();
                }
            }

            // Flushes the remainder. The image check can only be true when subCats is also
            // non-empty, because images are added in the same step as their parent.
            if (subCats.Count > 0 || subCatImageList.Count > 0)
            {
                var localBatch = new List<SubCategoryModel>(subCats);
                var localImages = subCatImageList.Count > 0 ? new List<SubCategoryImagesModel>(subCatImageList) : null;
                savedCount += await Task.Run(() =>
                {
                    var dal = new SubCategoryDAL();
                    return dal.BulkInsertOrUpdate(localBatch, localImages);
                });
            }
            await Task.Delay(300);
            // The denominator is TotalRecords from the response, not the length of
            // SubCategoryList.
            new Alerts().ShowNotification($"{savedCount}/{subCatResponse.TotalRecords} Sub Categories Saved Successfully.", true);
        }
        /// <summary>
        /// Categories go through CategoryDAL.Create rather than a BulkInsertOrUpdate call. The
        /// helper's default size of 500 applies, and an alert such as "500/1200 Categories Saved
        /// Successfully." appears after each batch.
        /// </summary>
        public async Task SaveCategoriesInBatches(CategoryListResponse catResponse)
        {
            await ProcessInBatchesAsync(catResponse.Category,
                (batch) => new CategoryDAL().Create(batch),
                (count) => new Alerts().ShowNotification(count + "/" + catResponse.TotalRecords.ToString() + " Categories Saved Successfully.", true));
        }
        /// <summary>
        /// Upserts item types through a fresh ItemTypeDAL per batch. After each batch it shows the
        /// running count against the response's TotalRecords. The methods that follow use the same
        /// pattern, each with its own DAL and label.
        /// </summary>
        public async Task SaveItemTypesInBatches(ItemTypesListResponse itemTypeResponse, int batchSize = 500)
        {
            await ProcessInBatchesAsync(itemTypeResponse.ItemType,
                (batch) => new ItemTypeDAL().BulkInsertOrUpdate(batch),
                (count) => new Alerts().ShowNotification(count + "/" + itemTypeResponse.TotalRecords.ToString() + " Item Types Saved Successfully.", true));
        }
        /// <summary>
        /// Takes a plain list rather than a response object, so the alert's denominator is the
        /// list's own Count.
        /// </summary>
        public async Task SaveItemTypeCategoriesInBatches(List<ItemTypeCategoryModel> ItemTypeCategories, int batchSize = 500)
        {
            await ProcessInBatchesAsync(ItemTypeCategories,
                (batch) => new ItemTypeCategoriesDAL().BulkInsertOrUpdate(batch),
                (count) => new Alerts().ShowNotification(count + "/" + ItemTypeCategories.Count.ToString() + " Item Type Categories Saved Successfully.", true));
        }
        public async Task SaveInspectionPromptsInBatches(InspectionPromptListResponse inspectionPromptResponse, int batchSize = 500)
        {
            await ProcessInBatchesAsync(inspectionPromptResponse.InspectionPrompts,
                (batch) => new InspectionPromptDAL().BulkInsertOrUpdate(batch),
                (count) => new Alerts().ShowNotification(count + "/" + inspectionPromptResponse.TotalRecords.ToString() + " Inspection Prompts Saved Successfully.", true));
        }
        public async Task SaveCriticalityInBatches(CriticalityListResponse criticalityResponse, int batchSize = 500)
        {
            await ProcessInBatchesAsync(criticalityResponse.CriticalitRecords,
                (batch) => new CriticalityDAL().BulkInsertOrUpdate(batch),
                (count) => new Alerts().ShowNotification(count + "/" + criticalityResponse.TotalRecords.ToString() + " Criticality List Saved Successfully.", true));
        }
        public async Task SaveInspectionResultOptionsInBatches(InspectionResultOptionListResponse inspResultOptionResponse, int batchSize = 500)
        {
            await ProcessInBatchesAsync(inspResultOptionResponse.InspectionResultOptions,
                (batch) => new InspectionResultOptionDAL().BulkInsertOrUpdate(batch),
                (count) => new Alerts().ShowNotification(count + "/" + inspResultOptionResponse.TotalRecords.ToString() + " Inspection Options Saved Successfully.", true));
        }
        public async Task SaveSectionsInBatches(SectionListResponse sectionsResponse, int batchSize = 500)
        {
            await ProcessInBatchesAsync(sectionsResponse.SectionsList,
                (batch) => new SectionDAL().BulkInsertOrUpdate(batch),
                (count) => new Alerts().ShowNotification(count + "/" + sectionsResponse.TotalRecords.ToString() + " Sections Saved Successfully.", true));
        }
        public async Task SaveManufacturersInBatches(ManufacturerListResponse manufacturersResponse, int batchSize = 500)
        {
            await ProcessInBatchesAsync(manufacturersResponse.ManufacturersList,
                (batch) => new ManufacturerDAL().BulkInsertOrUpdate(batch),
                (count) => new Alerts().ShowNotification(count + "/" + manufacturersResponse.TotalRecords.ToString() + " Manufacturers Saved Successfully.", true));
        }
        public async Task SaveItemTypeManufacturersInBatches(ItemTypeManufacturerListResponse itemTypeManufacturersResponse, int batchSize = 500)
        {
            await ProcessInBatchesAsync(itemTypeManufacturersResponse.ItemTypeManufacturersList,
                (batch) => new ItemTypeManufacturerDAL().BulkInsertOrUpdate(batch),
                (count) => new Alerts().ShowNotification(count + "/" + itemTypeManufacturersResponse.TotalRecords.ToString() + " Item Type Manufacturers Saved Successfully.", true));
        }
        public async Task SavePipeDetailsInBatches(PipeDetailListResponse pipeDetailsResponse, int batchSize = 500)
        {
            await ProcessInBatchesAsync(pipeDetailsResponse.PipeDetailsList,
                (batch) => new PipeDetailDAL().BulkInsertOrUpdate(batch),
                (count) => new Alerts().ShowNotification(count + "/" + pipeDetailsResponse.TotalRecords.ToString() + " Pipe Details Saved Successfully.", true));
        }
        public async Task SavePipeInspToolsInBatches(PipeInspectionToolListResponse pitResponse, int batchSize = 500)
        {
            await ProcessInBatchesAsync(pitResponse.PipeInspectionToolList,
                (batch) => new PipeInspToolDAL().BulkInsertOrUpdate(batch),
                (count) => new Alerts().ShowNotification(count + "/" + pitResponse.TotalRecords.ToString() + " Pipe Inspection Tools Saved Successfully.", true));
        }
        public async Task SaveCorrectiveActionStatusInBatches(CorrectiveActionStatusListResponse corStatusResponse, int batchSize = 500)
        {
            await ProcessInBatchesAsync(corStatusResponse.CorrectiveActionStatuses,
                (batch) => new CorrectiveActionStatusDAL().BulkInsertOrUpdate(batch),
                (count) => new Alerts().ShowNotification(count + "/" + corStatusResponse.TotalRecords.ToString() + " Corrective Action Status Saved Successfully.", true));
        }
        public async Task SaveStandardTypesInBatches(StandardTypesListResponse standardTypeResponse, int batchSize = 500)
        {
            await ProcessInBatchesAsync(standardTypeResponse.StandardTypes,
                (batch) => new StandardTypeDAL().BulkInsertOrUpdate(batch),
                (count) => new Alerts().ShowNotification(count + "/" + standardTypeResponse.TotalRecords.ToString() + " Standard Types Saved Successfully.", true));
        }
        public async Task SaveStandardsInBatches(StandardsListResponse standardResponse, int batchSize = 500)
        {
            await ProcessInBatchesAsync(standardResponse.Standards,
                (batch) => new StandardDAL().BulkInsertOrUpdate(batch),
                (count) => new Alerts().ShowNotification(count + "/" + standardResponse.TotalRecords.ToString() + " Standards Saved Successfully.", true));
        }
        public async Task SaveInspectorsInBatches(InspectorListResponse inspResponse, int batchSize = 500)
        {
            await ProcessInBatchesAsync(inspResponse.InspectorList,
                (batch) => new InspectorDAL().BulkInsertOrUpdate(batch),
                (count) => new Alerts().ShowNotification(count + "/" + inspResponse.TotalRecords.ToString() + " Inspectors Saved Successfully.", true));
        }
        public async Task SaveJobInspectorsInBatches(JobInspectorListResponse jinspResponse, int batchSize = 500)
        {
            await ProcessInBatchesAsync(jinspResponse.JobInspectors,
                (batch) => new JobInspectorDAL().BulkInsertOrUpdate(batch),
                (count) => new Alerts().ShowNotification(count + "/" + jinspResponse.TotalRecords.ToString() + " Job Inspectors Saved Successfully.", true));
        }
        public async Task SaveSuspectAreasInBatches(SuspectAreaListResponse suspResponse, int batchSize = 500)
        {
            await ProcessInBatchesAsync(suspResponse.InspSuspectAreaList,
                (batch) => new InspSuspectAreaDAL().BulkInsertOrUpdate(batch),
                (count) => new Alerts().ShowNotification(count + "/" + suspResponse.TotalRecords.ToString() + " SuspectAreas Saved Successfully.", true));
        }
        public async Task saveAssetInventoryInBatches(BulkAssetInventoryListResponse AssetInvResponse, int batchSize = 500)
        {
            await ProcessInBatchesAsync(AssetInvResponse.AssetInventories,
                (batch) => new AssetInventoryDAL().BulkInsertOrUpdate(batch),
                (count) => new Alerts().ShowNotification(count + "/" + AssetInvResponse.TotalRecords.ToString() + " Asset Inventory Saved Successfully.", true));
        }
        /// <summary>
        /// The denominator is the count of RACategories itself, not a TotalRecords value.
        /// </summary>
        public async Task saveRACategoriesInBatches(RACategoryListResponse RACategoryResponse, int batchSize = 500)
        {
            await ProcessInBatchesAsync(RACategoryResponse.RACategories,
                (batch) => new RACategoryDAL().BulkInsertOrUpdate(batch),
                (count) => new Alerts().ShowNotification(count + "/" + RACategoryResponse.RACategories.Count.ToString() + " RACategory Records Saved Successfully.", true));
        }
        /// <summary>
        /// As with RA categories, the total shown is the length of the RAEquipTypes list.
        /// </summary>
        public async Task saveRAEquipTypesInBatches(RAEquipTypeListResponse raEquipTypeResponse, int batchSize = 500)
        {
            await ProcessInBatchesAsync(raEquipTypeResponse.RAEquipTypes,
                (batch) => new RAEquipTypeDAL().BulkInsertOrUpdate(batch),
                (count) => new Alerts().ShowNotification(count + "/" + raEquipTypeResponse.RAEquipTypes.Count.ToString() + " RA Equip Type Records Saved Successfully.", true));
        }
        public async Task SaveCraneLifingInBatchesAsync(BulkCraneMediaListResponse CraneLifingResponse, int batchSize = 500)
        {
            await ProcessInBatchesAsync(CraneLifingResponse.CraneLiftingMediaList,
                (batch) => new CraneLiftingMediaDAL().BulkInsertOrUpdate(batch),
                (count) => new Alerts().ShowNotification(count + "/" + CraneLifingResponse.TotalRecords.ToString() + " Crane Lifting Media Saved Successfully.", true));
        }
        public async Task SaveLocationsInBatchesAsync(LocationsResponse locResponse, int batchSize = 500)
        {
            await ProcessInBatchesAsync(locResponse.Locations,
                (batch) => new LocationDAL().BulkInsertOrUpdate(batch),
                (count) => new Alerts().ShowNotification(count + "/" + locResponse.TotalRecords.ToString() + " Locations Fetched Successfully.", true));
        }
        public async Task SaveInternalRigLocationsInBatchesAsync(InternalRigLocationListResponse internalLocResponse, int batchSize = 500)
        {
            await ProcessInBatchesAsync(internalLocResponse.InternalRigLocationList,
                (batch) => new InternalRigLocationDAL().BulkInsertOrUpdate(batch),
                (count) => new Alerts().ShowNotification(count + "/" + internalLocResponse.TotalRecords.ToString() + " Internal Rig Locations Saved Successfully.", true));
        }
        /// <summary>
        /// Runs three passes in order: meetings, then pictures, then work scopes. Each pass is
        /// awaited before the next starts, so meetings are written before their pictures. Each pass
        /// shows its own running alerts. The picture and work-scope totals are their list counts,
        /// while the meeting total is the response's TotalRecords.
        /// </summary>
        public async Task SaveDailyMeetingsInBatchesAsync(DailyMeetingResponse dailyMResponse, List<DailyMeetingPicturesModel> dailyMeetingPics, WorkScopeListResponse workScopeResponse, int batchSize = 500)
        {
            await ProcessInBatchesAsync(dailyMResponse.DailyMeetingList,
                (batch) => new DailyMeetingDAL().BulkInsertOrUpdate(batch),
                (count) => new Alerts().ShowNotification(count + "/" + dailyMResponse.TotalRecords.ToString() + " Daily Meetings Fetched Successfully.", true));

            await ProcessInBatchesAsync(dailyMeetingPics,
                (batch) => new DailyMeetingPicturesDAL().BulkInsertOrUpdate(batch),
                (count) => new Alerts().ShowNotification(count + "/" + dailyMeetingPics.Count.ToString() + " Daily Meeting Pictures Fetched Successfully.", true));

            await ProcessInBatchesAsync(workScopeResponse.DailyWorkScopeList,
                (batch) => new DailyWorkScopeDAL().BulkInsertOrUpdate(batch),
                (count) => new Alerts().ShowNotification(count + "/" + workScopeResponse.DailyWorkScopeList.Count.ToString() + " Project Planning (Work Scope) Fetched Successfully.", true));
        }
        public async Task SaveRigsInBatchesAsync(RigsListResponse rigsResponse, int batchSize = 500)
        {
            await ProcessInBatchesAsync(rigsResponse.RigList,
                (batch) => new RigDAL().BulkInsertOrUpdate(batch),
                (count) => new Alerts().ShowNotification(count + "/" + rigsResponse.TotalRecords.ToString() + " Rigs Saved Successfully.", true));
        }
        public async Task SaveSOPsInBatchesAsync(SOPListResponse sopResponse, int batchSize = 500)
        {
            await ProcessInBatchesAsync(sopResponse.SOPs,
                (batch) => new SOPDAL().BulkInsertOrUpdate(batch),
                (count) => new Alerts().ShowNotification(count + "/" + sopResponse.TotalRecords.ToString() + " SOPs Saved Successfully.", true));
        }
        public async Task SaveIRATAHoursInBatchesAsync(IRATAHoursListResponse irataHoursResponse, int batchSize = 500)
        {
            // One DAL instance is shared by every batch here, and its method is BulkInsertUpdate
            // rather than BulkInsertOrUpdate.
            var irataDAL = new IRATAHoursDAL();
            await ProcessInBatchesAsync(irataHoursResponse.IRATAHoursModel,
                (batch) => irataDAL.BulkInsertUpdate(batch),
                (count) =>
                {
                    // Read again on every batch's notification, so the message reflects whoever is
                    // signed in at that moment.
                    var authUser = AppState.Get<AuthModel>(SessionKeys.AuthenticatedUser);
                    string inspectorId = "";
                    string inspectorName = "";
                    // With no authenticated user, both strings stay empty and the message names no
                    // one.
                    if (authUser != null)
                    {
                        inspectorId = authUser.InspectorId;
                        // The inspector record is fetched for any signed-in user. Its name is used
                        // only when the user's role is Inspector and a record was found.
                        var insp = new InspectorDAL().GetInspectorById(inspectorId);
                        if (authUser.InspectorUserRoleId == UserRoleEnum.Inspector)
                        {
                            if (insp != null)
                            {
                                inspectorName = insp.InspectorName;
                            }
                        }
                    }
                    new Alerts().ShowNotification($"{count}/{irataHoursResponse.TotalRecords} IRATA Hours Saved Successfully for {inspectorName}.", true);
                });
        }
        #endregion Category Management
    }
}
