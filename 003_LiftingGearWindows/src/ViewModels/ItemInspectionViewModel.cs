using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels.ItemInspection;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Zentanor.RennoVo.SQLiteManager;
using LiftingGear_Windows.Views;
using System.Windows.Controls;
using LiftingGear_Windows.Views.Popups;
using iTextSharp.text.pdf;
using iTextSharp.text;

namespace LiftingGear_Windows.ViewModels
{
    /// <summary>
    /// ViewModel for the Item Inspection grid and associated workflow.
    /// </summary>
    public partial class ItemInspectionViewModel : BaseViewModel, IDisposable
    {
        #region Properties

        private ObservableCollection<ItemInspectionDataModel> _itemsCollection = new ObservableCollection<ItemInspectionDataModel>();
        private List<ItemInspectionDataModel> _originalList = new List<ItemInspectionDataModel>();
        private ItemDetailViewModel _detailViewModel;
        private List<CategoryModel> _selectedCategories = new List<CategoryModel>();
        private int _currentCategory;
        private int _selectedSubCategory;
        private ItemInspectionDataModel _currentItem;
        private ObservableCollection<ItemTypeModel> _itemTypes = new ObservableCollection<ItemTypeModel>();
        private ItemTypeModel _selectedItemType;
        private ObservableCollection<LocationModel> _locationsList = new ObservableCollection<LocationModel>();
        private ObservableCollection<AssetInventoryModel> _assetInventoryList = new ObservableCollection<AssetInventoryModel>();
        private ObservableCollection<AssetInventoryModel> _kitBoxItems = new ObservableCollection<AssetInventoryModel>();
        private ICollectionView _groupedAssetInventoryList;
        private bool _isKitBoxPopupOpen;
        private CorrectiveActionDataModel _pendingCorrectiveAction;

        /// <summary>The rows the list shows: OriginalList narrowed by the item-type filter.</summary>
        public ObservableCollection<ItemInspectionDataModel> ItemsCollection { get => _itemsCollection; set => SetProperty(ref _itemsCollection, value); }
        /// <summary>Every item of the selected categories, as loaded from the local database.</summary>
        public List<ItemInspectionDataModel> OriginalList { get => _originalList; set => SetProperty(ref _originalList, value); }
        public ItemDetailViewModel DetailViewModel { get => _detailViewModel; set => SetProperty(ref _detailViewModel, value); }
        public List<CategoryModel> SelectedCategories { get => _selectedCategories; set => SetProperty(ref _selectedCategories, value); }
        public int CurrentCategory { get => _currentCategory; set => SetProperty(ref _currentCategory, value); }
        public int SelectedSubCategory { get => _selectedSubCategory; set => SetProperty(ref _selectedSubCategory, value); }
        public ItemInspectionDataModel CurrentItem { get => _currentItem; set => SetProperty(ref _currentItem, value); }
        public ObservableCollection<ItemTypeModel> ItemTypes { get => _itemTypes; set => SetProperty(ref _itemTypes, value); }
        /// <summary>The item-type filter of the list; null shows every item.</summary>
        public ItemTypeModel SelectedItemType { get => _selectedItemType; set { SetProperty(ref _selectedItemType, value); FilterItems(); } }
        public ObservableCollection<LocationModel> LocationsList { get => _locationsList; set => SetProperty(ref _locationsList, value); }
        public ObservableCollection<AssetInventoryModel> AssetInventoryList { get => _assetInventoryList; set => SetProperty(ref _assetInventoryList, value); }
        public ObservableCollection<AssetInventoryModel> KitBoxItems { get => _kitBoxItems; set => SetProperty(ref _kitBoxItems, value); }
        public ICollectionView GroupedAssetInventoryList { get => _groupedAssetInventoryList; set => SetProperty(ref _groupedAssetInventoryList, value); }
        public bool IsKitBoxPopupOpen { get => _isKitBoxPopupOpen; set => SetProperty(ref _isKitBoxPopupOpen, value); }
        public CorrectiveActionDataModel PendingCorrectiveAction { get => _pendingCorrectiveAction; set => SetProperty(ref _pendingCorrectiveAction, value); }
        /// <summary>The date range the certificates and registers are written for.</summary>
        public DateFilterModel DateFilter { get; set; } = new DateFilterModel();

        /// <summary>The test and visual list's Export: the register its sub-category names.</summary>
        public ICommand GenerateRegisterCommand { get; set; }
        /// <summary>The test and visual list's PDF: the certificates its sub-category names.</summary>
        public ICommand GenerateCertificateCommand { get; set; }
        /// <summary>The MPI list's Certificate: the Magnetic Particle Test Report.</summary>
        public ICommand AddMPIPdfCommand { get; set; }
        /// <summary>The dye pen list's Certificate: the Liquid Penetrant Inspection Certificate.</summary>
        public ICommand AddDyePenPdfCommand { get; set; }
        /// <summary>The eddy current list's Certificate: the Eddy Current Inspection Certificate.</summary>
        public ICommand AddEddyCurrentPdfCommand { get; set; }
        /// <summary>The quarantine and rejected lists' Export: a certificate per item.</summary>
        public ICommand ExportToPdfCommand { get; set; }

        public event EventHandler OnItemSaved;
        public event EventHandler OnItemSynced;
        /// <summary>Raised with the saved item; the host shows its checklist.</summary>
        public event EventHandler GotoChecklist;

        private InspectionChecklistViewModel _checklistViewModel;
        public InspectionChecklistViewModel ChecklistViewModel { get => _checklistViewModel; set => SetProperty(ref _checklistViewModel, value); }

        private frmAddEditItemType ItemTypePopup;
        private frmAddEditLocation locationPopup;
        private frmAddEditCorrectiveAction corActionScreen;
        private frmProgressBar progressBar;

        #endregion

