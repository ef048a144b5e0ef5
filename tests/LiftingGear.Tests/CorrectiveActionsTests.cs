/*
 * Drives the corrective-action screen's view model against the local SQLite tables and the server
 * whose URL the shared server fixture gives. The constructor gives every test the same start. It
 * empties the item, action, picture, criticality and status tables and the sync results, seeds two
 * severities and two statuses, selects job 7001, and stores one item on that job and one on job
 * 7002. Each test then inserts actions or fills the view model's form, calls LoadData or Save, and
 * checks the list, the tables and what a sync uploads. The xUnit collection attribute groups these
 * tests with the others sharing the server, so they run one at a time with them.
 */
using System.Collections.Generic;
using System.Linq;
using DORVERIX.Entities;
using LiftingGear_Windows;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels;
using Zentanor.RennoVo.SQLiteManager;
using Xunit;

namespace LiftingGear.Tests
{
    /// <summary>
    /// The corrective-action list and form through CorrectiveActionsViewModel (its save command
    /// shows a message box when Save fails, so the save goes through Save, which the command calls).
    /// </summary>
    [Collection("server")]
    public class CorrectiveActionsTests
    {
        /// <summary>
        /// Item on the selected job 7001. After InsertUpdate the tests use its Id as the
        /// LocalItemId that links actions to it.
        /// </summary>
        private readonly InspectionItemModel jobItem;
        /// <summary>
        /// Item on job 7002, which the job filter must keep out of the list.
        /// </summary>
        private readonly InspectionItemModel otherJobItem;

        public CorrectiveActionsTests(ServerStandIn server)
        {
            // Connect comes first because every call below reads or writes the local tables.
            SQLiteHelper.Connect();
            // The server URL is saved into the app settings and read back into Globals.BASE_URL,
            // so the Sync calls in the tests reach the fixture's server.
            CommonMethods.SaveAppSettings("", "", server.Url);
            Globals.BASE_URL = CommonMethods.GetAppSettings().ServerUrl;
            new InspectionItem().Clear();
            new CorrectiveActions().Clear();
            new CorrectiveActionsPictures().Clear();
            new Criticality().Clear();
            new CorrectiveActionStatus().Clear();
            // Saving an empty list of sync results resets them, so the synced-count check in the
            // second test counts only what that test uploads.
            new SyncResult().SaveAll(new List<SyncResult>());

            // The ids seeded here are the ones the tests set as CriticalityId and Status; the list
            // turns them back into these names.
            new Criticality().BulkInsertUpdate(new List<CriticalityModel>
            {
                new CriticalityModel { CriticalityId = 1, CriticalityName = "Critical", ColorCode = "#FF0000" },
                new CriticalityModel { CriticalityId = 2, CriticalityName = "Minor", ColorCode = "#FFFF00" }
            });
            new CorrectiveActionStatus().BulkInsertUpdate(new List<CorrectiveActionStatusModel>
            {
                new CorrectiveActionStatusModel { Id = 1, Name = "Open" },
                new CorrectiveActionStatusModel { Id = 2, Name = "Closed" }
            });

            // The list filters on FetchDataParam.jobNo. 7001 matches jobItem's JobNo "7001" but
            // not otherJobItem's "7002".
            FetchDataParam.jobNo = 7001;
            jobItem = new InspectionItemModel { ItemId = 501, JobNo = "7001", SerialNo = "WRS-001" };
            otherJobItem = new InspectionItemModel { ItemId = 502, JobNo = "7002", SerialNo = "BS-017" };
            new InspectionItem().InsertUpdate(jobItem);
            new InspectionItem().InsertUpdate(otherJobItem);
        }

