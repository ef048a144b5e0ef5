/*
 * Drives the item inspection list and checklist against the local SQLite database, seeded in the
 * constructor with item types Shackle and Sling, both linked to category 1. Items are saved
 * through the calls the form uses. The list view model, checklist view model or
 * ItemDetailViewModel methods then read them back, and answers are uploaded to the server fixture.
 * Where a constructor or method needs WPF, the test uses GetUninitializedObject or reaches a
 * private method through reflection. Each test starts from emptied item, picture, result and
 * item-type tables.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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
    /// Item inspections: the list through ItemInspectionViewModel, the checklist through
    /// InspectionChecklistViewModel. ItemDetailViewModel makes its popup windows when it is built
    /// and its save shows a message box, so the item save goes through the calls SaveItem makes
    /// (CopyTo, InspectionItem.IsExists and InsertUpdate).
    /// </summary>
    [Collection("server")]
    public class ItemInspectionTests
    {
        /// <summary>
        /// Category and sub-category ids are equal here, so Form's subCategory argument decides
        /// which list an item falls in: 1, 7 or 8.
        /// </summary>
        private static readonly CategoryModel TestVisual = new CategoryModel { CategoryId = 1, CategoryName = "Test & Visual Items", SubCategoryId = 1 };
        private static readonly CategoryModel Quarantine = new CategoryModel { CategoryId = 7, CategoryName = "Quarantine Items", SubCategoryId = 7 };
        private static readonly CategoryModel Rejected = new CategoryModel { CategoryId = 8, CategoryName = "Rejected Items", SubCategoryId = 8 };

        public ItemInspectionTests(ServerStandIn server)
        {
            SQLiteHelper.Connect();
            CommonMethods.SaveAppSettings("", "", server.Url);
            Globals.BASE_URL = CommonMethods.GetAppSettings().ServerUrl;
            // The fixed job number matches the "7001" that Form puts on every item.
            FetchDataParam.jobNo = 7001;
            new InspectionItem().Clear();
            new InspectionItemPictures().Clear();
            new InspectionResults().Clear();
            new ItemType().Clear();
            new ItemTypeCategory().Clear();
            new SyncResult().SaveAll(new List<SyncResult>());

            // The seeded types let the list resolve ItemTypeName and offer the type filter; both
            // link to category 1, so ItemTypes offers both for Test & Visual.
            new ItemType().BulkInsertUpdate(new List<ItemTypeModel>
            {
                new ItemTypeModel { ItemTypeID = 11, Name = "Shackle" },
                new ItemTypeModel { ItemTypeID = 12, Name = "Sling" }
            });
            new ItemTypeCategory().BulkInsertUpdate(new List<ItemTypeCategoryModel>
            {
                new ItemTypeCategoryModel { ItemtypeCategoryId = 1, ItemtypeId = 11, CategoryId = 1 },
                new ItemTypeCategoryModel { ItemtypeCategoryId = 2, ItemtypeId = 12, CategoryId = 1 }
            });
        }

        /// <summary>The form's item saved as ItemDetailViewModel.SaveItem saves it.</summary>
        private static ItemInspectionDataModel Save(ItemInspectionDataModel form)
        {
            // Form already carries JobNo, so no job number is set here.
            var item = form.CopyTo<InspectionItemModel>();
            Assert.True(new InspectionItem().InsertUpdate(item) > 0);
            // Copying the id back means a second Save of the same form updates that row instead of
            // adding another, as the edit test relies on.
            form.Id = item.Id;
            return form;
        }

        private static ItemInspectionDataModel Form(string serial, int itemType, int subCategory) =>
            new ItemInspectionDataModel { SerialNo = serial, ItemType = itemType, SubCategoryId = subCategory, Description = "Bow shackle", JobNo = "7001" };

        [Fact]
        public void ListShowsTheCategoryItemsAndTheItemTypeFilterNarrowsIt()
        {
            Save(Form("SH-1", 11, 1));
            Save(Form("SL-1", 12, 1));
            Save(Form("Q-1", 11, 7));

            var vm = new ItemInspectionViewModel(new List<CategoryModel> { TestVisual });
            // Q-1 is left out because its sub-category is 7; the expected order has the
            // second-saved item first.
            Assert.Equal(new[] { "SL-1", "SH-1" }, vm.ItemsCollection.Select(x => x.SerialNo));
            Assert.Equal("Sling", vm.ItemsCollection.First().ItemTypeName);
            Assert.Equal(new[] { "Shackle", "Sling" }, vm.ItemTypes.Select(x => x.Name));

            // Setting SelectedItemType refilters ItemsCollection at once; setting it back to null
            // restores the full category list.
            vm.SelectedItemType = vm.ItemTypes.First(x => x.Name == "Shackle");
            Assert.Equal(new[] { "SH-1" }, vm.ItemsCollection.Select(x => x.SerialNo));

            vm.SelectedItemType = null;
            Assert.Equal(2, vm.ItemsCollection.Count);
        }

        [Fact]
        public void AddedItemIsSavedAndAnEditUpdatesTheSameRow()
        {
            var form = Save(Form("SH-2", 11, 1));
            form.Description = "Bow shackle 2t";
            form.InspectDate = "2026-12-14";
            Save(form);

            var saved = new InspectionItem().Get(null).Single();
            Assert.Equal(form.Id, saved.Id);
            Assert.Equal("Bow shackle 2t", saved.Description);
            Assert.Equal("2026-12-14", saved.InspectDate);
            // IsUpdated stays 1 because the row has not been uploaded since it changed.
            Assert.Equal(1, saved.IsUpdated);
        }

        [Fact]
        public void PictureSavedWithTheItemIsReadBackForItsSlotAndWaitsForSync()
        {
            var form = Save(Form("SH-5", 11, 1));
            // AddPhoto flags the slot's picture as changed; SaveItem writes it with the item's id.
            new InspectionItemPictures().InsertUpdate(new InspectionItemPicturesModel { ItemMasterId = form.Id, PicturePath = "/tmp/sh5.png", IsUpdated = 1 });

            // The item is read back through a fresh list, as reopening the form does, and
            // GetPictures loads the pictures stored under its Id.
            var reopened = new ItemInspectionViewModel(new List<CategoryModel> { TestVisual }).ItemsCollection.Single();
            reopened.GetPictures();
            Assert.Equal("/tmp/sh5.png", reopened.InspectionItemPictures.Single().PicturePath);
            // The picture row keeps IsUpdated = 1, so it is the one picture pending sync.
            Assert.Single(SQLite.GetUnsync<InspectionItemPicturesModel>("Inspection_Item_Pictures"));
        }

        [Fact]
        public void PhotoTakenOnTheItemDetailTabGoesToTheSlotsThatTabShows()
        {
            // Inspection Items opens its form with category 1 current. The Item Detail tab hands
            // AddPhoto the slots it shows (Photos), the test and visual tab none; AddPhoto itself
            // makes WPF images, so its choice of slots is what runs here.
            var vm = (ItemDetailViewModel)RuntimeHelpers.GetUninitializedObject(typeof(ItemDetailViewModel));
            vm.CurrentCategory = TestVisual.CategoryId;
            // The photo models are made without constructors because only their identity is
            // compared.
            vm.Photos = (PhotosDataModel)RuntimeHelpers.GetUninitializedObject(typeof(PhotosDataModel));
            vm.TestVisualPhotos = (PhotosDataModel)RuntimeHelpers.GetUninitializedObject(typeof(PhotosDataModel));
            var slots = typeof(ItemDetailViewModel).GetMethod("PhotosForCurrentCategory", BindingFlags.NonPublic | BindingFlags.Instance);

            // Given a slot set, the method returns it unchanged; given null, it falls back to the
            // current category's slots, here TestVisualPhotos.
            Assert.Same(vm.Photos, slots.Invoke(vm, new object[] { vm.Photos }));
            Assert.Same(vm.TestVisualPhotos, slots.Invoke(vm, new object[] { null }));
        }

        [Fact]
        public void SecondItemWithTheSameSerialInTheSubCategoryIsRefused()
        {
            Save(Form("AB 12", 11, 1));
            var db = new InspectionItem();

            // SaveItem refuses a new item when IsExists finds its serial in its sub-category;
            // case and spaces do not count.
            Assert.True(db.IsExists("ab12", 1));
            Assert.False(db.IsExists("ab12", 7));
            Assert.False(db.IsExists("ab13", 1));
        }

        [Fact]
        public void QuarantineAndRejectedListsShowOnlyTheirItems()
        {
            // One item per list, plus one in Test & Visual, checks that each list excludes the
            // other categories.
            Save(Form("Q-2", 11, 7));
            Save(Form("R-2", 11, 8));
            Save(Form("T-2", 11, 1));

            var quarantine = new ItemInspectionViewModel(new List<CategoryModel> { Quarantine });
            var rejected = new ItemInspectionViewModel(new List<CategoryModel> { Rejected });
            Assert.Equal(new[] { "Q-2" }, quarantine.ItemsCollection.Select(x => x.SerialNo));
            // The form never set CategoryId, so the 7 seen here is filled in when the list loads.
            Assert.Equal(7, quarantine.ItemsCollection.Single().CategoryId);
            Assert.Equal(new[] { "R-2" }, rejected.ItemsCollection.Select(x => x.SerialNo));
        }

        [Fact]
        public void ChecklistAnswerIsSavedAndShownWhenTheChecklistOpensAgain()
        {
            // Section 31 belongs to item type 11, so a Shackle item's checklist shows one tab
            // holding prompt 41.
            new Sections().Clear();
            new InspectionPrompts().Clear();
            new InspectionResultOption().Clear();
            new Sections().BulkInsertUpdate(new List<SectionModel> { new SectionModel { SectionId = 31, ItemTypeId = 11 } });
            new InspectionPrompts().InsertUpdate(new InspectionPromptModel { InspectionPromptId = 41, SectionId = 31, PromptText = "Pin free of wear" });
            // Option 3 carries the NA abbreviation; the option id read back shows that IsNA maps
            // to it.
            new InspectionResultOption().BulkInsertUpdate(new List<InspectionResultOptionModel>
            {
                new InspectionResultOptionModel { InspecPromptResultOptionId = 1, Abbreviation = "Sat" },
                new InspectionResultOptionModel { InspecPromptResultOptionId = 3, Abbreviation = "NA" }
            });
            // The form is copied to the item model the checklist view model takes.
            var item = Save(Form("SH-3", 11, 1)).CopyTo<InspectionItemModel>();

            var checklist = new InspectionChecklistViewModel(item);
            var prompt = checklist.TabItems.Single().InspectionSection.Prompts.Single();
            Assert.Equal("Pin free of wear", prompt.InspectionPrompt.PromptText);
            // IsNA writes its choice into PromptResult, the same object that gets the comment and
            // is then stored.
            prompt.IsNA = true;
            prompt.PromptResult.Comments = "not fitted";
            // What ExecuteSaveChecklistCommand writes for an answered prompt.
            Assert.True(new InspectionResults().InsertUpdate(prompt.PromptResult) > 0);

            // A new checklist view model reloads answers from the table, so its values come only
            // from the stored row.
            var reopened = new InspectionChecklistViewModel(item).TabItems.Single().InspectionSection.Prompts.Single();
            Assert.True(reopened.IsNA);
            // The NA answer leaves the satisfactory flag off, so the two read back as exclusive.
            Assert.False(reopened.IsSatisfactory);
            Assert.Equal(3, reopened.PromptResult.InspecPromptResultOptionId);
            Assert.Equal("not fitted", reopened.PromptResult.Comments);
        }

        [Fact]
        public void ChecklistOpensForAnUnsyncedAnswerWithTwoCorrectiveActions()
        {
            new Sections().Clear();
            new InspectionPrompts().Clear();
            new Sections().BulkInsertUpdate(new List<SectionModel> { new SectionModel { SectionId = 31, ItemTypeId = 11 } });
            new InspectionPrompts().InsertUpdate(new InspectionPromptModel { InspectionPromptId = 41, SectionId = 31, PromptText = "Pin free of wear" });
            var item = Save(Form("SH-6", 11, 1)).CopyTo<InspectionItemModel>();
            var result = new InspectionResultModel { ItemMasterId = item.Id, InspectionPromptId = 41 };
            new InspectionResults().InsertUpdate(result);
            // Both actions link to the answer and item through their local ids, since nothing here
            // has been uploaded.
            new CorrectiveActions().InsertUpdate(new CorrectiveActionsModel { LocalInspectionPromptResultId = result.Id, LocalItemId = item.Id });
            new CorrectiveActions().InsertUpdate(new CorrectiveActionsModel { LocalInspectionPromptResultId = result.Id, LocalItemId = item.Id });

            var prompt = new InspectionChecklistViewModel(item).TabItems.Single().InspectionSection.Prompts.Single();
            // The checklist must open and flag the prompt even though two actions match its one
            // answer.
            Assert.True(prompt.HasCorAction);
        }

        [Fact]
        public void SavedChecklistAnswerIsUploadedAndGetsItsServerId()
        {
            // InspectionItem.Sync shows a message box on the UI thread, so the item upload cannot
            // run here; the answers' upload is the one ExecuteSaveChecklistCommand makes online.
            var item = Save(Form("SH-4", 11, 1)).CopyTo<InspectionItemModel>();
            var result = new InspectionResultModel { ItemMasterId = item.Id, InspectionPromptId = 41, InspecPromptResultOptionId = 1 };
            new InspectionResults().InsertUpdate(result);

            // Sync returns 1 for the accepted answer and writes the server's
            // InspectionPromptResultId back to the stored row, after which no answer counts as
            // unsynced.
            Assert.Equal(1, new InspectionResults().Sync(new List<InspectionResultModel> { result }));

            var saved = new InspectionResults().Get(null).Single();
            Assert.True(saved.InspectionPromptResultId > 0);
            Assert.Equal(0, new InspectionResults().Count(unSync: true));
        }

        [Fact]
        public void ChecklistAnswerSavedButNotYetUploadedCountsAsUnsynced()
        {
            // As the unsatisfactory answer is stored before its upload, which fails offline.
            var item = Save(Form("SH-5", 11, 1)).CopyTo<InspectionItemModel>();
            // Stored with no upload attempt, the answer keeps its pending flag and counts once.
            new InspectionResults().InsertUpdate(new InspectionResultModel { ItemMasterId = item.Id, InspectionPromptId = 41, InspecPromptResultOptionId = 1 });

            Assert.Equal(1, new InspectionResults().Count(unSync: true));
        }

        [Fact]
        public void AnomalyItemOpenedOffersTheStoredStandardsAndSopsAndAStandardAddedAfterwards()
        {
            // The fetch steps for standards and SOPs, against the stand-in's seed.
            new Standards().Clear();
            new SOPDAL().Clear();
            new Standards().BulkInsertUpdate(new Standards().Fetch(1, 10000).Standards);
            // The SOP fetch asks for the current job, the 7001 the constructor set.
            new SOPDAL().BulkInsertUpdate(new SOPDAL().Fetch(FetchDataParam.jobNo).sopList);

            // OpenItem's load for the anomaly forms (OpenItem itself goes on to the photo slots,
            // WPF images), on a detail view model left unbuilt (its constructor makes windows).
            var detail = (ItemDetailViewModel)RuntimeHelpers.GetUninitializedObject(typeof(ItemDetailViewModel));
            // LoadAnomalyStandardsAndSOPs reads only the stored tables, so it works on the unbuilt
            // view model.
            detail.LoadAnomalyStandardsAndSOPs();
            Assert.Contains(detail.StandardsAnomalyVisual, x => x.Name == "Shackle visual standard" && x.ItemtypeID == 3);
            Assert.Contains(detail.SOPs, x => x.SOP == "Shackle visual inspection procedure");

            // The Add beside the Standard combo: the popup saves the standard, its completion
            // refreshes the lists.
            var popup = new StandardsViewModel(new ItemTypeModel { ItemTypeID = 3 });
            popup.CurrentModel.Name = "Shackle pin standard";
            popup.CurrentModel.Standardtypeid = 1;
            // SaveStandard returns a positive value once the standard is stored.
            Assert.True(popup.SaveStandard(popup.CurrentModel) > 0);
            detail.LoadAnomalyStandardsAndSOPs();
            // After the reload, the new standard comes first in StandardsAnomalyVisual, ahead of
            // the fetched one.
            Assert.Equal("Shackle pin standard", detail.StandardsAnomalyVisual.First().Name);

            // An item saved with the seeded standard and SOP chosen, copied to the request as
            // InspectionItem.Sync begins (its body is WPF-bound).
            var item = Save(new ItemInspectionDataModel { SerialNo = "AV-STD", ItemType = 3, SubCategoryId = 1037, JobNo = "7001", StandardId = 4, SopId = 1 });
            var sent = Assert.Single(CommonMethods.CopyToList<ApiManager.Requests.InspectionItemRequestModel>(new InspectionItem().Get().Where(x => x.Id == item.Id)));
            // StandardId is compared as the text "4" and SopId as the number 1, matching the
            // request model's types.
            Assert.Equal("4", sent.StandardId);
            Assert.Equal(1, sent.SopId);
        }

        [Fact]
        public void StandardAddedOnTheAnomalyVisualListsFormReloadsItsLists()
        {
            new Standards().Clear();
            new Standards().BulkInsertUpdate(new Standards().Fetch(1, 10000).Standards);

            // The popup's completion on the Anomaly Visual list's form (category 1037), whose
            // detail view model sets no SelectedItemType.
            var detail = (ItemDetailViewModel)RuntimeHelpers.GetUninitializedObject(typeof(ItemDetailViewModel));
            // Only CurrentCategory is set; SetStandardsList must still fill StandardsAnomalyVisual
            // from it and the stored standards.
            detail.CurrentCategory = 1037;
            detail.LoadAnomalyStandardsAndSOPs();
            // SetStandardsList is private, so reflection calls it with no arguments, as the
            // popup's completion does.
            typeof(ItemDetailViewModel).GetMethod("SetStandardsList", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(detail, null);
            Assert.Contains(detail.StandardsAnomalyVisual, x => x.Name == "Shackle visual standard");
        }
    }
}