        #region List

        /// <summary>
        /// The list for the categories a menu entry stands for; the first one is the current
        /// category, its sub-category the one the register and certificate writers go by. Loads
        /// the items and the item types of the filter.
        /// </summary>
        public ItemInspectionViewModel(List<CategoryModel> categories)
        {
            SelectedCategories = categories ?? new List<CategoryModel>();
            CurrentCategory = SelectedCategories.Select(x => x.CategoryId).FirstOrDefault();
            SelectedSubCategory = SelectedCategories.Select(x => x.SubCategoryId).FirstOrDefault();
            GenerateRegisterCommand = new RelayCommand(ExecuteGenerateRegister);
            GenerateCertificateCommand = new RelayCommand(ExecuteGenerateCertificate);
            AddMPIPdfCommand = new RelayCommand(ExecuteAddMPIPdf);
            AddDyePenPdfCommand = new RelayCommand(ExecuteAddDyePenPdf);
            AddEddyCurrentPdfCommand = new RelayCommand(ExecuteAddEddyCurrentPdf);
            ExportToPdfCommand = new RelayCommand(o => ExportToPdf());
            ItemsCollection.CollectionChanged += ItemsCollection_CollectionChanged;
            LoadItemTypes();
            LoadItems();
        }

        /// <summary>
        /// The item types of the selected categories, for the filter.
        /// </summary>
        private void LoadItemTypes()
        {
            var ids = SelectedCategories.Select(x => x.CategoryId).Distinct().ToList();
            var names = ids.Select((id, i) => "@c" + i).ToList();
            var parameters = ids.Select((id, i) => new System.Data.SQLite.SQLiteParameter("@c" + i, id)).ToArray();
            var list = ids.Count == 0 ? new List<ItemTypeModel>() : SQLite.GetAll<ItemTypeModel>("",
                "SELECT * FROM itemtype WHERE itemtypeid IN (SELECT itemtypeid FROM itemtypecategory WHERE categoryid IN (" + string.Join(",", names) + ")) ORDER BY name", parameters);
            ItemTypes = new ObservableCollection<ItemTypeModel>(list);
        }

        /// <summary>
        /// Reads the items of the selected categories' sub-categories from VIEW_INSPECTIONITEMS,
        /// newest first, with their item type and location names, then applies the filter.
        /// </summary>
        public void LoadItems()
        {
            var subCategories = SelectedCategories.Select(x => x.SubCategoryId).Distinct().ToList();
            var names = subCategories.Select((id, i) => "@s" + i).ToList();
            var parameters = subCategories.Select((id, i) => new System.Data.SQLite.SQLiteParameter("@s" + i, id)).ToArray();
            var rows = subCategories.Count == 0 ? new List<ItemInspectionDataModel>() : SQLite.GetAll<ItemInspectionDataModel>("",
                "SELECT v.*, it.Name AS ItemTypeName, l.LocationName AS LocationName FROM VIEW_INSPECTIONITEMS v " +
                "LEFT JOIN ItemType it ON it.ItemTypeID = v.ItemType LEFT JOIN Location l ON l.LocationId = v.LocationId " +
                "WHERE v.SubCategoryId IN (" + string.Join(",", names) + ") ORDER BY v.Id DESC", parameters);
            foreach (var row in rows)
                row.CategoryId = SelectedCategories.FirstOrDefault(x => x.SubCategoryId == row.SubCategoryId)?.CategoryId ?? CurrentCategory;
            OriginalList = rows;
            FilterItems();
        }

        /// <summary>
        /// Readies the detail view model for the add/edit host: a new item of the current
        /// category, or a copy of the row being edited. A saved item reloads the list and opens
        /// its checklist.
        /// </summary>
        public void OpenItem(ItemInspectionDataModel row)
        {
            if (DetailViewModel == null)
            {
                DetailViewModel = new ItemDetailViewModel(SelectedCategories);
                DetailViewModel.OnItemSaved += (sender, e) =>
                {
                    LoadItems();
                    OnItemSaved?.Invoke(sender, e);
                    // A saved corrective action raises OnItemSaved too; only a saved item has a
                    // checklist.
                    if (sender is InspectionItemModel)
                        GotoChecklist?.Invoke(sender, e);
                };
            }
            DetailViewModel.CurrentCategory = CurrentCategory;
            DetailViewModel.ItemTypes = new ObservableCollection<ItemTypeModel>(ItemTypes);
            DetailViewModel.Manufacturers = new Manufacturer().Get(null);
            DetailViewModel.LoadAnomalyStandardsAndSOPs();
            var item = row == null ? new ItemInspectionDataModel { SubCategoryId = SelectedCategories.FirstOrDefault()?.SubCategoryId ?? 0, CategoryId = CurrentCategory }
                                   : CommonMethods.CopyTo<ItemInspectionDataModel>(row);
            item.GetPictures();
            if (CurrentCategory == (int)ItemCategoryType.Quarantine) DetailViewModel.CurrentQuarantineItem = item;
            else if (CurrentCategory == (int)ItemCategoryType.Rejected) DetailViewModel.CurrentRejectedItem = item;
            else if (CurrentCategory == (int)ItemCategoryType.TestAndVisual) DetailViewModel.CurrentTestVisualItem = item;
            else if (CurrentCategory == (int)ItemCategoryType.MagneticParticle) DetailViewModel.CurrentMpiItem = item;
            else if (CurrentCategory == (int)ItemCategoryType.DyePenetrant) DetailViewModel.CurrentDyePenItem = item;
            else if (CurrentCategory == (int)ItemCategoryType.Visual) DetailViewModel.CurrentVisualItem = item;
            else if (CurrentCategory == (int)ItemCategoryType.ElectromagneticConductivity) DetailViewModel.CurrentEddyItem = item;
            else if (CurrentCategory == (int)ItemCategoryType.UltraSonic) DetailViewModel.CurrentUltraSonicItem = item;
            else if (CurrentCategory == (int)ItemCategoryType.UltraReport) DetailViewModel.CurrentUltraReport = item;
            else if (CurrentCategory == (int)ItemCategoryType.UltraThickness) DetailViewModel.CurrentUltrThickItem = item;
            DetailViewModel.CurrentItem = item;
            if (CurrentCategory == (int)ItemCategoryType.UltraThickness) DetailViewModel.LoadUTIReadingsForCurrentItem();
            if (CurrentCategory == (int)ItemCategoryType.TestAndVisual) DetailViewModel.LoadLinkedTestsForCurrentItem();
            DetailViewModel.LoadCurrentCategoryPhotos();
            DetailViewModel.LoadNDTAssetInventories();
            ChecklistViewModel = null;
        }

