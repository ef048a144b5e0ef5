/*
 * Exercises the equipment-category parts of the item form against the local SQLite database and
 * the server fixture. Each test saves an item the way the form does and builds an
 * ItemDetailViewModel without its constructor. It fills the category list on that view model and
 * calls its save or load method. Pending rows are then uploaded through the DAL Sync methods and
 * read back to check server ids and cleared IsUpdated flags. The constructor empties the shared
 * tables first, so each test sees only the rows it writes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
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
    /// The equipment categories' own parts: container equipment rows, crane lifting media, HIMP
    /// file slots and the PRV and pressure gauge lists. ItemDetailViewModel's constructor loads
    /// WPF types, so its category methods run on an instance made without it (they read only
    /// CurrentItem and the lists set here); the item itself is saved with the calls SaveItem makes.
    /// </summary>
    [Collection("server")]
    public class EquipmentCategoryTests
    {
        /// <summary>
        /// Kept so a test can check that an uploaded file's URL points at this server.
        /// </summary>
        private readonly ServerStandIn server;

        public EquipmentCategoryTests(ServerStandIn server)
        {
            this.server = server;
            // Every test starts from this state: connection open, and the server URL saved in
            // settings and copied into Globals.BASE_URL so DAL requests reach the fixture. The job
            // number is fixed, and the item, equipment, media and file tables are emptied along
            // with stored sync results.
            SQLiteHelper.Connect();
            CommonMethods.SaveAppSettings("", "", server.Url);
            Globals.BASE_URL = CommonMethods.GetAppSettings().ServerUrl;
            FetchDataParam.jobNo = 7101;
            new InspectionItem().Clear();
            new ContainerEquipDAL().Clear();
            new CraneLifingMediaDAL().Clear();
            new JobInspectionFilesDAL().Clear();
            new SyncResult().SaveAll(new List<SyncResult>());
        }

        /// <summary>The form's item saved as ItemDetailViewModel.SaveItem saves it.</summary>
        private static InspectionItemModel Save(ItemInspectionDataModel form)
        {
            // The job number is set before copying so the saved row belongs to the job the
            // constructor fixed.
            form.JobNo = FetchDataParam.jobNo.ToString();
            var item = form.CopyTo<InspectionItemModel>();
            Assert.True(new InspectionItem().InsertUpdate(item) > 0);
            // The row id copied back is what the category methods read from CurrentItem to file
            // their rows under.
            form.Id = item.Id;
            return item;
        }

        private static ItemDetailViewModel Detail(ItemInspectionDataModel item)
        {
            // GetUninitializedObject skips the constructor, so every field is at its default; only
            // the members the called method reads may be set afterwards.
            var vm = (ItemDetailViewModel)RuntimeHelpers.GetUninitializedObject(typeof(ItemDetailViewModel));
            vm.CurrentItem = item;
            return vm;
        }

        [Fact]
        public void ContainerEquipmentRowsAreSavedWithTheItemAndUploadedBySync()
        {
            var form = new ItemInspectionDataModel { SerialNo = "CON-1", ItemType = 1, SubCategoryId = 51 };
            var item = Save(form);
            var vm = Detail(form);
            var dropped = new ContainerEquipmentModel { SerialNumber = "CE-2" };
            vm.WSConItemsCollection = new ObservableCollection<ContainerEquipmentModel>
            {
                new ContainerEquipmentModel { SerialNumber = "CE-1", EquipmentName = "Sling set" },
                dropped
            };
            // The second save, after CE-2 leaves the grid, must leave only CE-1 among the rows not
            // marked deleted, so the upload below counts 1.
            vm.SaveContainerEquipment(item);
            vm.WSConItemsCollection.Remove(dropped);
            vm.SaveContainerEquipment(item);

            // As DataProcessor.SyncData uploads the rows not marked deleted.
            var dal = new ContainerEquipDAL();
            Assert.Equal(1, dal.Sync(SQLite.GetUnsync<ContainerEquipmentModel>("ContainerEquipment").Where(x => x.IsDeleted != 1).ToList()));

            // Loading back from the table after Sync shows the kept row with the server's
            // ContainerEquipmentId and IsUpdated reset to 0.
            vm.LoadContainerEquipment();
            var row = Assert.Single(vm.WSConItemsCollection);
            Assert.Equal("Sling set", row.EquipmentName);
            Assert.True(row.ContainerEquipmentId > 0);
            Assert.Equal(0, row.IsUpdated);
        }

        [Fact]
        public void ContainerSerialAlreadyInTheGridOrStoredForTheItemIsRefused()
        {
            var form = new ItemInspectionDataModel { SerialNo = "CON-2", ItemType = 1, SubCategoryId = 51 };
            var item = Save(form);
            var vm = Detail(form);
            vm.WSConItemsCollection = new ObservableCollection<ContainerEquipmentModel> { new ContainerEquipmentModel { SerialNumber = "CE-7" } };
            vm.SaveContainerEquipment(item);

            var typed = new ContainerEquipmentModel();
            vm.WSConItemsCollection.Add(typed);
            // The padded lower-case text still matches CE-7, so the comparison ignores surrounding
            // spaces and case.
            Assert.True(vm.IsContainerSerialDuplicate(typed, " ce-7 "));

            // With the grid holding only the typed row, a match can come only from the rows
            // already stored for the item.
            vm.WSConItemsCollection = new ObservableCollection<ContainerEquipmentModel> { typed };
            Assert.True(vm.IsContainerSerialDuplicate(typed, "CE-7"));
            Assert.False(vm.IsContainerSerialDuplicate(typed, "CE-8"));
        }

        [Fact]
        public void CraneLiftingMediaIsSavedWithTheItemAndEachRowGetsItsServerId()
        {
            var form = new ItemInspectionDataModel { SerialNo = "CR-1", ItemType = 2, SubCategoryId = 61 };
            var item = Save(form);
            var vm = Detail(form);
            // Indexes 1 and 2 below receive ID numbers for the two medias; the entry at index 0 is
            // left alone.
            vm.CraneMedias = DisplayItemHelper.BuildDisplayList(new List<MediaTypeModel>
            {
                new MediaTypeModel { MediaType = "Crane Wire Ropes", Medias = { "Main Hoist Rope Description", "Auxiliary Hoist Rope Description" } }
            }, 0, item.Id);
            vm.CraneMedias[1].IDNumber = "WR-1";
            vm.CraneMedias[2].IDNumber = "WR-2";
            vm.SaveCraneMedias(item);

            var dal = new CraneLifingMediaDAL();
            // Both media rows are pending after the save, so the upload counts 2.
            Assert.Equal(2, dal.Sync(SQLite.GetUnsync<CraneLiftingMediaModel>("CraneLiftingMedia")));

            var stored = dal.GetByItemId(0, item.Id).OrderBy(x => x.IDNumber).ToList();
            Assert.Equal(new[] { "WR-1", "WR-2" }, stored.Select(x => x.IDNumber));
            Assert.All(stored, x => Assert.Equal(0, x.IsUpdated));
            // Two distinct positive MediaIds show that each row got its own server id and none was
            // left without one.
            Assert.Equal(2, stored.Select(x => x.MediaId).Where(id => id > 0).Distinct().Count());
        }

        [Fact]
        public void CraneMediaGridSaveWritesItsRowsOnceTheItemIsSaved()
        {
            var form = new ItemInspectionDataModel { SerialNo = "CR-2", ItemType = 1, SubCategoryId = 61 };
            var vm = Detail(form);
            // The item id passed is 0 because the form has not been saved yet.
            vm.CraneMedias = DisplayItemHelper.BuildDisplayList(new List<MediaTypeModel>
            {
                new MediaTypeModel { MediaType = "Crane Lifting Media", Medias = { "Hoist Load Chain (A)" } }
            }, 0, 0);
            vm.CraneMedias[1].IDNumber = "LC-1";
            // GridSaveCommand with the grid's rows, as the Save under the grid hands them.
            var gridSave = typeof(ItemDetailViewModel).GetMethod("ExecuteCraneMediaSaveCommand", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

            // An item not saved yet has no id to put the rows under; its save writes them.
            gridSave.Invoke(vm, new object[] { vm.CraneMedias });
            Assert.Empty(SQLite.GetUnsync<CraneLiftingMediaModel>("CraneLiftingMedia"));

            var item = Save(form);
            // Once Save has given the form an id, the same call writes the single row under it.
            gridSave.Invoke(vm, new object[] { vm.CraneMedias });
            Assert.Equal("LC-1", Assert.Single(new CraneLifingMediaDAL().GetByItemId(0, item.Id)).IDNumber);
        }

        [Fact]
        public void RopeAccessConditionIsSavedWithTheItemShownInItsListAndUploaded()
        {
            Save(new ItemInspectionDataModel { SerialNo = "RA-1", ItemType = 1, SubCategoryId = 78, Condition = "Fail" });

            var ropeAccess = new CategoryModel { CategoryId = 1049, CategoryName = "Rope Access Inspection", SubCategoryId = 78 };
            // ItemInspectionViewModel fills ItemsCollection when built, so the stored Rope Access
            // item is readable straight away.
            Assert.Equal("Fail", Assert.Single(new ItemInspectionViewModel(new List<CategoryModel> { ropeAccess }).ItemsCollection).Condition);
            // The request InspectionItem.Sync uploads (its body shows message boxes) carries it.
            var pending = SQLite.GetUnsync<InspectionItemModel>("ItemMaster");
            // CopyToList turns the pending ItemMaster rows into the request model; the Condition
            // must survive that copy.
            Assert.Equal("Fail", CommonMethods.CopyToList<ApiManager.Requests.InspectionItemRequestModel>(pending).Single().Condition);
        }

        [Fact]
        public void PrvListShowsItsItemsWithTheirCalibrationDueDate()
        {
            var prv = new CategoryModel { CategoryId = 2101, CategoryName = "PRV Inspection", SubCategoryId = 91 };
            var gauge = new CategoryModel { CategoryId = 2102, CategoryName = "Pressure Gauge", SubCategoryId = 92 };
            // The due date is stored in month/day/year form.
            Save(new ItemInspectionDataModel { SerialNo = "PRV-1", ItemType = 1, SubCategoryId = 91, CalibrationDueDate = "01/31/2027" });

            var shown = Assert.Single(new ItemInspectionViewModel(new List<CategoryModel> { prv }).ItemsCollection);
            // The list shows the date in year-month-day form; the gauge list, built for another
            // sub-category, shows nothing.
            Assert.Equal("2027-01-31", shown.CalibrationDueDate);
            Assert.Empty(new ItemInspectionViewModel(new List<CategoryModel> { gauge }).ItemsCollection);
        }

        [Fact]
        public void HimpFileChosenForASlotIsSavedAndUploaded()
        {
            var form = new ItemInspectionDataModel { SerialNo = "HIMP-1" };
            var vm = Detail(form);
            // A unique temp name keeps repeated runs from colliding on the same file.
            var file = Path.Combine(Path.GetTempPath(), "himp-plan-" + System.Guid.NewGuid().ToString("N") + ".pdf");
            File.WriteAllText(file, "%PDF-1.4 plan");

            // SaveFileSlot reports success and sets only the named slot on CurrentItem, leaving
            // FileSlot2 null.
            Assert.True(vm.SaveFileSlot("Slot1", file));

            Assert.Equal(Path.GetFileName(file), form.FileSlot1.FileName);
            Assert.Null(form.FileSlot2);
            // The file URL points at the server and nothing is left in the pending
            // additional-files table, so the upload happened during the save.
            Assert.StartsWith(server.Url, form.FileSlot1.FileUrl);
            Assert.Empty(JobInspectionFilesDAL.GetUnsync<AddInspFile>("AdditionalalInspFiles"));
        }
    }
}