        [Fact]
        public void ListShowsTheJobsActionsWithStatusAndSeverity()
        {
            // The one row the list should show: an open Minor action on the job's item.
            new CorrectiveActions().InsertUpdate(new CorrectiveActionsModel { ItemID = 501, LocalItemId = jobItem.Id, CriticalityId = 2, Status = 1 });
            // Same status but on the job 7002 item, so the job filter must drop it.
            new CorrectiveActions().InsertUpdate(new CorrectiveActionsModel { ItemID = 502, LocalItemId = otherJobItem.Id, CriticalityId = 1, Status = 1 });
            // A third action on the job's item is inserted and then deleted; the single-row
            // assertion below expects deleted rows to be left out.
            var deleted = new CorrectiveActionsModel { ItemID = 501, LocalItemId = jobItem.Id, CriticalityId = 1, Status = 2 };
            new CorrectiveActions().InsertUpdate(deleted);
            new CorrectiveActions().Delete(deleted);

            var vm = new CorrectiveActionsViewModel();
            vm.LoadData();

            // Exactly one row, with the item, severity and status looked up from ids 501, 2 and 1.
            var shown = Assert.Single(vm.ItemsCollection);
            Assert.Equal("WRS-001", shown.Item.SerialNo);
            Assert.Equal("Minor", shown.Severity.CriticalityName);
            Assert.Equal("Open", shown.Status.Name);
        }

        [Fact]
        public void SavedActionWithTwoPicturesIsListedThenUploadedAndCountsAsSynced()
        {
            var vm = new CorrectiveActionsViewModel();
            vm.LoadData();
            // The form is filled as the screen fills it: item link and status set directly,
            // severity chosen through SelectSeverity rather than by setting CriticalityId.
            vm.CurrentModel.CorActionModel.LocalItemId = jobItem.Id;
            vm.CurrentModel.CorActionModel.Status = 1;
            vm.SelectSeverity(vm.CriticalityList.Single(x => x.Severity.CriticalityName == "Critical").Severity);
            // These picture paths name no existing file, yet Save still stores both picture rows.
            vm.CurrentModel.CorActionPictures.Add(new CorrectiveActionsPicturesModel { PicturePath = "missing/a.jpg" });
            vm.CurrentModel.CorActionPictures.Add(new CorrectiveActionsPicturesModel { PicturePath = "missing/b.jpg" });

            // Save returns true and refreshes ItemsCollection itself; the list was empty after
            // LoadData and is read next without another load.
            Assert.True(vm.Save());

            var shown = Assert.Single(vm.ItemsCollection);
            // Only LocalItemId was set, so server ItemID 501 is taken from the linked local item.
            Assert.Equal(501, shown.CorActionModel.ItemID);
            Assert.Equal("Critical", shown.Severity.CriticalityName);
            // Pictures are found through LocalCarId, which holds the local Id of the saved action.
            Assert.Equal(2, new CorrectiveActionsPictures().Get(new CorrectiveActionsPicturesModel { LocalCarId = shown.CorActionModel.Id }).Count);

            // SyncData uploads the actions first; CorrectiveActionsPictures.Sync names a WPF type
            // (System.Windows.Size), so the picture upload itself cannot run here: the test stops
            // at the pictures carrying the action's server id, ready for it.
            Assert.Equal(1, new CorrectiveActions().Sync(SQLite.GetUnsync<CorrectiveActionsModel>("Corrective_Actions")));

            // After the upload the action holds the id the server gave it in carID.
            int serverId = new CorrectiveActions().Get().Single().carID;
            Assert.True(serverId > 0);
            Assert.Equal(1, CommonMethods.GetSyncInfo().SyncedCorrectiveActions);
            // Both pictures are still unsynced, but their CarID now holds the action's server id,
            // so their own upload can name the action.
            var pending = SQLite.GetUnsync<CorrectiveActionsPicturesModel>("Corrective_Actions_Pictures");
            Assert.Equal(2, pending.Count);
            Assert.All(pending, p => Assert.Equal(serverId, p.CarID));
        }