        /// <summary>
        /// Shows the items of OriginalList whose item type is the selected one; with no type
        /// selected, every item.
        /// </summary>
        public void FilterItems()
        {
            var typeId = SelectedItemType == null ? 0 : (SelectedItemType.ItemTypeID != 0 ? SelectedItemType.ItemTypeID : SelectedItemType.Id);
            var rows = (OriginalList ?? new List<ItemInspectionDataModel>()).Where(x => typeId == 0 || x.ItemType == typeId)
                .Where(x => _displayMode == 0 || (_displayMode == 2) == !string.IsNullOrWhiteSpace(x.Result));
            ItemsCollection.Clear();
            foreach (var row in rows)
                ItemsCollection.Add(row);
        }

        private int _displayMode;

        /// <summary>
        /// The test and visual list's filter: 0 all items, 1 pending (no result yet), 2 completed
        /// (a result given); the item-type filter still applies.
        /// </summary>
        public void FilterItems(int displayMode)
        {
            _displayMode = displayMode;
            FilterItems();
        }

        /// <summary>
        /// The items whose inspection date falls in DateFilter; with no range set, all of them.
        /// </summary>
        private List<ItemInspectionDataModel> ApplyDateFilterToList(List<ItemInspectionDataModel> list)
        {
            if (list == null) return new List<ItemInspectionDataModel>();
            if (DateFilter == null || !DateFilter.IsFilterActive) return list.ToList();
            return list.Where(x => DateFilter.Matches(x.InspectDate)).ToList();
        }

        /// <summary>
        /// The name of the sub-category with this id, or "" when there is none.
        /// </summary>
        private string GetSubCategoryNameById(int subCategoryId)
        {
            return new SubCategory().Get(new SubCategoryModel { Id = subCategoryId }).FirstOrDefault()?.Name ?? "";
        }

        private void ExecuteCloseKitBoxPopupCommand(object obj)
        {
            IsKitBoxPopupOpen = false;
        }

        #endregion

        /// <summary>
        /// Builds the grouped source for the kit box picker. Each kit box gets one header row, and
        /// items with no kit box follow at the end. The order of insertion is the order inside the
        /// view before grouping by GroupLabel.
        /// </summary>
        private void BuildGroupedAssetInventory()
        {
            var groupedList = new ObservableCollection<AssetInventoryModel>();

            // Add KitBox Headers and Child Items FIRST
            var kitBoxGroups = AssetInventoryList
                .Where(x => x.KitBoxId != null && x.KitBoxId > 0)
                .GroupBy(x => x.KitBoxId)
                .Select(g => new AssetInventoryModel
                {
                    KitBoxId = g.Key,
                    KitBoxName = g.FirstOrDefault()?.KitBoxName,
                    AssetName = g.FirstOrDefault()?.KitBoxName,
                    IsKitBoxHeader = true
                });

            foreach (var kit in kitBoxGroups)
                groupedList.Add(kit);

            // Then add normal assets at the end
            var nonKitAssets = AssetInventoryList
                .Where(x => x.KitBoxId == null || x.KitBoxId == 0);

            foreach (var asset in nonKitAssets)
                groupedList.Add(asset);

            // Grouping uses the GroupLabel property name as a string. Renaming that property on
            // AssetInventoryModel silently removes the grouping.
            var groupedView = new ListCollectionView(groupedList);
            groupedView.GroupDescriptions.Add(new PropertyGroupDescription("GroupLabel"));
            GroupedAssetInventoryList = groupedView;
        }

