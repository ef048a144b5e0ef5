/*
 * Runs time-sheet and asset tests against the local SQLite store and the server fixture shared
 * through the "server" collection. The fixture's URL is saved into the app settings in the
 * constructor, before any DAL call. Each test builds sheets with Sheet, stores them and their
 * asset links through SaveWithAssets, and pushes them with Sync. Sync sends sheets before links,
 * so the links can later be fetched under the server's sheet id, as the sync test checks. Sharing
 * one xUnit collection keeps these tests from running in parallel with others in it.
 */
using System.Collections.Generic;
using System.Linq;
using DORVERIX.Entities;
using LiftingGear_Windows;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels;
using Xunit;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear.Tests
{
    /// <summary>
    /// Time sheets with their asset links, and an asset added from the UFI unit dialog. The view
    /// models' list, save and sync methods show message boxes and use the dispatcher, so these
    /// tests take the DAL path those methods take.
    /// </summary>
    [Collection("server")]
    public class TimeSheetTests
    {
        public TimeSheetTests(ServerStandIn server)
        {
            // The settings save and the table clears below all run after the local database
            // connection is opened.
            SQLiteHelper.Connect();
            CommonMethods.SaveAppSettings("", "", server.Url);
            // BASE_URL is read back from the settings just saved, so every DAL call after this
            // goes to the fixture's URL.
            Globals.BASE_URL = CommonMethods.GetAppSettings().ServerUrl;
            // Clearing all three tables lets counts such as Single and Equal(2, ...) see only the
            // rows the current test wrote.
            new TimeSheetDAL().Clear();
            new TimeSheetAssetInventoryDAL().Clear();
            new AssetInventoryDAL().Clear();
        }

        /// <summary>
        /// Every required field is filled, so only the field a test changes decides validity; the
        /// validation test sets the default inspector 7 to 0.
        /// </summary>
        private static TimeSheetModel Sheet(string date, int inspectorId = 7) => new TimeSheetModel
        {
            Date = date, InspectorId = inspectorId, Shift = "Day Shift", FromTime = "08:00", ToTime = "17:00", JobId = 1
        };

        /// <summary>
        /// The DAL calls TimeSheetViewModel.ExecuteSaveCommand makes to save a sheet and link its
        /// ticked assets (the command itself shows a progress window).
        /// </summary>
        private static TimeSheetModel SaveWithAssets(TimeSheetModel sheet, params int[] assetIds)
        {
            var links = new TimeSheetAssetInventoryDAL();
            // Asserting 1 makes a failed save stop the test here rather than at a later, less
            // clear check.
            Assert.Equal(1, new TimeSheetDAL().InsertUpdate(sheet));
            // Only links not flagged deleted count as existing, so re-ticking an asset whose link
            // was deleted inserts a fresh link.
            var existing = links.Get().Where(x => x.IsDeleted != 1 && x.LocalTimeSheetId == sheet.LocalId).ToList();
            // Example: with existing links {11, 12} and ticked {12, 13}, only 13 is inserted, the
            // loop below deletes 11, and 12 is left as it is.
            foreach (var id in assetIds.Where(id => !existing.Any(e => e.AssetInventoryId == id)))
                links.InsertUpdate(new TimeSheetAssetInventoryModel { AssetInventoryId = id, TimeSheetId = sheet.TimeSheetId, LocalTimeSheetId = sheet.LocalId });
            // The edit test finds asset 11's link flagged IsDeleted 1 after this, so the row stays
            // and Sync can send it through SyncDelete.
            foreach (var link in existing.Where(l => !assetIds.Contains(l.AssetInventoryId)))
                links.Delete(link.LocalTimeSheetAssetInventoryId);
            return sheet;
        }

        /// <summary>
        /// The DAL calls DataProcessor.SyncData makes for time sheets, sheets first, then their
        /// asset links (SyncData itself opens a progress window).
        /// </summary>
        private static void Sync()
        {
            new TimeSheetDAL().Sync(SQLite.GetUnsync<TimeSheetModel>("TimeSheet"));
            // One read of the unsynced links is split by IsDeleted: live links go to Sync and
            // flagged ones to SyncDelete.
            var links = SQLite.GetUnsync<TimeSheetAssetInventoryModel>("TimeSheetAssetInventory");
            new TimeSheetAssetInventoryDAL().Sync(links.Where(x => x.IsDeleted == 0).ToList());
            new TimeSheetAssetInventoryDAL().SyncDelete(links.Where(x => x.IsDeleted == 1).ToList());
        }

        [Fact]
        public void TheListLeavesOutDeletedSheetsAndTheDateFilterNarrowsIt()
        {
            SaveWithAssets(Sheet("2026-03-01"));
            SaveWithAssets(Sheet("2026-03-10"));
            // Deleting the middle sheet leaves two sheets for the list query.
            new TimeSheetDAL().Delete(SaveWithAssets(Sheet("2026-03-05")).LocalId);

            // The list query and filter of TimeSheetViewModel.LoadData.
            var list = SQLite.GetAll<TimeSheetModel>(string.Empty, "SELECT * FROM TimeSheet WHERE IsDeleted = 0 ORDER BY CreatedOn DESC");
            // Only DateFrom is set, so the filter has no upper bound and keeps the later of the
            // two remaining sheets.
            var filter = new DateFilterModel { DateFrom = new System.DateTime(2026, 3, 2) };

            Assert.Equal(2, list.Count);
            Assert.Equal(new[] { "2026-03-10" }, list.Where(x => filter.Matches(x.Date)).Select(x => x.Date));
        }

        [Fact]
        public void EditingASheetKeepsTickedAssetsAndMarksUntickedOnesDeleted()
        {
            var sheet = SaveWithAssets(Sheet("2026-03-01"), 11, 12);
            SaveWithAssets(sheet, 12, 13);

            var links = new TimeSheetAssetInventoryDAL().Get().Where(x => x.LocalTimeSheetId == sheet.LocalId).ToList();
            // 11 was unticked, 12 kept and 13 added, so the live links are 12 and 13 and exactly
            // one link is flagged deleted.
            Assert.Equal(new[] { 12, 13 }, links.Where(x => x.IsDeleted == 0).Select(x => x.AssetInventoryId).OrderBy(x => x));
            Assert.Equal(11, links.Single(x => x.IsDeleted == 1).AssetInventoryId);
        }

        [Fact]
        public void ARequiredFieldLeftEmptyRefusesTheSheet()
        {
            var sheet = Sheet("2026-03-01");
            // Only InspectorId is cleared, so this field alone is enough to fail Validate.
            sheet.InspectorId = 0;
            sheet.Validate();
            Assert.False(sheet.IsValidForm);
        }

        [Fact]
        public void SyncUploadsANewSheetAndItsAssetLinksUnderTheServerIdAndThenTheEditedLinks()
        {
            SaveWithAssets(Sheet("2026-03-01"), 11, 12);
            Sync();

            var stored = new TimeSheetDAL().Get().Single();
            // A positive TimeSheetId shows the upload wrote the server's id back into the local
            // row.
            Assert.True(stored.TimeSheetId > 0);
            Assert.Empty(SQLite.GetUnsync<TimeSheetAssetInventoryModel>("TimeSheetAssetInventory"));
            Assert.Equal(new[] { 11, 12 }, new TimeSheetAssetInventoryDAL().Fetch(stored.TimeSheetId).Select(x => x.AssetInventoryId).OrderBy(x => x));

            // The edit unticks 11 and adds 13, so the second Sync has to send both a new link and
            // a deletion.
            SaveWithAssets(stored, 12, 13);
            Sync();

            Assert.Empty(SQLite.GetUnsync<TimeSheetAssetInventoryModel>("TimeSheetAssetInventory"));
            Assert.Equal(new[] { 12, 13 }, new TimeSheetAssetInventoryDAL().Fetch(stored.TimeSheetId).Select(x => x.AssetInventoryId).OrderBy(x => x));
        }

        [Fact]
        public void FetchedSheetsWithoutASyncIdKeepTheirOwnServerIdsWhenEditedAndSynced()
        {
            // Two sheets the server holds without a SyncId, fetched as DataProcessor.Fetch stores them.
            new TimeSheetDAL().Sync(new List<TimeSheetModel> { Sheet("2026-05-11"), Sheet("2026-05-12") });
            // The date filter keeps only the two sheets just uploaded out of whatever Fetch(1)
            // returns.
            var fetched = new TimeSheetDAL().Fetch(1).TimeSheetList.Where(x => x.Date == "2026-05-11" || x.Date == "2026-05-12").ToList();
            // Both fetched sheets are stored locally along with the server ids they came with.
            Assert.Equal(2, new TimeSheetDAL().BulkInsertUpdate(fetched));

            foreach (var sheet in new TimeSheetDAL().Get())
            {
                sheet.ToTime = "18:00";
                new TimeSheetDAL().InsertUpdate(sheet);
            }
            Sync();

            // Matching id lists before and after show each edited sheet kept its own server id,
            // with none swapped or newly assigned.
            Assert.Equal(fetched.Select(x => x.TimeSheetId).OrderBy(x => x), new TimeSheetDAL().Get().Select(x => x.TimeSheetId).OrderBy(x => x));
        }

        [Fact]
        public void AConsumableAssetFromTheUnitDialogIsSavedAndGetsItsServerId()
        {
            // The constructor's category argument is what the saved row's Category is later
            // checked against.
            var vm = new AssetInventoryViewModel(false, "Consumable");
            vm.CurrentModel.AssetName = "Shackle";
            vm.CurrentModel.SerialNumber = "SH-1";

            // As AssetInventoryViewModel.ExecuteSave stores and uploads it.
            var dal = new AssetInventoryDAL();
            Assert.Equal(1, dal.InsertUpdate(vm.CurrentModel));
            // Sync gets the same model that was just inserted, so that local row is the one that
            // receives the server id read back below.
            Assert.Equal(1, dal.Sync(new List<AssetInventoryModel> { vm.CurrentModel }));

            var saved = SQLite.GetAll<AssetInventoryModel>("AssetInventory").Single();
            Assert.Equal("Consumable", saved.Category);
            Assert.True(saved.AssetInventoryId > 0);
        }
    }
}
