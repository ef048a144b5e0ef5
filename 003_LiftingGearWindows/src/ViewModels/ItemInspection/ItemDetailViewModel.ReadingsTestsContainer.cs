/*
 * Backs the item detail screen's extra grids: popups that add consumable assets and UTI items, the
 * ultrasonic thickness readings grid, the tests linked to a test and visual item, serial checks
 * and the container equipment grid. Load methods fill observable collections from the local
 * database by the current item's local Id and server ItemId, and the Save methods take the saved
 * InspectionItemModel and write rows under both of its ids. The tests cache _allTestsPerformed
 * must be filled by LoadTestsPerformed before LoadLinkedTestsForCurrentItem can match against it.
 * RefreshTestsDropdown derives the dropdown from that cache minus LinkedTests, and it expects
 * LinkedTests to exist.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.UserControls;
using LiftingGear_Windows.Views;
using LiftingGear_Windows.Views.Popups;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Zentanor.RennoVo;
using Button = System.Windows.Controls.Button;
using MessageBox = System.Windows.MessageBox;
using Cursors = System.Windows.Input.Cursors;

namespace LiftingGear_Windows.ViewModels.ItemInspection
{
    public partial class ItemDetailViewModel : BaseViewModel
    {
        private string _displayMode;
        /// <summary>
        /// The test and visual tab's sub-category id as text; it decides which of the tab's fields
        /// show (TestVisualFieldsDisplayConverter).
        /// </summary>
        public string DisplayMode { get => _displayMode; set => SetProperty(ref _displayMode, value); }

        #region Methods
        /// <summary>
        /// Opens the unit dialog on an asset inventory view model for consumables. On completion
        /// the dialog closes; only when the sender is a created asset does it confirm and reload
        /// the asset inventories, so the new consumable can be picked.
        /// </summary>
        private void ExecuteAddNewConsumableAsset(object obj)
        {
            unitDialogUFI = new frmUFIUnitAddDialog();
            
            var vm = new AssetInventoryViewModel(false, "Consumable");
            // The handler runs through the application dispatcher, so the close and the message
            // box happen on the UI thread whatever thread raises OnCompleted.
            vm.OnCompleted += (sender, e) => Application.Current.Dispatcher.Invoke(() =>
            {
                unitDialogUFI.Close();
                if (sender is AssetInventoryModel createdAsset)
                {
                    new frmMessageBox
                    { 
                        Message = "Consumable asset saved successfully!",
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok"
                    }.ShowDialog();

                    LoadAssetInventories();
                }
            });

            unitDialogUFI.DataContext = vm;
            // ShowDialog blocks until the dialog closes, which is why the completion handler is
            // attached before it.
            unitDialogUFI.ShowDialog();
        }

        /// <summary>
        /// The popup supplies its own view model. When it is a UTIItemViewModel, a created item
        /// reloads the active UTI items into a new collection that replaces the list. Otherwise the
        /// popup still opens but nothing is refreshed.
        /// </summary>
        private void ExecuteAddNewUTIItem(object obj)
        {
            var popup = new frmAddUTIItem();
            var vm = popup.DataContext as UTIItemViewModel;

            if (vm != null)
            {
                vm.OnCompleted += (sender, e) =>
                {
                    var createdItem = sender as UTIItemsModel;
                    if (createdItem != null)
                    {
                        UTIItemsList = new ObservableCollection<UTIItemsModel>(
                            new UTIItemsDAL().GetActive());
                    }
                };
            }

            popup.ShowDialog();
        }

        /// <summary>
        /// Appends a blank reading for the current thickness item, with its values null and Remarks
        /// "Pending". IsModified true makes SaveUTIReadings write it. With no current item,
        /// LocalItemId is 0 and ItemId null until the save sets them.
        /// </summary>
        private void ExecuteAddUTIReadingRow(object obj)
        {
            if (UTIReadingsCollection == null)
                UTIReadingsCollection = new ObservableCollection<UTIReadingsModel>();

            UTIReadingsCollection.Add(new UTIReadingsModel
            {
                LocalItemId = CurrentUltrThickItem?.Id ?? 0,
                ItemId = CurrentUltrThickItem?.ItemId,
                ThicknessA = null,
                ThicknessB = null,
                ThicknessC = null,
                ThicknessD = null,
                MinGaugedThickness = null,
                MinAllowedThickness = null,
                DiminutionValue = null,
                DiminutionPercent = null,
                Remarks = "Pending",
                CreatedBy = GetLoginParameter.UserId,
                ModifiedBy = GetLoginParameter.UserId,
                CreatedOn = DateTime.Now,
                ModifiedOn = DateTime.Now,
                IsModified = true,
                IsUpdated = 1
            });
        }

        /// <summary>
        /// Deletes a reading after confirmation. The row leaves the grid first. A row never stored
        /// (LocalUTIReadingId 0 or less) needs no database call. A row with a server id is removed
        /// through SyncDelete when online; otherwise only the local row is deleted.
        /// </summary>
        private void ExecuteDeleteUTIReadingRow(object obj)
        {
            var reading = obj as UTIReadingsModel;
            if (reading == null || UTIReadingsCollection == null) return;
            var msg = new frmMessageBox
            {
                Message = "Are you sure you want to delete this reading?",
                BoxTitle = "Inspection Management System - CONFIRMATION",
                SubmitText = "Yes, Delete",
                CancelText = "No, Keep"
            };
            msg.ShowDialog();
            // Cancelling leaves both the grid and the database untouched.
            if (!msg.OkClicked) return;
            UTIReadingsCollection.Remove(reading);

            if (reading.LocalUTIReadingId > 0)
            {
                var dal = new UTIReadingsDAL();
                if (reading.UTIReadingId > 0 && InternetChecker.CheckForInternetConnection())
                {
                    dal.SyncDelete(new List<DeletedItem> { new DeletedItem { Id = reading.UTIReadingId } });
                }
                else
                {
                    dal.Delete(reading.LocalUTIReadingId);
                }
            }
            // Raised on every confirmed delete, including a row that was never stored.
            OnItemSynced?.Invoke(this, null);

        }

        /// <summary>
        /// Writes the readings rows changed on the grid under the saved ultrasonic thickness item
        /// (local and server id, and the server id of each row's UTI item); Sync uploads them.
        /// </summary>
        private void SaveUTIReadings(InspectionItemModel model)
        {
            // A null collection means the grid was never loaded, so nothing is written.
            if (UTIReadingsCollection == null) return;
            var dal = new UTIReadingsDAL();
            // Only changed or never-stored rows are written. For example, a loaded row with
            // IsModified false and LocalUTIReadingId 7 is skipped.
            foreach (var reading in UTIReadingsCollection.Where(x => x.IsModified || x.LocalUTIReadingId <= 0))
            {
                reading.LocalItemId = model.Id;
                // A server id of 0 or less is stored as null, so a reading of an unsynced item
                // links by local id only.
                reading.ItemId = model.ItemId > 0 ? model.ItemId : null;
                // Copies the server id of the row's UTI item once that item is synced; a row whose
                // item isn't in UTIItemsList keeps its UTIItemId.
                var utiItem = UTIItemsList?.FirstOrDefault(u => u.LocalUTIItemId == reading.LocalUTIItemId);
                if (utiItem != null && utiItem.UTIItemId > 0) reading.UTIItemId = utiItem.UTIItemId;
                // IsModified is cleared only when InsertUpdate returns a positive result, so a
                // failed row stays modified and is written again on the next save.
                if (dal.InsertUpdate(reading) > 0) reading.IsModified = false;
            }
        }

        /// <summary>
        /// Loads the current thickness item's readings by both its server and local id. An item
        /// with neither id is new and gets an empty grid.
        /// </summary>
        public void LoadUTIReadingsForCurrentItem()
        {
            var item = CurrentUltrThickItem;
            if (item == null || (item.Id <= 0 && item.ItemId <= 0))
            {
                UTIReadingsCollection = new ObservableCollection<UTIReadingsModel>();
                return;
            }

            var dal = new UTIReadingsDAL();
            var all = new List<UTIReadingsModel>();

            // Query by server ItemId
            if (item.ItemId > 0)
                all.AddRange(dal.GetByItemId(item.ItemId));

            // Query by local item Id
            if (item.Id > 0)
                all.AddRange(dal.GetByLocalItemId(item.Id));

            // Deduplicate by LocalUTIReadingId (query 1 and 2 can return the same row)
            all = all.GroupBy(x => x.LocalUTIReadingId).Select(g => g.First()).ToList();

            // Recalculate and apply proper UTI reference range for each reading
            foreach (var rd in all)
            {
                // Resolve the UTI item from UTIItemsList by local id
                UTIItemsModel matchedItem = null;
                if (rd.LocalUTIItemId.HasValue && rd.LocalUTIItemId.Value > 0)
                {
                    matchedItem = UTIItemsList?.FirstOrDefault(u => u.LocalUTIItemId == rd.LocalUTIItemId.Value);
                }
                // Also match by server UTIItemId if local match not found
                if (matchedItem == null && rd.UTIItemId.HasValue && rd.UTIItemId.Value > 0)
                {
                    matchedItem = UTIItemsList?.FirstOrDefault(u => u.UTIItemId == rd.UTIItemId.Value);
                }

                // On a match both ids are rewritten from the list, so an unsynced UTI item gets a
                // null server id. Unmatched rows keep their stored ids.
                if (matchedItem != null)
                {
                    rd.LocalUTIItemId = matchedItem.LocalUTIItemId;
                    rd.UTIItemId = matchedItem.UTIItemId > 0 ? matchedItem.UTIItemId : null;
                }

                // IsModified is cleared after Recalculate so that loading alone does not queue the
                // row for SaveUTIReadings.
                rd.Recalculate(false);
                rd.IsModified = false;
            }

            UTIReadingsCollection = new ObservableCollection<UTIReadingsModel>(all);
        }

        /// <summary>
        /// Builds the tests cache: deleted rows, ids of 0 or less and blank names are dropped, the
        /// first row per TestId is kept, and the rest are sorted by name. A null result from the
        /// DAL becomes an empty list. The dropdown is rebuilt afterwards.
        /// </summary>
        private void LoadTestsPerformed()
        {
            _allTestsPerformed = new TestPerformedDAL().Get(null)
                ?? new List<TestsPerformedModel>();

            _allTestsPerformed = _allTestsPerformed
                .Where(x => x.IsDeleted != 1 && x.TestId > 0 && !string.IsNullOrWhiteSpace(x.TestName))
                .GroupBy(x => x.TestId)
                .Select(g => g.First())
                .OrderBy(x => x.TestName)
                .ToList();

            RefreshTestsDropdown();
        }

        /// <summary>
        /// Call this after a category change so the dropdown reflects the new sub-category
        /// and LinkedTests of other sub-categories are removed.
        /// </summary>
        public void FilterTestsPerformedForCurrentSubCategory()
        {
            // With no current test and visual item or a sub-category of 0, LinkedTests is left as
            // is and the dropdown comes out empty.
            int subCategoryId = _currentTestVisualItem?.SubCategoryId ?? 0;
            if (subCategoryId > 0 && LinkedTests != null)
            {
                // ToList takes a snapshot, since removing from LinkedTests while enumerating it
                // directly would throw.
                foreach (var t in LinkedTests.Where(x => x.SubCategoryId != subCategoryId).ToList())
                    LinkedTests.Remove(t);
            }
            RefreshTestsDropdown();
        }

        /// <summary>
        /// Rebuilds TestsPerformedList from the cached _allTestsPerformed list.
        /// </summary>
        private void RefreshTestsDropdown()
        {
            // The dropdown holds the cached tests that are not linked yet, limited to the current
            // sub-category. For example, with cached tests 1, 2 and 3 in sub-category 4 and test 2
            // linked, the dropdown shows 1 and 3.
            int subCategoryId = _currentTestVisualItem?.SubCategoryId ?? 0;

            // Ids of the tests already linked to the item.
            var linkedIds = new List<int>(LinkedTests.Select(x => x.TestId));

            var available = _allTestsPerformed
                .Where(x => !linkedIds.Contains(x.TestId));

            if (subCategoryId > 0)
                available = available.Where(x => x.SubCategoryId == subCategoryId);
            else
                available = Enumerable.Empty<TestsPerformedModel>();

            TestsPerformedList = new ObservableCollection<TestsPerformedModel>(available);
        }

        /// <summary>
        /// Populates LinkedTests from the ItemTests table for the current item.
        /// </summary>
        public void LoadLinkedTestsForCurrentItem()
        {
            // Cleared first so that an item without ids ends with no linked tests.
            LinkedTests.Clear();

            var item = _currentTestVisualItem;
            if (item != null && (item.Id > 0 || item.ItemId > 0))
            {
                var dbItemTests = new ItemTestsDAL();
                // A record matches by the local id compared as text or by the server id. Deleted
                // records are skipped, and one record is kept per TestId.
                var linkedRecords = (dbItemTests.Get(null) ?? new List<ItemTestsModel>())
                    .Where(x => x.IsDeleted != 1 && (
                        (item.Id > 0 && x.LocalItemId == item.Id.ToString()) ||
                        (item.ItemId > 0 && x.ItemId == item.ItemId)))
                    .GroupBy(x => x.TestId)
                    .Select(g => g.First());

                foreach (var record in linkedRecords)
                {
                    // A link is shown only if its test is in the filtered cache, so a deleted or
                    // unnamed test stays hidden even when linked.
                    var matchedTest = _allTestsPerformed.FirstOrDefault(t => t.TestId == record.TestId);
                    if (matchedTest != null)
                        LinkedTests.Add(matchedTest);
                }
            }

            RefreshTestsDropdown();
        }

        /// <summary>
        /// Reconciles the item's stored test links with LinkedTests. Links missing from storage are
        /// inserted, and stored links no longer in LinkedTests are deleted by local id. For
        /// example, stored 1 and 2 with linked 2 and 3 inserts 3 and deletes 1.
        /// </summary>
        private void SaveItemTests(InspectionItemModel model)
        {
            var dbItemTests = new ItemTestsDAL();
            // LocalItemId is kept as text, so the local id is converted with ToString before
            // comparing.
            var existing = (dbItemTests.Get(null) ?? new List<ItemTestsModel>())
                .Where(x => x.IsDeleted != 1 && (x.LocalItemId == model.Id.ToString() || (model.ItemId > 0 && x.ItemId == model.ItemId)))
                .ToList();

            foreach (var test in LinkedTests)
            {
                // Skipping already stored tests keeps a second link row from being written for the
                // same test.
                if (existing.Any(e => e.TestId == test.TestId))
                    continue;

                dbItemTests.InsertUpdate(new ItemTestsModel
                {
                    TestId = test.TestId,
                    ItemId = model.ItemId,
                    LocalItemId = model.Id.ToString()
                });
            }

            foreach (var record in existing)
            {
                if (!LinkedTests.Any(t => t.TestId == record.TestId))
                    dbItemTests.Delete(record.LocalTestId);
            }
        }

        /// <summary>
        /// Removing a test unlinks it and returns it to the dropdown through the refresh.
        /// </summary>
        private void ExecuteRemoveTest(object obj)
        {
            var test = obj as TestsPerformedModel;
            if (test == null || LinkedTests == null) return;
            LinkedTests.Remove(test);
            RefreshTestsDropdown();
        }

        /// <summary>
        /// Looks up the two register sub-categories by name on every call; a name not found gives
        /// 0, and that register is not checked. Returns true if the serial exists in either
        /// register.
        /// </summary>
        private bool SerialExistsInTestOrVisual(InspectionItem db, string serialNo)
        {
            var subCategory = new SubCategory();
            int testRegId = subCategory.Get(new SubCategoryModel { Name = "Test Item Register" }).FirstOrDefault()?.Id ?? 0;
            int visualRegId = subCategory.Get(new SubCategoryModel { Name = "Visual Items Register" }).FirstOrDefault()?.Id ?? 0;

            return (testRegId > 0 && db.IsExists(serialNo, testRegId)) ||
                   (visualRegId > 0 && db.IsExists(serialNo, visualRegId));
        }

        /// <summary>
        /// Returns true if <paramref name="serialText"/> is already used by another pipe row in the same workspace
        /// (unsaved grid lines, or saved ContainerEquipment for this inspection when the item Id is known).
        /// </summary>
        public bool IsContainerSerialDuplicate(ContainerEquipmentModel eq, string serialText)
        {
            // A null row, or a serial that is empty after normalizing, is never a duplicate.
            if (eq == null) return false;
            // Line breaks are stripped before normalizing, so pasted multi-line text compares
            // equal to the single-line serial.
            var serial = NormalizeSerial(serialText?.Replace("\r", "").Replace("\n", ""));
            if (string.IsNullOrEmpty(serial)) return false;

            if (WSConItemsCollection != null)
            {
                foreach (var row in WSConItemsCollection)
                {
                    // ReferenceEquals skips only the row being edited; another row with equal
                    // values still counts.
                    if (ReferenceEquals(row, eq)) continue;
                    var other = NormalizeSerial(row.SerialNumber?.Replace("\r", "").Replace("\n", ""));
                    if (other == serial)
                        return true;
                }
            }

            // An item that was never saved has no stored rows, so only the grid is checked.
            if (CurrentItem == null || (CurrentItem.Id <= 0 && CurrentItem.ItemId <= 0))
                return false;

            // Loads every non-deleted equipment row and filters in memory. The edited row's own
            // stored record is excluded by LocalContainerEquipmentId.
            var dbRows = SQLiteManager.SQLite.GetAll<ContainerEquipmentModel>(
                string.Empty,
                "SELECT * FROM ContainerEquipment WHERE IFNULL(IsDeleted,0) = 0");
            return dbRows.Any(r =>
                NormalizeSerial(r.SerialNumber) == serial &&
                r.LocalContainerEquipmentId != eq.LocalContainerEquipmentId &&
                (
                    (CurrentItem.Id > 0 && r.LocalItemId == CurrentItem.Id) ||
                    (CurrentItem.ItemId > 0 && r.ItemId == CurrentItem.ItemId)
                ));
        }

        /// <summary>
        /// The stored equipment rows of an item, by its local id or, for a fetched item, by its
        /// server id; rows marked deleted are left out.
        /// </summary>
        private List<ContainerEquipmentModel> GetStoredContainerEquipment(int localItemId, int itemId)
        {
            // The "> 0" tests make each id optional: an id of 0 turns off its half. For example,
            // localItemId 0 and itemId 15 returns only rows stored under server id 15.
            return SQLiteManager.SQLite.GetAll<ContainerEquipmentModel>(string.Empty,
                "SELECT * FROM ContainerEquipment WHERE IFNULL(IsDeleted,0) = 0 AND ((@localItemId > 0 AND LocalItemId = @localItemId) OR (@itemId > 0 AND ItemId = @itemId))",
                new System.Data.SQLite.SQLiteParameter("@localItemId", localItemId),
                new System.Data.SQLite.SQLiteParameter("@itemId", itemId));
        }

        /// <summary>
        /// Fills the container's equipment grid with the current item's stored rows; a new item
        /// starts with none.
        /// </summary>
        public void LoadContainerEquipment()
        {
            // A new collection replaces the grid's source on each call, rather than being refilled
            // in place.
            WSConItemsCollection = new ObservableCollection<ContainerEquipmentModel>(
                CurrentItem == null ? new List<ContainerEquipmentModel>() : GetStoredContainerEquipment(CurrentItem.Id, CurrentItem.ItemId));
        }

        /// <summary>
        /// Writes the grid's equipment rows under the saved container item and soft-deletes its
        /// stored rows that were taken out of the grid; Sync uploads both.
        /// </summary>
        public void SaveContainerEquipment(InspectionItemModel item)
        {
            if (item == null || WSConItemsCollection == null) return;
            var dal = new ContainerEquipDAL();
            // Read before writing, so it lists only the rows that were stored before this save.
            var stored = GetStoredContainerEquipment(item.Id, item.ItemId);
            foreach (var row in WSConItemsCollection)
            {
                // Every grid row is written again, changed or not, under the saved item's ids.
                row.LocalItemId = item.Id;
                row.ItemId = item.ItemId;
                dal.InsertUpdate(row);
            }
            // A stored row whose local id is no longer in the grid is deleted. Rows added in this
            // save cannot be hit, because they were not in the list read before the writes.
            foreach (var removed in stored.Where(x => !WSConItemsCollection.Any(r => r.LocalContainerEquipmentId == x.LocalContainerEquipmentId)))
                dal.Delete(removed.LocalContainerEquipmentId);
        }

        #endregion
    }
}
