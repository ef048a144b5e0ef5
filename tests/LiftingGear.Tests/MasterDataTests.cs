/*
 * Exercises the master data lists and their saves against the ServerStandIn. The constructor
 * connects the local SQLite store, points Globals.BASE_URL at the server URL read back from the
 * saved settings, and empties every master table and the stored sync results, so each test starts
 * from empty tables. Most tests write a row locally, build a request from it with
 * CommonMethods.CopyTo, send it through the DAL's Sync, and then read the store back to check the
 * ids left on the row and on the rows linking to it. The list tests drive the view models'
 * Keyword, PageSize and paging command directly.
 */
using System.Collections.Generic;
using System.Linq;
using ApiManager.Requests;
using DORVERIX.Entities;
using LiftingGear_Windows;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.ViewModels;
using Xunit;
using LiftingGear_Windows.Models;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear.Tests
{
    /// <summary>
    /// The master lists and their add and edit forms. The lists whose view model opens a window as
    /// it is made (item types, manufacturers, pipe details, pipe inspection tools) are saved here
    /// through the DAL calls their view model's save makes.
    /// </summary>
    [Collection("server")]
    public class MasterDataTests
    {
        /// <summary>
        /// This runs before every test. Link tables are cleared along with their parents, so a link
        /// written by one test is never counted by the next.
        /// </summary>
        public MasterDataTests(ServerStandIn server)
        {
            SQLiteHelper.Connect();
            CommonMethods.SaveAppSettings("", "", server.Url);
            Globals.BASE_URL = CommonMethods.GetAppSettings().ServerUrl;
            new Locations().Clear();
            new InternalRigLocation().Clear();
            new ItemType().Clear();
            new ItemTypeCategory().Clear();
            new Manufacturer().Clear();
            new ItemTypeManufacturer().Clear();
            new Standards().Clear();
            new StandardType().Clear();
            new SOPDAL().Clear();
            new PipeDetail().Clear();
            new PipeInspectionTool().Clear();
            new Well().Clear();
            // Saving an empty list replaces the stored sync results, so a failure saved by one
            // test cannot show up in another.
            new SyncResult().SaveAll(new List<SyncResult>());
        }

        [Fact]
        public void LocationListFiltersByKeywordAndPages()
        {
            foreach (var name in new[] { "Deck A", "Pump Room", "Deck B" })
                new Locations().InsertUpdate(new LocationModel { LocationName = name });

            // With three rows and a PageSize of 2 there are two pages. The list is expected in
            // name order, not insert order, so page one holds Deck A and Deck B, and the next page
            // holds only Pump Room, even though Pump Room was inserted second.
            var vm = new LocationViewModel();
            vm.PageSize = 2;
            Assert.Equal(2, vm.TotalPages);
            Assert.Equal(new[] { "Deck A", "Deck B" }, vm.ItemsCollection.Select(x => x.LocationName));
            vm.NextPageCommand.Execute(null);
            Assert.Equal("Pump Room", Assert.Single(vm.ItemsCollection).LocationName);

            // Setting Keyword is expected to return to page 1 and to match regardless of case,
            // since the lowercase "deck" still finds both Deck rows.
            vm.Keyword = "deck";
            Assert.Equal(1, vm.CurrentPage);
            Assert.Equal(new[] { "Deck A", "Deck B" }, vm.ItemsCollection.Select(x => x.LocationName));
        }

        [Fact]
        public void AddedLocationIsUploadedAndListedAgainAfterTheRigsLocationsAreFetched()
        {
            // As LocationViewModel's save in add mode writes it, sends it and reloads the rig's
            // locations from the server.
            FetchDataParam.rigId = 1;
            // The internal location is written first because the location row refers to it by the
            // LocalId that is read back after the insert.
            var internalLocation = new InternalRigLocationModel { Name = "Mud room" };
            new InternalRigLocation().InsertUpdate(internalLocation);
            new Locations().InsertUpdate(new LocationModel { LocationName = "Mud room", InternalRigLocationId = internalLocation.LocalId, LocalInternalLocationId = internalLocation.LocalId, RigId = 1 });
            // The upload request carries the rig and a SyncId made from the local id as text. Both
            // are set only after the local writes.
            internalLocation.RigId = FetchDataParam.rigId;
            internalLocation.SyncId = internalLocation.LocalId.ToString();
            var request = new LocationRequestModel { InternalRigLocationList = new List<InternalRigLocationModel> { internalLocation } };
            // One internal location is sent, and one is expected to be reported as synced.
            Assert.Equal(1, new InternalRigLocation().Sync(request));
            // The local locations are replaced with the rig's list from the server (page 1, page
            // size 10000), so the row checked below is the server's copy, not the one written
            // above.
            new Locations().Clear();
            new Locations().BulkInsertUpdate(new Locations().Fetch(FetchDataParam.rigId, 1, 10000).LocationList);

            var vm = new LocationViewModel();
            vm.Keyword = "mud";
            // The listed row must now refer to an internal location id above 100000 rather than
            // the local id it was written with, and no internal location may be left unsynced.
            Assert.True(Assert.Single(vm.ItemsCollection).InternalRigLocationId > 100000);
            Assert.Empty(SQLite.GetUnsyncLocation<InternalRigLocationModel>("InternalRigLocation"));
        }

        [Fact]
        public void EditedLocationIsRenamedInPlaceAndUploadedUnderItsInternalLocationsId()
        {
            // A location the server has, as a fetch stores it.
            FetchDataParam.rigId = 1;
            // Sets up a location the server already has: the internal location is inserted,
            // synced, and the rig's locations are fetched, so the row found by keyword is the
            // server's copy.
            var internalLocation = new InternalRigLocationModel { Name = "Pipe deck", RigId = 1 };
            new InternalRigLocation().InsertUpdate(internalLocation);
            internalLocation.SyncId = internalLocation.LocalId.ToString();
            new InternalRigLocation().Sync(new LocationRequestModel { InternalRigLocationList = new List<InternalRigLocationModel> { internalLocation } });
            new Locations().BulkInsertUpdate(new Locations().Fetch(1).LocationList);
            var vm = new LocationViewModel();
            vm.Keyword = "pipe deck";
            var row = Assert.Single(vm.ItemsCollection);

            // LocationViewModel's edit: the row's own internal location selected, its name no
            // duplicate of itself; then the DAL calls its save makes.
            var own = vm.BeginEdit(row);
            // BeginEdit is expected to return and select the row's own internal location and to
            // leave add mode off. The duplicate check must pass the same name in another case when
            // row.Id is given, and fail without it.
            Assert.Equal(internalLocation.LocalId, vm.SelectedLocation.LocalId);
            Assert.False(vm.IsAddNew);
            Assert.False(vm.CheckIfLocationExists("PIPE DECK", row.Id));
            Assert.True(vm.CheckIfLocationExists("PIPE DECK"));
            // The new name is set on both the internal location and the row, and both are saved
            // locally before the sync. The listing after the refetch must then show the new name
            // under own.Id.
            own.Name = row.LocationName = "Pipe deck aft";
            new InternalRigLocation().InsertUpdate(own);
            Assert.Equal(1, new Locations().InsertUpdate(row));
            own.SyncId = own.LocalId.ToString();
            Assert.Equal(1, new InternalRigLocation().Sync(new LocationRequestModel { InternalRigLocationList = new List<InternalRigLocationModel> { own } }));
            // Clearing and refetching means the check reads the server's version. The rename must
            // also appear in the server's own internal-location list.
            new Locations().Clear();
            new Locations().BulkInsertUpdate(new Locations().Fetch(1).LocationList);

            var list = new LocationViewModel();
            list.Keyword = "pipe deck";
            var renamed = Assert.Single(list.ItemsCollection);
            Assert.Equal("Pipe deck aft", renamed.LocationName);
            Assert.Equal(own.Id, renamed.InternalRigLocationId);
            Assert.Equal("Pipe deck aft", Assert.Single(new InternalRigLocation().Fetch(1).InternalRigLocationList, x => x.Id == own.Id).Name);

            // A location added offline: its internal location has no server id yet, and is no
            // "-- ADD NEW --" for that.
            var offline = new InternalRigLocationModel { Name = "Store", RigId = 1 };
            // This internal location is only inserted and never synced. BeginEdit on a row that
            // points to it only through LocalInternalLocationId must still open in edit mode and
            // leave the row's name unchanged.
            new InternalRigLocation().InsertUpdate(offline);
            var pendingRow = new LocationModel { LocationName = "Store", LocalInternalLocationId = offline.LocalId };
            var editor = new LocationViewModel();
            editor.BeginEdit(pendingRow);
            Assert.False(editor.IsAddNew);
            Assert.Equal("Store", pendingRow.LocationName);
            new InternalRigLocation().Clear();
        }

        [Fact]
        public void NewItemTypeIsSyncedWithItsCategoriesAndGetsItsServerId()
        {
            // As ItemTypeViewModel's save writes it and sends it.
            var db = new ItemType();
            // The item type is inserted once to get a local Id. It is then saved again with SyncId
            // set to that Id and ItemTypeID set one above the largest stored value, so the row has
            // an ItemTypeID before the sync.
            var model = new ItemTypeModel { Name = "Shackle", CategoryTypeId = 1, IsNew = true };
            Assert.Equal(1, db.InsertUpdate(model));
            model.SyncId = model.Id.ToString();
            model.ItemTypeID = db.GetMaxItemTypeID() + 1;
            db.InsertUpdate(model);
            // The category link is written with that provisional ItemTypeID and with the local Id.
            // After the sync, its ItemtypeId must equal the type's stored ItemTypeID.
            new ItemTypeCategory().InsertUpdate(new ItemTypeCategoryModel { CategoryId = 3, ItemtypeId = model.ItemTypeID, LocalItemTypeId = model.Id });

            // The request copies the model's fields. SyncId takes the local Id as a number, and
            // CategoryId lists the one linked category.
            var request = CommonMethods.CopyTo<ItemTypeRequestModel>(model);
            request.SyncId = model.Id;
            request.CategoryId = new List<int> { 3 };
            Assert.Equal(1, db.Sync(new List<ItemTypeRequestModel> { request }));

            // After the sync, exactly one item type must be stored, with an id above 100000 and
            // IsUpdated at 0.
            var stored = Assert.Single(db.Get(null));
            Assert.True(stored.ItemTypeID > 100000);
            Assert.Equal(0, stored.IsUpdated);
            Assert.Equal(stored.ItemTypeID, Assert.Single(new ItemTypeCategory().Get(null)).ItemtypeId);
        }

        [Fact]
        public void NewManufacturerIsSyncedAndItsItemTypeLinkTakesTheServerId()
        {
            // As ItemTypeManufacturerViewModel's save writes it and sends it.
            var db = new Manufacturer();
            // This follows the same two-step save as the item type: insert for a local Id, then
            // save again with SyncId and a provisional ManufactureId one above the stored maximum.
            var model = new ManufacturerModel { ManufactureName = "Crosby", Address = "Tulsa" };
            Assert.Equal(1, db.InsertUpdate(model));
            model.SyncId = model.Id.ToString();
            model.ManufactureId = db.GetMaxManufacturerID() + 1;
            model.IsNew = true;
            db.InsertUpdate(model);
            // The item type link holds the provisional ManufactureId and the local Id. The last
            // check requires its ManufacturerId to follow the manufacturer to its synced id.
            new ItemTypeManufacturer().InsertUpdate(new ItemTypeManufacturerModel { ItemTypeId = 7, LocalManId = model.Id, ManufacturerId = model.ManufactureId, SyncId = model.Id.ToString() });

            var request = CommonMethods.CopyTo<ManufacturerRequestModel>(model);
            request.SyncId = model.Id;
            request.ItemTypeIdList = new List<int> { 7 };
            Assert.Equal(1, db.Sync(new List<ManufacturerRequestModel> { request }));

            var stored = Assert.Single(db.Get(null));
            Assert.True(stored.ManufactureId > 100000);
            Assert.Equal(0, stored.IsUpdated);
            Assert.Equal(stored.ManufactureId, Assert.Single(new ItemTypeManufacturer().Get(null)).ManufacturerId);
        }

        [Fact]
        public void ManufacturerJustAddedIsReadBackWithItsServerIdAndEditedUnderIt()
        {
            // As ItemTypeManufacturerViewModel's save writes it, sends it and reads it back for
            // its list row, then as the row's edit saves it again.
            var db = new Manufacturer();
            var model = new ManufacturerModel { ManufactureName = "North Hoist Ltd", Address = "Quay 3" };
            db.InsertUpdate(model);
            model.SyncId = model.Id.ToString();
            model.ManufactureId = db.GetMaxManufacturerID() + 1;
            model.IsNew = true;
            db.InsertUpdate(model);
            var request = CommonMethods.CopyTo<ManufacturerRequestModel>(model);
            request.SyncId = model.Id;
            db.Sync(new List<ManufacturerRequestModel> { request });
            // The row is read back by its local Id because the in-memory model still holds the
            // provisional ManufactureId.
            var row = Assert.Single(db.Get(new ManufacturerModel { Id = model.Id }));
            // The id the saved model kept names no row any more.
            Assert.Empty(db.Get(new ManufacturerModel { ManufactureId = model.ManufactureId }));

            // The edit saves the read-back row, which carries the synced id, and sends it again.
            // Exactly one row must remain locally, and the server's list must show the new name.
            row.ManufactureName = "North Hoist Limited";
            db.InsertUpdate(row);
            var edit = CommonMethods.CopyTo<ManufacturerRequestModel>(row);
            edit.SyncId = row.Id;
            Assert.Equal(1, db.Sync(new List<ManufacturerRequestModel> { edit }));
            Assert.Equal("North Hoist Limited", Assert.Single(db.Get(null)).ManufactureName);
            Assert.Equal("North Hoist Limited", Assert.Single(db.Fetch().ManufactureList, x => x.ManufactureName.StartsWith("North Hoist")).ManufactureName);
        }

        [Fact]
        public void SavedStandardIsSyncedAndListedWithItsTypeUnderItsKeyword()
        {
            // The type is stored locally first so the listing can show its name for Standardtypeid
            // 4.
            new StandardType().InsertUpdate(new StandardTypeModel { StandardID = 4, StandardName = "Lifting" });

            // Built with an item type, the view model ties the new standard to ItemTypeID 12.
            // SaveStandard is expected to return 2 and to leave nothing unsynced.
            var vm = new StandardsViewModel(new ItemTypeModel { ItemTypeID = 12 });
            vm.CurrentModel.Name = "EN 13889";
            vm.CurrentModel.Standardtypeid = 4;
            Assert.Equal(2, vm.SaveStandard(vm.CurrentModel));

            // A view model built without an item type lists all standards, and the keyword matches
            // part of the name.
            var list = new StandardsViewModel();
            list.Keyword = "13889";
            var row = Assert.Single(list.ItemsCollection);
            Assert.Equal("Lifting", row.StandardType.StandardName);
            Assert.Equal(12, row.Standard.ItemtypeID);
            Assert.True(row.Standard.StandardID > 100000);
            Assert.Empty(new Standards().GetUnsync());
        }

        [Fact]
        public void SavedStandardTypeIsSyncedAndListedUnderItsKeyword()
        {
            // SaveStandardType is expected to return 2. The type must then be listed by a
            // lowercase fragment of its name with an id above 100000, with nothing left unsynced.
            var vm = new StandardTypeViewModel();
            vm.CurrentModel.StandardName = "Offshore";
            Assert.Equal(2, vm.SaveStandardType(vm.CurrentModel));

            var list = new StandardTypeViewModel();
            list.Keyword = "offs";
            Assert.True(Assert.Single(list.ItemsCollection).StandardID > 100000);
            Assert.Empty(new StandardType().GetUnsync());
        }

        [Fact]
        public void SavedSopIsKeptForItsItemTypeAndSynced()
        {
            // The view model gets item type 12 and the string "1". The saved SOP must be found by
            // ItemtypeId 12 with an id above 100000 and IsUpdated at 0.
            var vm = new SOPViewModel(new ItemTypeModel { ItemTypeID = 12 }, "1");
            vm.CurrentModel.SOP = "Check the pin before each lift";
            Assert.Equal(2, vm.SaveSOP(vm.CurrentModel));

            var stored = Assert.Single(new SOPDAL().Get(new SOPModel { ItemtypeId = 12 }));
            Assert.True(stored.SopId > 100000);
            Assert.Equal(0, stored.IsUpdated);
        }

        [Fact]
        public void ItemOnAStandardSavedOfflineFollowsItToItsServerId()
        {
            // The fetched standards, then a new one as StandardsViewModel.SaveStandard writes it;
            // the item chosen on it before the sync.
            new Standards().BulkInsertUpdate(new Standards().Fetch(1, 10000).Standards);
            // The standards are fetched and stored first, so the max-plus-one StandardID is taken
            // over those rows as well.
            var standard = new StandardModel { Name = "EN 13414", ItemtypeID = 12, Standardtypeid = 4, IsNew = true, StandardID = new Standards().GetMaxStandardID() + 1 };
            Assert.Equal(1, new Standards().InsertUpdate(standard));
            // The item refers to the standard only by its provisional StandardID. After the sync,
            // its StandardId must equal the standard's new id.
            var item = new InspectionItemModel { SerialNo = "STD-LINK-1", ItemType = 12, SubCategoryId = 1, JobNo = "7001", StandardId = standard.StandardID };
            Assert.True(new InspectionItem().InsertUpdate(item) > 0);

            Assert.Equal(1, new Standards().Sync(new List<StandardRequestModel> { CommonMethods.CopyTo<StandardRequestModel>(standard) }));

            var stored = Assert.Single(new Standards().Get(null), x => x.Name == "EN 13414");
            Assert.True(stored.StandardID > 100000);
            Assert.Equal(stored.StandardID, new InspectionItem().Get().Single(x => x.Id == item.Id).StandardId);
        }

        [Fact]
        public void ItemOnASopSavedOfflineFollowsItToItsServerId()
        {
            // As SOPViewModel.SaveSOP writes it; the item chosen on it before the sync.
            var sop = new SOPModel { SOP = "Inspect the eye before lifting", ItemtypeId = 12, SopId = new SOPDAL().GetMaxSOPID() + 1 };
            Assert.Equal(1, new SOPDAL().InsertUpdate(sop));
            sop.SyncId = sop.Id.ToString();
            new SOPDAL().InsertUpdate(sop);
            var item = new InspectionItemModel { SerialNo = "SOP-LINK-1", ItemType = 12, SubCategoryId = 1, JobNo = "7001", SopId = sop.SopId };
            Assert.True(new InspectionItem().InsertUpdate(item) > 0);

            Assert.Equal(1, new SOPDAL().Sync(new List<SOPAreaRequestModel> { CommonMethods.CopyTo<SOPAreaRequestModel>(sop) }));

            var stored = Assert.Single(new SOPDAL().Get(new SOPModel { ItemtypeId = 12 }));
            Assert.True(stored.SopId > 100000);
            // The item's SopId must match the stored SOP's id after the sync, showing the link
            // followed the SOP.
            Assert.Equal(stored.SopId, new InspectionItem().Get().Single(x => x.Id == item.Id).SopId);
        }

        [Fact]
        public void AStoredFailureOfAnotherKindOutlivesASuccessfulSync()
        {
            // A failure of kind ITEM_TYPES is stored before a successful manufacturer sync. The
            // sync must not remove it, so results for one entity name outlive another entity's
            // sync.
            new SyncResult { SyncId = "5", EntityName = "ITEM_TYPES", ErrorOccured = true, ErrorMessage = "Name already in use" }.Save();

            var db = new Manufacturer();
            var model = new ManufacturerModel { ManufactureName = "Van Beest", Address = "Sliedrecht" };
            Assert.Equal(1, db.InsertUpdate(model));
            var request = CommonMethods.CopyTo<ManufacturerRequestModel>(model);
            request.SyncId = model.Id;
            Assert.Equal(1, db.Sync(new List<ManufacturerRequestModel> { request }));

            Assert.Contains(new SyncResult().GetAll(), x => x.EntityName == "ITEM_TYPES" && x.SyncId == "5");
        }

        [Fact]
        public void NewPipeDetailIsSyncedAndGetsItsServerId()
        {
            // As PipeDetailViewModel's save writes it and sends it.
            var model = new PipeDetailModel { PipeOD = "5", Grade = "S-135", Range = "2" };
            Assert.Equal(1, new PipeDetail().InsertUpdate(model));
            var request = CommonMethods.CopyTo<PipeDetailRequestModel>(model);
            request.SyncId = model.Id;
            Assert.Equal(1, new PipeDetail().Sync(new List<PipeDetailRequestModel> { request }));

            var stored = Assert.Single(new PipeDetail().Get(null));
            Assert.True(stored.PipeDetailId > 100000);
            Assert.Equal("S-135", stored.Grade);
        }

        [Fact]
        public void NewPipeInspectionToolIsSyncedAndGetsItsServerId()
        {
            // As PipeItemInspectionToolViewModel's save writes it and sends it.
            var model = new PipeInspectionToolModel { Name = "EMI unit", Model = "X2" };
            // As with pipe details, only SyncId is set. The stored tool must get an id above
            // 100000 and keep its Model.
            Assert.Equal(1, new PipeInspectionTool().InsertUpdate(model));
            var request = CommonMethods.CopyTo<PipeInspectionToolRequest>(model);
            request.SyncId = model.Id;
            Assert.Equal(1, new PipeInspectionTool().Sync(new List<PipeInspectionToolRequest> { request }));

            var stored = Assert.Single(new PipeInspectionTool().Get(null));
            Assert.True(stored.InspectionToolId > 100000);
            Assert.Equal("X2", stored.Model);
        }

        [Fact]
        public void WellListShowsTheStoredWells()
        {
            // WellViewModel is expected to list the stored wells as soon as it is created, with no
            // keyword set.
            new Well().InsertUpdate(new WellModel { WellNUmber = "W-7" });

            Assert.Equal("W-7", Assert.Single(new WellViewModel().ItemsCollection).WellNUmber);
        }
    }
}