        private void ExecuteAddSingleKitBoxItem(object parameter)
        {
            if (!(parameter is AssetInventoryModel asset))
                return;

            AddAssetItemToGrid(asset);
        }
        /// <summary>
        /// Adds only the ticked kit box items and closes the popup. With nothing ticked it shows a
        /// message and keeps the popup open.
        /// </summary>
        private void ExecuteAddSelectedKitBoxItems(object parameter)
        {
            var selectedItems = KitBoxItems?
                .Where(x => x.IsSelectedForGrid)
                .ToList();

            if (selectedItems == null || selectedItems.Count == 0)
            {
                frmMessageBox frm = new frmMessageBox
                {
                    BoxTitle = "Inspection Management System",
                    Message = "Please select at least one item to add.",
                    SubmitText = "OK",
                    CancelText = ""
                };
                frm.ShowDialog();
                return;
            }

            foreach (var asset in selectedItems)
            {
                AddAssetItemToGrid(asset);
            }

            ExecuteCloseKitBoxPopupCommand(null);
        }
        /// <summary>
        /// Adds every kit box item regardless of selection. An empty or null list returns without
        /// closing the popup.
        /// </summary>
        private void ExecuteAddKitBoxItemsToGrid(object parameter)
        {
            if (KitBoxItems == null || KitBoxItems.Count == 0)
                return;

            foreach (var asset in KitBoxItems)
            {
                AddAssetItemToGrid(asset);
            }
            ExecuteCloseKitBoxPopupCommand(null);
        }
        /// <summary>
        /// Adds one asset to the top of the inspection grid. If VIEW_INSPECTIONITEMS has rows for
        /// the asset, each row is added. Otherwise a fresh row is built from the asset. Rows whose
        /// trimmed serial number already exists in the grid (case-insensitive) are refused with a
        /// message. Blank serial numbers never block an add.
        /// </summary>
        private void AddAssetItemToGrid(AssetInventoryModel asset)
        {
            // Search records from VIEW_INSPECTIONITEMS
            var records = SQLite.GetAll<ItemInspectionDataModel>(
                "",
                $"SELECT * FROM VIEW_INSPECTIONITEMS WHERE AssetInventoryId = {asset.AssetInventoryId}"
            );

            if (records != null && records.Count > 0)
            {
                // Each accepted record is inserted before the next one is checked. So two records
                // with the same serial in one result only add the first.
                foreach (var record in records)
                {
                    // ✅ Serial number check
                    if (!string.IsNullOrWhiteSpace(record.SerialNo))
                    {
                        bool serialExists = ItemsCollection.Any(x =>
                            !string.IsNullOrWhiteSpace(x.SerialNo) &&
                            x.SerialNo.Trim().Equals(record.SerialNo.Trim(), StringComparison.OrdinalIgnoreCase));

                        if (serialExists)
                        {
                            var msgBox = new frmMessageBox
                            {
                                BoxTitle = "Inspection Management System",
                                Message = $"Item with Serial No '{record.SerialNo}' is already added in the grid.",
                                SubmitText = "OK",
                                CancelText = ""
                            };
                            msgBox.ShowDialog();
                            // Skips just this record; the remaining records of the asset are still
                            // tried.
                            continue;
                        }
                    }

                    // ✅ Normal add (only serial check, no ID check)
                    record.Id = 0;
                    record.SubCategoryId = 78;
                    record.AssetManufacturerName = asset?.ManufacturerName;
                    record.IsModified = true;
                    record.JobNo = FetchDataParam.jobNo.ToString();
                    // Only rows taken from existing records get today's date here, e.g.
                    // "2024-05-07" style text. Rows built from a bare asset keep their default
                    // InspectDate.
                    record.InspectDate = DateTime.Now.ToString("yyyy-MM-dd");
                    // Index 0 keeps the newest additions at the top of the grid.
                    ItemsCollection.Insert(0, record);
                }
            }
            else
            {
                // Create a new model if no records found
                if (!string.IsNullOrWhiteSpace(asset.SerialNumber))
                {
                    bool serialExists = ItemsCollection.Any(x =>
                        !string.IsNullOrWhiteSpace(x.SerialNo) &&
                        x.SerialNo.Trim().Equals(asset.SerialNumber.Trim(), StringComparison.OrdinalIgnoreCase));

                    if (serialExists)
                    {
                        var msgBox = new frmMessageBox
                        {
                            BoxTitle = "Inspection Management System",
                            Message = $"Item with Serial No '{asset.SerialNumber}' is already added in the grid.",
                            SubmitText = "OK",
                            CancelText = ""
                        };
                        msgBox.ShowDialog();
                        // In this branch there is only one candidate row, so returning ends the
                        // add for this asset.
                        return;
                    }
                }

                var newItem = new ItemInspectionDataModel
                {
                    Id = 0,
                    SerialNo = asset.SerialNumber,
                    Description = asset.Description,
                    AssetInventoryId = asset.AssetInventoryId,
                    SubCategoryId = 78,
                    AssetManufacturerName = asset.ManufacturerName,
                    JobNo = FetchDataParam.jobNo.ToString(),
                    IsModified = true
                };
                ItemsCollection.Insert(0, newItem);
            }
        }

