/*
 * Runs the program's fetch and sync steps directly through its DAL classes. Fetched data is
 * bulk-stored and read back. Local rows marked IsUpdated are uploaded with Sync, which returns how
 * many rows the server accepted, writes back server ids and clears the flag. The constructor
 * points the settings at the server fixture and empties the job, standard type, item and
 * corrective action tables and the stored sync results. CommonMethods.GetSyncInfo counts totals
 * and synced rows across these tables.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Runtime.CompilerServices;
using ApiManager.Requests;
using DORVERIX.Entities;
using LiftingGear_Windows;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using Xunit;
using LiftingGear_Windows.Models;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear.Tests
{
    /// <summary>
    /// Fetch and sync steps through the program's DAL classes against the server stand-in.
    /// </summary>
    [Collection("server")]
    public class FetchAndSyncTests
    {
        public FetchAndSyncTests(ServerStandIn server)
        {
            SQLiteHelper.Connect();
            CommonMethods.SaveAppSettings("", "", server.Url);
            Globals.BASE_URL = CommonMethods.GetAppSettings().ServerUrl;
            new Jobs().Clear();
            new StandardType().Clear();
            new InspectionItem().Clear();
            new CorrectiveActions().Clear();
            new SyncResult().SaveAll(new List<SyncResult>());
        }

        [Fact]
        public void FetchedJobsLandInTheLocalTableAndAFetchAgainReplacesThem()
        {
            var jobs = new Jobs();
            var fetched = jobs.Fetch("any-user").Jobs;
            Assert.NotEmpty(fetched);

            jobs.BulkInsertUpdate(fetched);
            // Storing a second fetch of the same jobs must update rows in place, so the stored
            // count matches one fetch and not two.
            jobs.BulkInsertUpdate(jobs.Fetch("any-user").Jobs);

            var stored = SQLite.GetAll<JobModel>("Job");
            Assert.Equal(fetched.Count, stored.Count);
            // Looking the job up by JobNo checks that the stored fields match the fetched record
            // after the second store.
            Assert.Equal(fetched[0].JobNumber, stored.Single(j => j.JobNo == fetched[0].JobNo).JobNumber);
        }

        [Fact]
        public void FetchedReferenceListIsReadThroughItsListProperty()
        {
            // The response carries its list in StandardTypes; BulkInsertUpdate returns the number
            // of rows written, which must equal that list's count.
            var response = new StandardType().Fetch(maxRecords: 1000);

            Assert.True(response.Success);
            Assert.NotEmpty(response.StandardTypes);
            Assert.Equal(response.StandardTypes.Count, new StandardType().BulkInsertUpdate(response.StandardTypes));
            Assert.Equal(response.StandardTypes.Count, new StandardType().Get().Count);
        }

        [Fact]
        public void ChangedJobColourIsUploadedAndThenCountsAsSynced()
        {
            var jobs = new Jobs();
            jobs.BulkInsertUpdate(jobs.Fetch("any-user").Jobs);
            int jobNo = SQLite.GetAll<JobModel>("Job").First().JobNo;
            // Setting IsUpdated = 1 is what GetUnsync selects on, so the edited job becomes the
            // only pending one.
            SQLiteHelper.ExecuteQuery("UPDATE Job SET CertifiedEquipmentColor = @Color, IsUpdated = 1 WHERE JobNo = @JobNo",
                new List<SQLiteParameter> { new SQLiteParameter("@Color", "Blue"), new SQLiteParameter("@JobNo", jobNo) });

            // As DataProcessor.SyncUnsyncedJobColors sends them.
            var unsynced = SQLite.GetUnsync<JobModel>("Job");
            Assert.Single(unsynced);
            // Sync returns 1 for the accepted job and clears its flag, so the next GetUnsync finds
            // none; a fresh fetch shows the server kept the colour.
            Assert.Equal(1, jobs.Sync(unsynced));

            Assert.Empty(SQLite.GetUnsync<JobModel>("Job"));
            Assert.Equal("Blue", jobs.Fetch("any-user").Jobs.Single(j => j.JobNo == jobNo).CertifiedEquipmentColor);
        }
            [Fact]
        public void PagedItemDownloadReportsTotalRecordsAndLandsEveryItemOnce()
        {
            var items = new InspectionItem();
            // Only the third argument changes across these calls, stepping through pages 1 to 3;
            // TotalRecords comes with the first page.
            var first = items.Fetch(1, 1, 1, 1);
            Assert.Equal(3, first.TotalRecords);

            foreach (var page in new[] { first, items.Fetch(1, 1, 2, 1), items.Fetch(1, 1, 3, 1) })
                items.BulkInsertUpdate(CommonMethods.CopyToList<InspectionItemModel>(page.InspectionItems));

            var stored = items.Get();
            // Sorting both lists makes the check independent of page and row order.
            Assert.Equal(new[] { "AUD-001", "BS-017", "WRS-001" }, stored.Select(i => i.SerialNo).OrderBy(s => s));
            Assert.Equal(new[] { 501, 502, 503 }, stored.Select(i => i.ItemId).OrderBy(i => i));
        }

        /// <summary>
        /// An item type and a manufacturer saved and sent as their forms do, then fetched again as
        /// a Fetch does (tables cleared, lists stored).
        /// </summary>
        [Fact]
        public void UploadedItemTypeAndManufacturerComeBackWithTheirNamesAndLinksOnTheNextFetch()
        {
            // The form gives a new type the next free id until the server answers with its own.
            var itemType = new ItemTypeModel { ItemTypeID = 9999, Name = "Chain hoist", CategoryTypeId = 1, IsNew = true };
            // The first InsertUpdate gives the row its local Id; the second stores that Id as
            // SyncId, the same key the request below sends.
            new ItemType().InsertUpdate(itemType);
            itemType.SyncId = itemType.Id.ToString();
            new ItemType().InsertUpdate(itemType);
            // Sync's item-type step reads the pending rows through GetUnsyncedItemTypes.
            var pending = ((DataProcessor)RuntimeHelpers.GetUninitializedObject(typeof(DataProcessor))).GetUnsyncedItemTypes().Single(x => x.Id == itemType.Id);
            // Category 3 sent here must come back on the fetched ItemTypeCategory row after the
            // tables are cleared.
            var request = new ItemTypeRequestModel { ItemTypeID = pending.ItemTypeID, Name = pending.Name, CategoryId = new List<int> { 3 }, CategoryTypeId = 1, SyncId = pending.Id, IsNew = pending.IsNew };
            // Sync writes the server's answer back to the local row, so the ItemTypeID read next
            // is the id the manufacturer link must use.
            Assert.Equal(1, new ItemType().Sync(new List<ItemTypeRequestModel> { request }));
            int itemTypeId = new ItemType().Get(null).Single(x => x.Id == itemType.Id).ItemTypeID;
            var manufacturer = new ManufacturerModel { ManufactureName = "Example Hoists Co", Address = "Quay 3" };
            new Manufacturer().InsertUpdate(manufacturer);
            // The manufacturer request links it to that item type through ItemTypeIdList.
            Assert.Equal(1, new Manufacturer().Sync(new List<ManufacturerRequestModel> { new ManufacturerRequestModel
                { ManufactureName = manufacturer.ManufactureName, Address = "Quay 3", SyncId = manufacturer.Id, IsNew = true, ItemTypeIdList = new List<int> { itemTypeId } } }));

            // Clearing the four tables and storing fresh fetches proves the names and links come
            // from the server, not from the rows just saved.
            new ItemType().Clear();
            new ItemTypeCategory().Clear();
            new Manufacturer().Clear();
            new ItemTypeManufacturer().Clear();
            new ItemType().BulkInsertUpdate(new ItemType().Fetch(1, 10000, 0, null, "CreatedOn", "DESC", "").ItemTypes);
            new ItemTypeCategory().BulkInsertUpdate(new ItemTypeCategory().Fetch(0, 0));
            new Manufacturer().BulkInsertUpdate(new Manufacturer().Fetch(1, 10000, 0, "ManufactureId", "ASC").ManufactureList);
            new ItemTypeManufacturer().BulkInsertUpdate(new ItemTypeManufacturer().Fetch(1, 10000).ItemType_M_List);

            Assert.Equal("Chain hoist", new ItemType().Get(null).Single(x => x.ItemTypeID == itemTypeId).Name);
            // Both the category link and the manufacturer link are keyed by the server item type
            // id obtained above.
            Assert.Equal(3, new ItemTypeCategory().Get(null).Single(x => x.ItemtypeId == itemTypeId).CategoryId);
            int manufacturerId = new Manufacturer().Get(null).Single(x => x.ManufactureName == "Example Hoists Co").ManufactureId;
            Assert.Equal(itemTypeId, new ItemTypeManufacturer().Get(null).Single(x => x.ManufacturerId == manufacturerId).ItemTypeId);
        }

        [Fact]
        public void NewCorrectiveActionIsUploadedGetsItsServerIdAndCountsAsSynced()
        {
            var actions = new CorrectiveActions();
            // The new action has no carID, so GetSyncInfo counts it in the total but not among the
            // synced.
            actions.InsertUpdate(new CorrectiveActionsModel { ItemID = 501 });
            SyncDetail before = CommonMethods.GetSyncInfo();
            Assert.Equal(1, before.TotalCorrectiveActions);
            Assert.Equal(0, before.SyncedCorrectiveActions);

            Assert.Equal(1, actions.Sync(actions.Get()));

            var stored = Assert.Single(actions.Get());
            // The server's carID is written back and IsUpdated cleared, which moves the action
            // into GetSyncInfo's synced count.
            Assert.True(stored.carID > 0);
            Assert.Equal(0, stored.IsUpdated);
            Assert.Equal(1, CommonMethods.GetSyncInfo().SyncedCorrectiveActions);
        }

        [Fact]
        public void UnsyncedUTMInspectionCountsAsPendingItem()
        {
            SyncDetail before = CommonMethods.GetSyncInfo();
            // Comparing with the counts taken before the insert keeps the test independent of UTM
            // rows the constructor does not clear.
            new UTMInspectionDAL().InsertUpdate(new UTMInspectionModel { JobNo = 1 });

            SyncDetail after = CommonMethods.GetSyncInfo();
            Assert.Equal(before.TotalItems + 1, after.TotalItems);
            Assert.Equal(before.SyncedItems, after.SyncedItems);
        }

        [Fact]
        public void RefusedUploadLeavesTheActionUnsyncedAndKeepsTheError()
        {
            var actions = new CorrectiveActions();
            // The action carries carID 999999, which the server refuses; the error message it
            // returns names that id.
            actions.InsertUpdate(new CorrectiveActionsModel { carID = 999999, ItemID = 501 });

            // A refused row counts 0, keeps its pending flag so Count(unSync: true) still finds
            // it, and leaves one SyncResult recording the error.
            Assert.Equal(0, actions.Sync(actions.Get()));

            Assert.Equal(1, actions.Count(unSync: true));
            var error = Assert.Single(new SyncResult().GetAll());
            Assert.True(error.ErrorOccured);
            Assert.Contains("999999", error.ErrorMessage);
        }
    }
}