        [Fact]
        public void FetchedPicturesAreStoredWhenOneOfThemHasNoLocalAction()
        {
            // A fetched action that already carries server id 801 and is linked to the job's item.
            var action = new CorrectiveActionsModel { carID = 801, ItemID = 501, LocalItemId = jobItem.Id, CriticalityId = 1, Status = 1 };
            new CorrectiveActions().InsertUpdate(action);

            // As DataProcessor stores a fetched page's action pictures.
            Assert.Equal(2, new CorrectiveActionsPictures().BulkInsertUpdate(new List<CorrectiveActionsPicturesModel>
            {
                new CorrectiveActionsPicturesModel { CarPicID = 901, CarID = 801 },
                new CorrectiveActionsPicturesModel { CarPicID = 902, CarID = 899 }
            }));
            // Only picture 901 is found under the action, because its CarID 801 matches the stored
            // action's carID. Picture 902 names action 899, which is not stored, yet
            // BulkInsertUpdate still counted it among the 2 rows stored.
            Assert.Equal(901, new CorrectiveActionsPictures().Get(new CorrectiveActionsPicturesModel { LocalCarId = action.Id }).Single().CarPicID);
        }

        /// <summary>
        /// The audit screens hand in ItemTypeViewModel.CategoryTypeListForAudit, whose constructor
        /// makes a window; here the audit category type is handed in from its table.
        /// </summary>
        [Fact]
        public void AuditTrackerOffersOnlyAuditItemsAndListsTheActionSavedOnOne()
        {
            // Item type 4 has category type 3, which the audit list below names Audit; type 1 is
            // outside it.
            new ItemType().Clear();
            new ItemType().BulkInsertUpdate(new List<ItemTypeModel>
            {
                new ItemTypeModel { ItemTypeID = 1, Name = "Pedestal crane", CategoryTypeId = 1 },
                new ItemTypeModel { ItemTypeID = 4, Name = "Housekeeping", CategoryTypeId = 3 }
            });
            // An audit item on the same job, with local id set by InsertUpdate.
            var auditItem = new InspectionItemModel { ItemId = 503, JobNo = "7001", SerialNo = "AUD-001", ItemType = 4 };
            new InspectionItem().InsertUpdate(auditItem);
            // The job item is given the non-audit type 1 and saved again, which updates its
            // existing row.
            jobItem.ItemType = 1;
            new InspectionItem().InsertUpdate(jobItem);
            // An action on the non-audit item, which the audit tracker must not list.
            new CorrectiveActions().InsertUpdate(new CorrectiveActionsModel { ItemID = 501, LocalItemId = jobItem.Id, CriticalityId = 2, Status = 1 });

            // AuditCategoryTypes is set before LoadData, which uses it to narrow the item types,
            // the items offered and the actions listed.
            var vm = new CorrectiveActionsViewModel { AuditCategoryTypes = new List<CategoryTypeModel> { new CategoryTypeModel { CategoryTypeId = 3, CategoryTypeName = "Audit" } } };
            vm.LoadData();
            // Empty, because the only stored action sits on a non-audit item.
            Assert.Empty(vm.ItemsCollection);
            Assert.Equal("Housekeeping", Assert.Single(vm.AuditItemTypes).Name);
            Assert.Equal("AUD-001", Assert.Single(vm.ItemsList).SerialNo);

            vm.CurrentModel.CorActionModel.LocalItemId = auditItem.Id;
            vm.CurrentModel.CorActionModel.Status = 1;
            vm.SelectSeverity(vm.CriticalityList.First().Severity);
            // Saving on the audit item makes the list show that action.
            Assert.True(vm.Save());

            var shown = Assert.Single(vm.ItemsCollection);
            Assert.Equal("AUD-001", shown.Item.SerialNo);
            // ItemID 503 comes from the linked audit item, as with the server id in the second
            // test.
            Assert.Equal(503, new CorrectiveActions().Get(new CorrectiveActionsModel { LocalItemId = auditItem.Id }).Single().ItemID);
        }
    }
}