        /// <summary>
        /// Executes the AddNewItemTypeCommand: shows the item type popup for the first selected category
        /// and reloads the item types of the kit box category once the popup completes.
        /// </summary>
        /// <param name="obj">Command parameter (not used in this method)</param>
        private void ExecuteAddNewItemTypeCommand(object obj)
        {
            // Stays 0 when no category is selected. In that case the lookup below finds no
            // category and passes null to ItemTypeViewModel.
            int crntCat = 0;
            if (SelectedCategories != null && SelectedCategories.Count > 0)
            {
                var firstCat = SelectedCategories.FirstOrDefault();
                crntCat = firstCat.CategoryId;
            }

            ItemTypePopup = new frmAddEditItemType();
            var vm = new ItemTypeViewModel(SelectedCategories.Where(x => x.CategoryId == crntCat).FirstOrDefault());

            vm.CurrentModel.IsNew = true;
            vm.PopupModel.ItemType.IsNew = true;
            vm.OnCompleted += (sender, e) =>
            {
                // OnCompleted can be raised off the UI thread. Closing the window and touching
                // bound collections must run on the dispatcher.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ItemTypePopup.Close();
                    // A null sender is how the popup reports that the save did not complete.
                    if (sender == null)
                    {
                        frmMessageBox frm = new frmMessageBox()
                        {
                            Message = "Process Not Completed Successfully",
                            Title = "Adding New ItemType",
                            SubmitText = "OK",
                            CancelText = "Cancel"
                        };
                        frm.ShowDialog();
                        return;
                    }
                    else
                    {
                        var crntCatList = string.Join(",", SelectedCategories.Select(x => x.CategoryId).ToList());

                        // When no category is current yet, the first selected one is used so the
                        // reload below has a category to work with.
                        if (CurrentCategory == 0 && SelectedCategories != null && SelectedCategories.Count > 0)
                        {
                            CurrentCategory = SelectedCategories.Select(x => x.CategoryId).FirstOrDefault();
                        }

                        // Only the 1049 category reloads its item types after a new type is added.
                        // Any other category leaves ItemTypes as it was.
                        switch (CurrentCategory)
                        {
                            case (int)ItemCategoryType.RopeAccess: // KIT_BOXES
                                var itemTypeList = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + CurrentCategory.ToString() + ")) order by name");

                                // Clearing and refilling keeps the same ObservableCollection
                                // instance, so existing bindings keep working.
                                ItemTypes.Clear();
                                foreach (var item in itemTypeList)
                                {
                                    ItemTypes.Add(item);
                                }

                                break;

                            default:
                                break;
                        }
                    }
                });
            };
            ItemTypePopup.DataContext = vm;
            ItemTypePopup.ShowDialog();
        }

        /// <summary>
        /// Executes the AddNewLocationCommand and manages UI updates and feedback for adding a new location.
        /// </summary>
        /// <param name="obj">Command parameter (not used in this method).</param>
        private void ExecuteAddNewLocationCommand(object obj)
        {
            locationPopup = new frmAddEditLocation();
            var vm = new LocationViewModel(true);
            vm.IsAddNew = true;
            vm.OnCompleted += (sender, e) =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    locationPopup.Close();
                    if (sender == null)
                    {
                        frmMessageBox frm = new frmMessageBox()
                        {
                            Message = "Process Not Completed Successfully",
                            Title = "Adding New Location",
                            SubmitText = "OK",
                            CancelText = "Cancel"
                        };
                        frm.ShowDialog();
                        return;
                    }
                    else
                    {
                        // Reloads the full location list for the current rig rather than appending
                        // the new one, so the alphabetical order by name is kept. Ids below 0 are
                        // left out.
                        var locations = new ObservableCollection<LocationModel>(SQLite.GetAll<LocationModel>("", "SELECT * FROM location l WHERE l.rigid = " + FetchDataParam.rigId + " AND l.locationid >= 0 ORDER BY l.locationname"));
                        LocationsList.Clear();
                        foreach (var item in locations)
                        {
                            LocationsList.Add(item);
                        }
                    }
                });
            };
            locationPopup.DataContext = vm;
            locationPopup.ShowDialog();
        }
        /// <summary>
        /// Detaches the list and row handlers this view model attached.
        /// </summary>
        public void Dispose()
        {
            if (ItemsCollection == null) return;
            ItemsCollection.CollectionChanged -= ItemsCollection_CollectionChanged;
            foreach (var item in ItemsCollection)
                item.OnFailSelected -= GridItem_OnFailSelected;
        }
        /// <summary>
        /// Handles collection change events for the items collection
        /// </summary>
        /// <param name="sender">The sender of the collection change event</param>
        /// <param name="e">Event arguments containing details of the collection change</param>
        /// <remarks>
        /// This method manages event subscriptions for fail/corrective action:
        /// 1. For new items added to the collection, it subscribes to their OnFailSelected event
        /// 2. For items removed from the collection, it unsubscribes to prevent memory leaks
        /// </remarks>
        private void ItemsCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Items arrive here on Add, Insert and Replace, and leave on Remove and Replace. Reset
            // gives no OldItems, so handlers of cleared items are not detached here.
            if (e.NewItems != null)
            {
                foreach (ItemInspectionDataModel item in e.NewItems)
                {
                    // Removing before adding guarantees a single subscription if the same item
                    // object is added again. Otherwise one Fail selection would raise the popup
                    // twice.
                    item.OnFailSelected -= GridItem_OnFailSelected;
                    item.OnFailSelected += GridItem_OnFailSelected;
                }
            }

            if (e.OldItems != null)
            {
                foreach (ItemInspectionDataModel item in e.OldItems)
                {
                    item.OnFailSelected -= GridItem_OnFailSelected;
                }
            }
        }
        /// <summary>
        /// Opens the corrective action popup for a grid row set to Fail.
        /// </summary>
        private void GridItem_OnFailSelected(object sender, EventArgs e)
        {
            var item = sender as ItemInspectionDataModel;
            if (item == null) return;
            // The flag stops a second popup for the same row while one is open. It is cleared only
            // by the back or save handlers attached below.
            if (item.IsCorrectivePopupOpen) return;

            item.IsCorrectivePopupOpen = true;
            DetailViewModel.OpenCorrectiveActionForItem(item);

            // These handlers attach to whatever CAViewModel exists after
            // OpenCorrectiveActionForItem. They must be added after that call, not before.
            DetailViewModel.CAViewModel.OnBackPressed += (_, __) =>
            {
                item.IsCorrectivePopupOpen = false;
            };

            DetailViewModel.CAViewModel.OnSaved += (_, __) =>
            {
                item.IsCorrectivePopupOpen = false;
            };
        }
        /// <summary>
        /// Same as the grid handler but triggered directly. It only proceeds for rows whose
        /// Condition is exactly "Fail", and it does not check the open flag.
        /// </summary>
        private void OpenCorrectiveActionIfFailed(object selectedItem)
        {
            var item = selectedItem as ItemInspectionDataModel;
            if (item == null) return;
            if (item.Condition != "Fail") return;

            item.IsCorrectivePopupOpen = true;
            DetailViewModel.OpenCorrectiveActionForItem(item);

            // One delegate instance serves both events, so back and save reset the same row.
            EventHandler resetPopupFlag = (_, __) =>
            {
                item.IsCorrectivePopupOpen = false;
            };
            DetailViewModel.CAViewModel.OnBackPressed += resetPopupFlag;
            DetailViewModel.CAViewModel.OnSaved += resetPopupFlag;
        }
        /// <summary>
        /// Opens the corrective action screen for the current item.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <remarks>
        /// Loads the latest existing corrective action of the item (by local id or item id) with its pictures,
        /// or starts a new draft corrective action for the current job, wires up the save, sync and back handlers
        /// and shows the corrective action screen. Errors are shown in a message box.
        /// </remarks>
        public void CurrentItem_OnFailSelected(object sender, EventArgs e)
        {
            try
            {
                CorrectiveActionsModel correctiveAction = null;
                //pending corrective action exists
                if (DetailViewModel.CurrentItem.ItemId == 0 && DetailViewModel.CurrentItem.Id > 0)
                {
                    // ItemId 0 with a local Id above 0 means the item exists only locally, so its
                    // corrective actions are looked up by local id. LastOrDefault takes the last
                    // row the query returns as the current one.
                    correctiveAction = new CorrectiveActions().Get(new CorrectiveActionsModel { LocalItemId = DetailViewModel.CurrentItem.Id }).LastOrDefault();
                }
                else if (DetailViewModel.CurrentItem.ItemId > 0)
                {
                    correctiveAction = new CorrectiveActions().Get(new CorrectiveActionsModel { ItemID = DetailViewModel.CurrentItem.ItemId }).LastOrDefault();
                }

                //get existing
                if (correctiveAction != null)
                {
                    PendingCorrectiveAction = new CorrectiveActionDataModel()
                    {
                        CorActionModel = CommonMethods.CopyTo<CorrectiveActionsModel>(correctiveAction),
                        CorActionPictures = new CorrectiveActionsPictures().Get(new CorrectiveActionsPicturesModel { LocalCarId = correctiveAction.Id })
                    };
                    // A copied existing action is detached from any earlier prompt result before
                    // editing. A new draft gets the same treatment.
                    PendingCorrectiveAction.CorActionModel.InspectionPromptResultId = null;
                }
                //new corrective action
                else
                {
                    PendingCorrectiveAction = new CorrectiveActionDataModel();
                    PendingCorrectiveAction.CorActionModel.JobNo = FetchDataParam.jobNo;
                    PendingCorrectiveAction.CorActionModel.ActiveSince = DateTime.Now;
                    PendingCorrectiveAction.CorActionModel.InspectionPromptResultId = null;
                }

                // Draft mode is on only when no earlier corrective action was found for the item.
                DetailViewModel.CAViewModel = new CorrectiveActionsViewModel()
                {
                    IsDraftMode = correctiveAction == null ? true : false,
                    CurrentModel = PendingCorrectiveAction,
                    ShowItemSelection = false
                };

                //before we used this module from multiple places so we need to unsubscribe first
                DetailViewModel.CAViewModel.OnSaved -= CAViewModel_OnSaved;
                DetailViewModel.CAViewModel.OnSynced -= CAViewModel_OnSynced;
                DetailViewModel.CAViewModel.OnBackPressed -= CAViewModel_OnBackPressed;

                DetailViewModel.CAViewModel.OnSaved += CAViewModel_OnSaved;
                DetailViewModel.CAViewModel.OnSynced += CAViewModel_OnSynced;
                DetailViewModel.CAViewModel.OnBackPressed += CAViewModel_OnBackPressed;
                // This lambda reads the corActionScreen field when the save fires, not when it is
                // attached. It closes whichever screen is current at that moment.
                DetailViewModel.CAViewModel.OnSaved += (_, __) =>
                {
                    corActionScreen.Close();
                };

                DetailViewModel.CAViewModel.CurrentModel.Item = DetailViewModel.CurrentItem.CopyTo<InspectionItemModel>();

                if (DetailViewModel.CAViewModel.CurrentModel.CorActionModel.CriticalityId > 0)
                {
                    var selectSeverity = DetailViewModel.CAViewModel.CriticalityList.FirstOrDefault(x => x.Severity.CriticalityId == DetailViewModel.CAViewModel.CurrentModel.CorActionModel.CriticalityId);
                    if (selectSeverity != null)
                    {
                        DetailViewModel.CAViewModel.SelectSeverity(selectSeverity.Severity);
                    }
                }

                // All four slots get a placeholder first, so an item with fewer than four pictures
                // still shows empty frames. Pictures beyond the fourth are not shown.
                DetailViewModel.CAViewModel.CurrentModel.Pic1 = CommonMethods.GetBitmapImage("", false);
                DetailViewModel.CAViewModel.CurrentModel.Pic2 = CommonMethods.GetBitmapImage("", false);
                DetailViewModel.CAViewModel.CurrentModel.Pic3 = CommonMethods.GetBitmapImage("", false);
                DetailViewModel.CAViewModel.CurrentModel.Pic4 = CommonMethods.GetBitmapImage("", false);

                var carImages = DetailViewModel.CAViewModel.CurrentModel.CorActionPictures;
                if (carImages?.Count > 0) DetailViewModel.CAViewModel.CurrentModel.Pic1 = CommonMethods.GetBitmapImage(carImages[0].PicturePath, false);
                if (carImages?.Count > 1) DetailViewModel.CAViewModel.CurrentModel.Pic2 = CommonMethods.GetBitmapImage(carImages[1].PicturePath, false);
                if (carImages?.Count > 2) DetailViewModel.CAViewModel.CurrentModel.Pic3 = CommonMethods.GetBitmapImage(carImages[2].PicturePath, false);
                if (carImages?.Count > 3) DetailViewModel.CAViewModel.CurrentModel.Pic4 = CommonMethods.GetBitmapImage(carImages[3].PicturePath, false);

                //Show the corrective action screen
                corActionScreen = new frmAddEditCorrectiveAction()
                {
                    DataContext = DetailViewModel.CAViewModel,
                };
                // Modal. Execution stays here until the screen closes.
                corActionScreen.ShowDialog();
            }
            catch (Exception ex)
            {
                var messageBox = new frmMessageBox
                {
                    Message = "An error occurred: " + ex.Message,
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok",
                    CancelText = "Cancel"
                };
                messageBox.ShowDialog();

            }
        }
        /// <summary>
        /// Handles the OnSynced event from the CorrectiveActionsViewModel.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">Event arguments.</param>
        private void CAViewModel_OnSynced(object sender, EventArgs e)
        {
            OnItemSynced?.Invoke(sender, e);
        }
        /// <summary>
        /// Handles the OnSaved event from the CorrectiveActionsViewModel and forwards it to OnItemSaved.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">Event arguments.</param>
        private void CAViewModel_OnSaved(object sender, EventArgs e)
        {
            OnItemSaved?.Invoke(sender, e);
        }
        /// <summary>
        /// Handles the OnBackPressed event from the CorrectiveActionsViewModel.
        /// Closes the current corrective action popup.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">Event arguments.</param>
        private void CAViewModel_OnBackPressed(object sender, EventArgs e)
        {
            // On back, the current item stops opening the popup from the grid and the screen
            // closes. Without a screen this does nothing.
            if (corActionScreen != null)
            {
                _currentItem.OnFailSelected -= GridItem_OnFailSelected;
                corActionScreen.Close();
            }
        }
        /// <summary>
        /// Draws the docket header at absolute positions. PDF coordinates start at the bottom-left,
        /// so y values are page height minus offsets. The sections below each place themselves by
        /// fixed offsets, so calling order does not change their positions.
        /// </summary>
        private void LogoHeader(PdfWriter writer, Document doc, float topMargin)
        {
            PdfPTable header = new PdfPTable(1);
            // WriteSelectedRows needs an absolute TotalWidth. Here it is the page width inside the
            // margins.
            header.TotalWidth = (doc.PageSize.Width - doc.LeftMargin - doc.RightMargin);
            header.DefaultCell.Border = Rectangle.NO_BORDER;

            PdfPCell titleCell = new PdfPCell(new Phrase("Docket Num:12547"));
            titleCell.HorizontalAlignment = Element.ALIGN_RIGHT;
            titleCell.VerticalAlignment = Element.ALIGN_TOP;
            titleCell.Border = Rectangle.NO_BORDER;
            header.AddCell(titleCell);

            // The table's top edge sits topMargin points below the top of the page.
            header.WriteSelectedRows(0, -1, doc.LeftMargin, doc.PageSize.Height - topMargin, writer.DirectContent);

            iTextSharp.text.Image logo = iTextSharp.text.Image.GetInstance("Assets\\docketheader.png");
            float imageWidth = 50f;
            // For a 200 pt wide image on a 595 pt page this gives 200/595*50 ≈ 16.8 percent, so
            // the scaled width is about 33.6 pt. The result grows with the image width.
            float scalePercentage = (logo.Width / doc.PageSize.Width) * imageWidth;
            logo.ScalePercent(scalePercentage);
            logo.Alignment = Element.ALIGN_CENTER;

            // Centres the logo within the header width. For example 36 + (523 - 33.6)/2 ≈ 280.7.
            float x = doc.LeftMargin + (header.TotalWidth - logo.ScaledWidth) / 2;

            // SetAbsolutePosition takes the image's bottom-left corner, so the full scaled height
            // is subtracted to keep its top below the title row.
            float y = doc.PageSize.Height - topMargin - titleCell.Height - logo.ScaledHeight;

            logo.SetAbsolutePosition(x, y);
            doc.Add(logo);


            CreateOrderDateClientSection(writer, doc);
            CreateJobDescriptionSection(writer, doc);

            CreateCommentsBoxSection(writer, doc);

            CreateCommentsSection(writer, doc);
            CreateSignatureSection(writer, doc);

            CreateLocationSection(writer, doc);

        }

        private void CreateOrderDateClientSection(PdfWriter writer, Document doc)
        {
            // Create PdfPTable for the body section with three columns
            PdfPTable bodyTable = new PdfPTable(3);
            // Section top edges are page height minus TopMargin minus a fixed offset minus 20. For
            // an 842 pt page with a 36 pt margin: 721 here, 701 and 681 for the next rows, and 160
            // and 141 for the comments row and the box near the bottom.
            bodyTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin; // Set the total width of the table

            var font = new iTextSharp.text.Font(iTextSharp.text.Font.FontFamily.HELVETICA, 8, iTextSharp.text.Font.NORMAL);

            // Add content to the first cell
            PdfPCell bodyCell1 = new PdfPCell(new iTextSharp.text.Phrase("ORDER NO # :1012", font));
            bodyCell1.HorizontalAlignment = Element.ALIGN_LEFT;
            bodyCell1.Border = Rectangle.BOTTOM_BORDER;
            bodyTable.AddCell(bodyCell1);


            // Add content to the second cell
            PdfPCell bodyCell2 = new PdfPCell(new iTextSharp.text.Phrase("DATE:5/7/2024", font));
            bodyCell2.HorizontalAlignment = Element.ALIGN_CENTER;
            bodyCell2.Border = Rectangle.BOTTOM_BORDER;
            bodyTable.AddCell(bodyCell2);

            // Add content to the third cell
            PdfPCell bodyCell3 = new PdfPCell(new iTextSharp.text.Phrase("CLIENT: Jordan Blake", font));
            bodyCell3.HorizontalAlignment = Element.ALIGN_RIGHT;
            bodyCell3.Border = Rectangle.BOTTOM_BORDER;
            bodyTable.AddCell(bodyCell3);




            // Calculate the y-coordinate for the body section
            float bodyYPos = doc.PageSize.Height - doc.TopMargin - OrderDateClientSectionTop() - 20;

            // Write the body table directly below the header
            bodyTable.WriteSelectedRows(0, -1, doc.LeftMargin, bodyYPos, writer.DirectContent);
        }
        private float OrderDateClientSectionTop()
        {

            return 65; // Adjust height as needed
        }
        private void CreateJobDescriptionSection(PdfWriter writer, Document doc)
        {
            // Create PdfPTable for the body section with two columns
            PdfPTable bodyTable = new PdfPTable(2);
            bodyTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin; // Set the total width of the table
            bodyTable.DefaultCell.Border = Rectangle.NO_BORDER;

            var font = new iTextSharp.text.Font(iTextSharp.text.Font.FontFamily.HELVETICA, 8, iTextSharp.text.Font.NORMAL);

            // Add content to the first cell
            PdfPCell bodyCell1 = new PdfPCell(new iTextSharp.text.Phrase("JOB DESCRIPTION: AABB", font));
            bodyCell1.HorizontalAlignment = Element.ALIGN_LEFT;
            bodyCell1.Border = Rectangle.BOTTOM_BORDER;
            bodyTable.AddCell(bodyCell1);


            // Add content to the second cell
            PdfPCell bodyCell2 = new PdfPCell(new iTextSharp.text.Phrase(""));
            bodyCell2.HorizontalAlignment = Element.ALIGN_RIGHT;
            bodyCell2.Border = Rectangle.BOTTOM_BORDER;
            bodyTable.AddCell(bodyCell2);


            // Calculate the y-coordinate for the body section
            float bodyYPos = doc.PageSize.Height - doc.TopMargin - JobDescriptionSectionTop() - 20;

            // Write the body table directly below the header
            bodyTable.WriteSelectedRows(0, -1, doc.LeftMargin, bodyYPos, writer.DirectContent);
        }

        private float JobDescriptionSectionTop()
        {
            return 85; // Adjust height as needed
        }
        private void CreateLocationSection(PdfWriter writer, Document doc)
        {
            // Create PdfPTable for the body section with two columns
            PdfPTable bodyTable = new PdfPTable(2);
            bodyTable.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin; // Set the total width of the table
            bodyTable.DefaultCell.Border = Rectangle.NO_BORDER;

            var font = new iTextSharp.text.Font(iTextSharp.text.Font.FontFamily.HELVETICA, 8, iTextSharp.text.Font.NORMAL);

            // Add content to the first cell
            PdfPCell bodyCell1 = new PdfPCell(new iTextSharp.text.Phrase("LOCATION: LAHORE", font));
            bodyCell1.HorizontalAlignment = Element.ALIGN_LEFT;
            bodyCell1.Border = Rectangle.BOTTOM_BORDER;
            bodyTable.AddCell(bodyCell1);


            // Add content to the second cell
            PdfPCell bodyCell2 = new PdfPCell(new iTextSharp.text.Phrase(""));
            bodyCell2.HorizontalAlignment = Element.ALIGN_RIGHT;
            bodyCell2.Border = Rectangle.BOTTOM_BORDER;
            bodyTable.AddCell(bodyCell2);


            // Calculate the y-coordinate for the body section
            float bodyYPos = doc.PageSize.Height - doc.TopMargin - LocationSectionTop() - 20;

            // Write the body table directly below the header
            bodyTable.WriteSelectedRows(0, -1, doc.LeftMargin, bodyYPos, writer.DirectContent);
        }

        private float LocationSectionTop()
        {
            return 105; // Adjust height as needed
        }
        private void CreateCommentsBoxSection(PdfWriter writer, Document doc)
        {
            //Table 4


            float bodyYPos1 = doc.PageSize.Height - doc.TopMargin - CommentsBoxSectionTop() - 20;

            // Create a table with one cell that spans the entire page width
            PdfPTable table1 = new PdfPTable(1);
            // For absolute writing the TotalWidth set below decides the width; WidthPercentage
            // applies only when the table is added to the document flow.
            table1.WidthPercentage = 100;

            // Create a cell with a fixed height
            PdfPCell cell1 = new PdfPCell();
            // The box is a fixed 30 pt tall whatever its content. Its 645 offset places it just
            // under the comments row at 626.
            cell1.FixedHeight = 30f; // Set the fixed height of 30 points
            cell1.AddElement(new Phrase("")); // Optional: Add content if needed

            // Add the cell to the table
            table1.AddCell(cell1);

            // Set the total width of the table to the page width
            table1.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;

            // Write the table to the specified position
            table1.WriteSelectedRows(0, -1, doc.LeftMargin, bodyYPos1, writer.DirectContent);




        }

        private float CommentsBoxSectionTop()
        {
            return 645; // Adjust height as needed
        }
        private void CreateCommentsSection(PdfWriter writer, Document doc)
        {
            // Create a table with two columns for the second body section
            PdfPTable table2 = new PdfPTable(2);
            table2.TotalWidth = doc.PageSize.Width - doc.LeftMargin - doc.RightMargin;
            table2.DefaultCell.Border = Rectangle.NO_BORDER;

            // Add the "comments" cell
            PdfPCell bodyCell3 = new PdfPCell(new iTextSharp.text.Phrase("COMMENTS:")) ;
            bodyCell3.Border = Rectangle.NO_BORDER;
            bodyCell3.HorizontalAlignment = Element.ALIGN_LEFT;
            table2.AddCell(bodyCell3);

            // Add an empty cell for alignment purposes
            PdfPCell bodyCell4 = new PdfPCell(new Phrase(""));
            bodyCell4.Border = Rectangle.NO_BORDER;
            bodyCell4.HorizontalAlignment = Element.ALIGN_RIGHT;
            table2.AddCell(bodyCell4);

            // Calculate the y-coordinate for the second body section
            float bodyYPos2 = doc.PageSize.Height - doc.TopMargin - CommentsSectionTop() - 20; // Position below the first body section

            // Write the second table to the PDF below the first table
            table2.WriteSelectedRows(0, -1, doc.LeftMargin, bodyYPos2, writer.DirectContent);
        }
        private float CommentsSectionTop()
        {
            return 626; // Adjust height as needed
        }
    }
}
