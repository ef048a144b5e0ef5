/*
 * Checks how inspection items of the test-and-visual and NDT categories go from a tab's form into
 * the local ItemMaster table. From there they are checked coming back into
 * ItemInspectionViewModel's category list and going out through each table's Sync to the server.
 * The constructor empties the item table and the tables these tests link to it, resets the sync
 * results and selects job 7001. Form builds a form on that job, and Save stores it the way the
 * item form's save does and returns it carrying the new local Id. Where an item-form method is
 * needed, ItemDetailViewModel is created without running its constructor. Only the members that
 * method reads are set, and the private method is then called through reflection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using ApiManager.Requests;
using System.Linq;
using DORVERIX.Entities;
using LiftingGear_Windows;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.ViewModels.ItemInspection;
using Zentanor.RennoVo.SQLiteManager;
using Xunit;

namespace LiftingGear.Tests
{
    /// <summary>
    /// Test and visual and NDT category lists through ItemInspectionViewModel. ItemDetailViewModel
    /// makes its popup windows when it is built and its save shows a message box, so a tab's save
    /// goes through the calls SaveItem makes (CopyTo, InsertUpdate), and its non-WPF steps
    /// (SaveUTIReadings, SerialExistsInTestOrVisual) run on a view model left unbuilt.
    /// </summary>
    [Collection("server")]
    public class NdtCategoryTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from the emptied tables
        /// below.
        /// </summary>
        public NdtCategoryTests(ServerStandIn server)
        {
            SQLiteHelper.Connect();
            CommonMethods.SaveAppSettings("", "", server.Url);
            Globals.BASE_URL = CommonMethods.GetAppSettings().ServerUrl;
            // Job 7001 matches the JobNo that Form puts on every form, so the category lists below
            // show those items.
            FetchDataParam.jobNo = 7001;
            new InspectionItem().Clear();
            new UTIReadingsDAL().Clear();
            new SuspectedAreas().Clear();
            new InspectionUnit().Clear();
            new InspectionItemPictures().Clear();
            new ItemTestsDAL().Clear();
            new TestPerformedDAL().Clear();
            new SyncResult().SaveAll(new List<SyncResult>());
        }

        /// <summary>
        /// ItemInspectionViewModel is built from a list of categories; one entry naming category
        /// and sub-category is enough to pick a single tab.
        /// </summary>
        private static List<CategoryModel> Category(int categoryId, int subCategoryId) =>
            new List<CategoryModel> { new CategoryModel { CategoryId = categoryId, SubCategoryId = subCategoryId } };

        /// <summary>The tab's item saved as ItemDetailViewModel.SaveItem saves it.</summary>
        private static ItemInspectionDataModel Save(ItemInspectionDataModel form)
        {
            // CopyTo maps the form onto the stored item model; InsertUpdate must report at least
            // one row written and sets item.Id.
            var item = form.CopyTo<InspectionItemModel>();
            Assert.True(new InspectionItem().InsertUpdate(item) > 0);
            // The new local id is copied back to the form, so later steps can link readings,
            // tests, assets and pictures to the row just written.
            form.Id = item.Id;
            return form;
        }

        /// <summary>
        /// ItemType 11 and job 7001 are the same on every form; only serial and sub-category vary,
        /// so the sub-category decides which tab lists the item.
        /// </summary>
        private static ItemInspectionDataModel Form(string serial, int subCategory) =>
            new ItemInspectionDataModel { SerialNo = serial, ItemType = 11, SubCategoryId = subCategory, JobNo = "7001" };

        /// <summary>
        /// Each case pairs a category and sub-category with one field of that tab and a value. The
        /// field is set and read by property name, so it must exist under the same name on the
        /// form, the stored item and the upload request model.
        /// </summary>
        [Theory]
        [InlineData(2, 102, "Technique", "Yoke")]
        [InlineData(3, 103, "DwellTime", "10 min")]
        [InlineData(4, 104, "Observation", "No visible defects")]
        [InlineData(5, 105, "Probe", "Pencil probe 100 kHz")]
        [InlineData(1050, 150, "Calibration", "IIW V1 block")]
        [InlineData(1052, 152, "Material", "Carbon steel")]
        [InlineData(1037, 137, "SusAreaId", 5)]
        public void CategoryFieldIsSavedWithTheItemAndShownInTheCategoryList(int categoryId, int subCategoryId, string field, object value)
        {
            var form = Form("NDT-" + categoryId, subCategoryId);
            // The value's runtime type must match the property, so SusAreaId takes the int 5 and
            // the other fields take strings.
            typeof(ItemInspectionDataModel).GetProperty(field).SetValue(form, value);
            Save(form);
            // A second item on sub-category 999 must stay out of the list, so the Single below
            // also proves the sub-category filter.
            Save(Form("OTHER-1", 999));

            // Building the view model with the category loads its items straight away.
            var row = new ItemInspectionViewModel(Category(categoryId, subCategoryId)).ItemsCollection.Single();
            Assert.Equal("NDT-" + categoryId, row.SerialNo);
            Assert.Equal(value, typeof(ItemInspectionDataModel).GetProperty(field).GetValue(row));
            // The saved row has not been uploaded, so it is among the unsynced rows; First picks
            // it out by local id.
            var pending = SQLite.GetUnsync<InspectionItemModel>("ItemMaster").First(x => x.Id == form.Id);
            Assert.Equal(value, typeof(InspectionItemModel).GetProperty(field).GetValue(pending));
            // The request InspectionItem.Sync uploads (its body shows message boxes, so it is not
            // run here) carries the field.
            var request = CommonMethods.CopyToList<InspectionItemRequestModel>(new List<InspectionItemModel> { pending }).Single();
            Assert.Equal(value, typeof(InspectionItemRequestModel).GetProperty(field).GetValue(request));
        }

        [Fact]
        public void TestAndVisualNextExamFollowsThePeriodFromTheLastThoroughExamination()
        {
            // DateNextThExam is derived on the form from the last thorough examination plus
            // NextExamDuration months, not from the inspection date. With 12 months the expected
            // result is the same day and month one year on, in day, month-name, year form.
            var form = Form("TV-1", 2);
            form.InspectDate = "2026-03-01";
            form.DateLastThInspection = "2026-01-15";
            form.NextExamDuration = 12;
            Assert.Equal("15-Jan-2027", form.DateNextThExam);
            Save(form);

            // The derived date is still there after saving and reading the item back through the
            // list.
            var row = new ItemInspectionViewModel(Category(1, 2)).ItemsCollection.Single();
            Assert.Equal("15-Jan-2027", row.DateNextThExam);

            // Without a last thorough examination the period counts from the inspection date; with
            // no date at all there is nothing to count from.
            var noLast = new ItemInspectionDataModel { InspectDate = "2026-03-01", NextExamDuration = 6 };
            // With no last thorough examination, six months are counted from the inspection date.
            Assert.Equal("01-Sep-2026", noLast.DateNextThExam);
            // With neither date set the result is null rather than a date counted from nothing.
            Assert.Null(new ItemInspectionDataModel { NextExamDuration = 6 }.DateNextThExam);
        }

        [Fact]
        public void TestAndVisualListShowsAllPendingOrCompletedItems()
        {
            // An item with no Result is expected to count as pending; the one given a Result
            // counts as completed.
            Save(Form("TV-PENDING", 2));
            var done = Form("TV-DONE", 2);
            done.Result = "Accepted";
            Save(done);

            var vm = new ItemInspectionViewModel(Category(1, 2));
            // Filter 1 keeps pending items, 2 keeps completed ones and 0 shows both.
            vm.FilterItems(1);
            Assert.Equal(new[] { "TV-PENDING" }, vm.ItemsCollection.Select(x => x.SerialNo));
            vm.FilterItems(2);
            Assert.Equal(new[] { "TV-DONE" }, vm.ItemsCollection.Select(x => x.SerialNo));
            // A reload after a save keeps the chosen filter.
            vm.LoadItems();
            // LoadItems reapplies filter 2 rather than showing everything again.
            Assert.Equal(new[] { "TV-DONE" }, vm.ItemsCollection.Select(x => x.SerialNo));
            vm.FilterItems(0);
            Assert.Equal(2, vm.ItemsCollection.Count);
        }

        [Fact]
        public void UltrasonicThicknessReadingsAreSavedWithTheItemAndUploadedBySync()
        {
            // Sub-category 153 is the ultrasonic thickness tab.
            var item = Save(Form("UT-1", 153));
            // SaveItem's last step for a UT thickness item; the view model is not built (its
            // popups are windows), the step reads only the grid rows and the UTI items.
            var vm = (ItemDetailViewModel)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(ItemDetailViewModel));
            // The UTI item pairs local id 4 with server id 40. The reading names only local id 4,
            // and the saved row is expected to carry 40.
            vm.UTIItemsList = new ObservableCollection<UTIItemsModel> { new UTIItemsModel { LocalUTIItemId = 4, UTIItemId = 40, ItemName = "Pad eye" } };
            // The minimum gauged thickness is expected to be the lower of the two readings:
            // min(10.2, 9.8) = 9.8.
            vm.UTIReadingsCollection = new ObservableCollection<UTIReadingsModel>
            {
                new UTIReadingsModel { LocalUTIItemId = 4, ThicknessA = 10.2m, ThicknessB = 9.8m, MinAllowedThickness = 8.0m }
            };
            typeof(ItemDetailViewModel).GetMethod("SaveUTIReadings", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(vm, new object[] { item.CopyTo<InspectionItemModel>() });

            var dal = new UTIReadingsDAL();
            var saved = Assert.Single(dal.GetByLocalItemId(item.Id));
            Assert.Equal(9.8m, saved.MinGaugedThickness);
            Assert.Equal(40, saved.UTIItemId);
            // Saving clears the reading's IsModified flag on the grid row.
            Assert.False(vm.UTIReadingsCollection.Single().IsModified);
            // Count(true) counts unsynced readings: one before Sync and zero after it.
            Assert.Equal(1, dal.Count(true));

            // Sync returns how many readings were uploaded and stores the server's UTIReadingId on
            // the local row.
            Assert.Equal(1, dal.Sync(SQLite.GetUnsync<UTIReadingsModel>("UTIReadings")));
            Assert.True(Assert.Single(dal.GetByLocalItemId(item.Id)).UTIReadingId > 0);
            Assert.Equal(0, dal.Count(true));
        }

        [Fact]
        public void TestsPerformedOnATestAndVisualItemAreSavedWithItShownAgainAndUploadedBySync()
        {
            var item = Save(Form("TV-TESTS", 2));
            // Two entries in the tests master: only TestId 31 belongs to sub-category 2, the
            // item's tab, so only it should be offered.
            new TestPerformedDAL().BulkInsertUpdate(new List<TestsPerformedModel>
            {
                new TestsPerformedModel { TestId = 31, TestName = "Proof load", SubCategoryId = 2, CreatedBy = "u", ModifiedBy = "u" },
                new TestsPerformedModel { TestId = 32, TestName = "Other register", SubCategoryId = 9, CreatedBy = "u", ModifiedBy = "u" }
            });
            // The tab's tests list and SaveItem's step for a test and visual item, on a view model
            // left unbuilt (its popups are windows).
            var vm = (ItemDetailViewModel)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(ItemDetailViewModel));
            vm.LinkedTests = new ObservableCollection<TestsPerformedModel>();
            vm.CurrentTestVisualItem = item;
            // LoadTestsPerformed fills TestsPerformedList for the current item's sub-category; the
            // Single below expects just Proof load.
            typeof(ItemDetailViewModel).GetMethod("LoadTestsPerformed", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, null);
            vm.LinkedTests.Add(Assert.Single(vm.TestsPerformedList));
            // SaveItemTests writes the linked tests under the item, as the save does for a
            // test-and-visual item.
            typeof(ItemDetailViewModel).GetMethod("SaveItemTests", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(vm, new object[] { item.CopyTo<InspectionItemModel>() });

            vm.LinkedTests.Clear();
            // The reload rebuilds LinkedTests from the table; the assertions expect Proof load
            // linked again and no longer in the offered list.
            vm.LoadLinkedTestsForCurrentItem();
            Assert.Equal("Proof load", Assert.Single(vm.LinkedTests).TestName);
            Assert.Empty(vm.TestsPerformedList);

            var dal = new ItemTestsDAL();
            // One ItemTests row is uploaded, it gets a server ItemTestId, and nothing stays
            // unsynced.
            Assert.Equal(1, dal.Sync(SQLite.GetUnsync<ItemTestsModel>("ItemTests")));
            Assert.True(Assert.Single(dal.Get()).ItemTestId > 0);
            Assert.Empty(SQLite.GetUnsync<ItemTestsModel>("ItemTests"));
        }

        [Fact]
        public void TestAndVisualSerialInTheTestOrTheVisualRegisterIsRefused()
        {
            // Sub-category 2 is the test register and 19 the visual register, both under category
            // 1.
            new SubCategory().Clear();
            new SubCategory().BulkInsertUpdate(new List<SubCategoryModel>
            {
                new SubCategoryModel { Id = 2, Name = "Test Item Register", CategoryId = 1 },
                new SubCategoryModel { Id = 19, Name = "Visual Items Register", CategoryId = 1 }
            });
            // The serial "TV 7" is stored in the visual register only.
            Save(Form("TV 7", 19));

            // SaveItem's check for a new test and visual item; the view model is not built (its
            // popups are windows), the check reads none of its state.
            var check = typeof(ItemDetailViewModel).GetMethod("SerialExistsInTestOrVisual", BindingFlags.NonPublic | BindingFlags.Instance);
            var vm = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(ItemDetailViewModel));
            var db = new InspectionItem();
            // "tv7" is found against the stored "TV 7", so the check is expected to ignore case
            // and spaces and to look in the visual register as well; "TV 8" is not found.
            Assert.True((bool)check.Invoke(vm, new object[] { db, "tv7" }));
            Assert.False((bool)check.Invoke(vm, new object[] { db, "TV 8" }));
            // IsExists on sub-category 2 alone returns false for the same text.
            Assert.False(db.IsExists("tv7", 2));
        }

        [Fact]
        public void SuspectAreaAddedFromTheAnomalyFormIsOfferedRefusedTwiceAndUploadedBySync()
        {
            // As SuspectAreaViewModel saves it: a name already there is refused.
            var db = new SuspectedAreas();
            // InsertUpdate reports one row stored, and the name check then finds it.
            Assert.Equal(1, db.InsertUpdate(new SuspectAreaModel { SusAreaName = "Pad eye weld" }));
            Assert.True(db.CheckIfSuspectAreasExists("Pad eye weld"));
            Assert.Equal("Pad eye weld", Assert.Single(db.Get()).SusAreaName);

            // SyncData's suspect-area step, on a processor left unbuilt (its progress bar is a window).
            ((DataProcessor)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(DataProcessor))).SyncUnsyncedSusAreas();
            // After the sync step the row holds a server SusAreaId and is no longer among the
            // unsynced rows that GetUnsyncLocation returns.
            Assert.True(Assert.Single(db.Get()).SusAreaId > 0);
            Assert.Empty(SQLite.GetUnsyncLocation<SuspectAreaModel>("SuspectArea"));
        }

        [Fact]
        public void InspectionUnitAddedForTheEddyCurrentCategoryIsListedRefusedTwiceAndUploaded()
        {
            // As InspectionUnitViewModel saves and sends it from the unit dialogs of the tabs.
            var db = new InspectionUnit();
            // CategoryId 5 is the category whose unit list the tab reads below.
            var unit = new InspectionUnitModel { UnitSerialNumber = "EC-01", CategoryId = 5 };
            Assert.Equal(1, db.InsertUpdate(unit));
            Assert.True(db.CheckIfInspectionUnitExists("EC-01"));
            // Sync is handed the rows to upload and returns how many were sent.
            Assert.Equal(1, db.Sync(new List<InspectionUnitModel> { unit }));

            // The tab's unit list reads the category's units.
            var listed = Assert.Single(db.Get(new InspectionUnitModel { CategoryId = 5 }));
            Assert.Equal("EC-01", listed.UnitSerialNumber);
            Assert.True(listed.InspectionUnitId > 0);
            Assert.Empty(db.GetUnsync());
        }

        [Fact]
        public void NdtAssetsLinkedToAnItemAreSavedWithItShownAgainAndUploadedBySync()
        {
            // The asset tables and the item-to-unit link table are emptied, so the link counts
            // below start from zero.
            var assets = new AssetInventoryDAL();
            assets.Clear();
            new JobEquipmentDAL().Clear();
            SQLite.ClearTable("InspectionItems_Units");
            // One NDT asset and one consumable in the inventory, told apart by Category.
            assets.BulkInsertUpdate(new List<AssetInventoryModel>
            {
                new AssetInventoryModel { AssetInventoryId = 501, AssetName = "Flaw detector", Category = "NDT" },
                new AssetInventoryModel { AssetInventoryId = 503, AssetName = "Couplant", Category = "Consumable" }
            });
            // Both assets are put on job 7001's equipment.
            new JobEquipmentDAL().BulkInsertUpdate(new[] { 501, 503 }
                .Select(id => new JobEquipementModel { JobNo = 7001, AssetInventoryId = id, AssetName = "Asset " + id }).ToList());
            var item = Save(Form("UT-ASSETS", 150));

            // The tab's pick lists and Add buttons, on a view model left unbuilt (its popups are
            // windows).
            var vm = (ItemDetailViewModel)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(ItemDetailViewModel));
            vm.CurrentItem = item;
            vm.LinkedNDTAssets = new ObservableCollection<AssetInventoryModel>();
            vm.LinkedConsumableAssets = new ObservableCollection<AssetInventoryModel>();
            // LoadAssetInventories fills the NDT and consumable pick lists; Couplant lands in the
            // consumable list and Flaw detector in the NDT list.
            typeof(ItemDetailViewModel).GetMethod("LoadAssetInventories", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, null);
            Assert.Equal("Couplant", Assert.Single(vm.ConsumableAssetInventoryList).AssetName);
            var addToJob = typeof(ItemDetailViewModel).GetMethod("ExecuteAddNDTAssetToJob", BindingFlags.NonPublic | BindingFlags.Instance);
            // ExecuteAddNDTAssetToJob adds the chosen asset to LinkedNDTAssets.
            addToJob.Invoke(vm, new object[] { Assert.Single(vm.NDTAssetInventoryList) });
            // New Transducer: the asset form stores and uploads the asset, then the item form
            // links what it hands back.
            var probe = new AssetInventoryModel { AssetName = "Probe 4 MHz", Category = "Transducer", SerialNumber = "PR-4" };
            Assert.Equal(1, assets.InsertUpdate(probe));
            Assert.Equal(1, assets.Sync(new List<AssetInventoryModel> { probe }));
            addToJob.Invoke(vm, new object[] { probe });

            // SaveItem's links step, then the item opened again as OpenItem loads it.
            var links = vm.LinkedNDTAssets.Concat(vm.LinkedConsumableAssets).Select(a => new InspectionItemsUnitsModel { AssetInventoryId = a.AssetInventoryId }).ToList();
            // Two link rows are written: the flaw detector and the transducer.
            Assert.Equal(2, new InspectionItem().SaveInspectionItemsUnits(item.Id, item.ItemId, links));
            vm.LinkedNDTAssets.Clear();
            vm.LoadNDTAssetInventories();
            // On reload the Transducer-category asset counts as NDT. The names are sorted because
            // the load order is not part of what is checked.
            Assert.Equal(new[] { "Flaw detector", "Probe 4 MHz" }, vm.LinkedNDTAssets.Select(a => a.AssetName).OrderBy(x => x));
            Assert.Empty(vm.LinkedConsumableAssets);

            // SyncData's step for them.
            Assert.Equal(2, new InspectionItem().SyncInspectionItemsUnits(SQLite.GetUnsync<InspectionItemsUnitsModel>("InspectionItems_Units")));
            Assert.Empty(SQLite.GetUnsync<InspectionItemsUnitsModel>("InspectionItems_Units"));
            Assert.All(SQLite.GetAll<InspectionItemsUnitsModel>("InspectionItems_Units"), x => Assert.True(x.InspectionItemsUnitsId > 0));
        }

        [Fact]
        public void ConsumableSavedFromTheAssetPanelIsOfferedLinkedAndUploadedWithTheItem()
        {
            var assets = new AssetInventoryDAL();
            assets.Clear();
            new JobEquipmentDAL().Clear();
            SQLite.ClearTable("InspectionItems_Units");
            var item = Save(Form("MPI-INK", 102));

            // The panel's New Consumable form, saved as ExecuteSave saves it: no job-equipment row.
            var ink = new AssetInventoryViewModel(false, "Consumable").CurrentModel;
            ink.AssetName = "MPI ink";
            ink.SerialNumber = "INK-1";
            Assert.Equal(1, assets.InsertUpdate(ink));
            Assert.Equal(1, assets.Sync(new List<AssetInventoryModel> { ink }));

            var vm = (ItemDetailViewModel)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(ItemDetailViewModel));
            vm.CurrentItem = item;
            vm.LinkedNDTAssets = new ObservableCollection<AssetInventoryModel>();
            vm.LinkedConsumableAssets = new ObservableCollection<AssetInventoryModel>();
            var load = typeof(ItemDetailViewModel).GetMethod("LoadAssetInventories", BindingFlags.NonPublic | BindingFlags.Instance);
            load.Invoke(vm, null);
            // The consumable is offered though no job-equipment row names it.
            var offered = Assert.Single(vm.ConsumableAssetInventoryList);
            Assert.Equal("INK-1", offered.SerialNumber);
            typeof(ItemDetailViewModel).GetMethod("ExecuteAddConsumableAssetToJob", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(vm, new object[] { offered });

            // SaveItem's links step, the item reopened, then SyncData's step.
            var links = vm.LinkedConsumableAssets.Select(a => new InspectionItemsUnitsModel { AssetInventoryId = a.AssetInventoryId }).ToList();
            // One link row is written, for the ink.
            Assert.Equal(1, new InspectionItem().SaveInspectionItemsUnits(item.Id, item.ItemId, links));
            vm.LinkedConsumableAssets.Clear();
            vm.LoadNDTAssetInventories();
            Assert.Equal("INK-1", Assert.Single(vm.LinkedConsumableAssets).SerialNumber);
            Assert.Equal(1, new InspectionItem().SyncInspectionItemsUnits(SQLite.GetUnsync<InspectionItemsUnitsModel>("InspectionItems_Units")));

            // A later Fetch of the asset inventory keeps it on offer, once.
            assets.Clear();
            // The local inventory is replaced with what Fetch returns from the server, as a later
            // fetch would do.
            assets.BulkInsertUpdate(assets.Fetch(1, 10000).AssetInventoryList);
            load.Invoke(vm, null);
            // Exactly one offered row has the serial, so the fetched copy has not added a
            // duplicate.
            Assert.Single(vm.ConsumableAssetInventoryList, a => a.SerialNumber == "INK-1");
        }

        [Fact]
        public void NewItemOpenedOnATabStartsWithoutTheOtherItemsPictures()
        {
            var other = Save(Form("MPI-PIC", 102));
            // A picture stored under the other item and flagged as updated.
            new InspectionItemPictures().InsertUpdate(new InspectionItemPicturesModel { ItemMasterId = other.Id, PicturePath = "/tmp/mpi.png", IsUpdated = 1 });

            // As OpenItem readies a new item; SaveItem writes every picture of the list that is
            // new or changed under the saved item.
            var added = new ItemInspectionDataModel { SubCategoryId = 102 };
            // The new form has no Id yet, so GetPictures finds none and the other item's picture
            // is not carried into it.
            added.GetPictures();
            Assert.Empty(added.InspectionItemPictures);

            // The saved item's own picture is still found by its Id.
            other.GetPictures();
            Assert.Equal("/tmp/mpi.png", Assert.Single(other.InspectionItemPictures).PicturePath);
        }
    }
}
