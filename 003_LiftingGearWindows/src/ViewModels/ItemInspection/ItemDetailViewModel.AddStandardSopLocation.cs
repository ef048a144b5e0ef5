/*
 * Opens modal dialogs that add standards, SOPs, locations and inspection units, and reloads the
 * lists that depend on them when each dialog's view model raises OnCompleted. For a new standard,
 * the item type handed to the dialog comes from a visible combo near the pointer or keyboard
 * focus, then from the selections tied to CurrentCategory, then from any selected item type. Each
 * completion handler closes the popup held in a field and reloads lists, and the standard, SOP and
 * location handlers do this through the application dispatcher. CurrentCategory is shared state:
 * the category-0 branches can switch it to the first selected category, and the reload switches
 * that run after saving then follow the new value. Handlers are attached before ShowDialog because
 * ShowDialog blocks until the window closes.
 */
using Ookii.Dialogs.Wpf;
using System.Diagnostics;
using LiveCharts.Wpf;
using System.Data.Common;
using De.TorstenMandelkow.MetroChart;
using System; // Added for EventArgs
using System.Windows;
using System.Windows.Input; // Added for Mouse and Keyboard
using System.Windows.Media; // Added for VisualTreeHelper
using System.Windows.Controls; // Added for UserControl

using System.Windows.Media.TextFormatting;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using iTextSharp.text.pdf;
using System.ComponentModel;
using LiveCharts;
using DORVERIX.Entities;
using Zentanor.RennoVo.SQLiteManager;

/*Language -> Namespace -> Class -> Variables -> Properties : Automatic -> Properties : Manual -> Constructor -> External Event Handlers 
-> Commands-> Command Callbacks -> Methods */

namespace LiftingGear_Windows.ViewModels.ItemInspection
{
    public partial class ItemDetailViewModel : BaseViewModel
    {
        #region "Command Methods"
        /// <summary>
        /// The lambda captures the standardPopup field, not a local, so it closes whichever window
        /// the field holds when OnCompleted fires.
        /// </summary>
        private void ExecuteAddNewStandardTypeCommand(object obj)
        {
            standardPopup = new Views.frmAddUpdateStandards();
            // A valid item type on a visible combo near the pointer wins, and the category-based
            // choice is used only when that search finds nothing.
            ItemTypeModel itemTypeForPopup = ItemTypeFromVisibleCombo() ?? SelectedItemTypeForStandardPopup();
            StandardsViewModel _standardViewModel = new StandardsViewModel(itemTypeForPopup);
            // LoadAnomalyStandardsAndSOPs runs before SetStandardsList, so in category 1037 the
            // full StandardsAnomalyVisual list it loads is replaced by the filtered list whenever
            // SelectedItemType is not null.
            _standardViewModel.OnCompleted += (s, e) =>
            {
                // All CloseDialog/SetStandardsList must run on the UI thread
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    standardPopup.Close();
                    LoadAnomalyStandardsAndSOPs();
                    SetStandardsList();
                });
            };
            standardPopup.DataContext = _standardViewModel;
            standardPopup.ShowDialog();
        }

        /// <summary>
        /// Starts from the element under the mouse, or from the keyboard focus when nothing is
        /// under the mouse, and returns null when neither exists.
        /// </summary>
        private ItemTypeModel ItemTypeFromVisibleCombo()
        {
            DependencyObject focused = Mouse.DirectlyOver as DependencyObject
                ?? Keyboard.FocusedElement as DependencyObject;

            if (focused == null)
                return null;

            DependencyObject current = focused;
            // Stops at the nearest UserControl ancestor, so the search covers only the controls
            // inside that one enclosing control.
            while (current != null && !(current is UserControl))
                current = VisualTreeHelper.GetParent(current);

            // With no UserControl ancestor, the search starts at the starting element itself and
            // covers only its descendants.
            if (current == null)
                current = focused;

            ItemTypeModel found = null;
            ReadVisibleItemType(current, ref found);
            return found;
        }

        /// <summary>
        /// Depth-first search in child order that keeps the first match in the shared ref
        /// parameter. The children of every element are searched, including those of hidden combos
        /// and of combos without a valid selection.
        /// </summary>
        private static void ReadVisibleItemType(DependencyObject parent, ref ItemTypeModel found)
        {
            // A result already found ends the search, so outer recursion levels stop as soon as
            // any inner level sets found.
            if (found != null || parent == null)
                return;

            int count;
            // If the child count cannot be read, for example on an element that is not a visual,
            // this branch is skipped instead of ending the whole lookup.
            try { count = VisualTreeHelper.GetChildrenCount(parent); }
            catch { return; }

            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                if (child is LiftingGear_Windows.UserControls.CustomControls.ZentanorCombo)
                {
                    LiftingGear_Windows.UserControls.CustomControls.ZentanorCombo combo =
                        (LiftingGear_Windows.UserControls.CustomControls.ZentanorCombo)child;

                    if (combo.IsVisible)
                    {
                        ItemTypeModel t = combo.MySelectedItem as ItemTypeModel;
                        // An item type counts as selected only if ItemTypeID or Id is positive. A
                        // placeholder with both at zero is skipped.
                        if (t != null && (t.ItemTypeID > 0 || t.Id > 0))
                        {
                            found = t;
                            return;
                        }
                    }
                }

                ReadVisibleItemType(child, ref found);
                // Without this check the loop would go on to the remaining siblings after a deeper
                // level had already found a match.
                if (found != null)
                    return;
            }
        }

        /// <summary>
        /// Chooses the item type for the standard dialog from CurrentCategory. Category 0 returns
        /// SelectedItemType unchecked, so it may be null or have no positive id.
        /// </summary>
        private ItemTypeModel SelectedItemTypeForStandardPopup()
        {
            if (CurrentCategory == 0)
            {
                ItemTypeModel general = SelectedItemType;
                // This switch happens before the dialog opens and stays whether or not the dialog
                // completes, so the reload in the completion handler refreshes the first selected
                // category's list.
                if (SelectedCategories != null && SelectedCategories.Count > 0)
                    CurrentCategory = SelectedCategories.FirstOrDefault().CategoryId;
                return general;
            }

            switch (CurrentCategory)
            {
                // Each case prefers the category's selected type and otherwise looks up the
                // current item's ItemType in that category's list. Example: SelectedItemTypeMPI is
                // null and CurrentMpiItem.ItemType is 7, so the entry with ItemTypeID 7 in
                // ItemTypesMPI is returned.
                case (int)ItemCategoryType.TestAndVisual: // Test & Visual
                    return FirstSelected(
                        SelectedItemTypeTestVisual,
                        ItemTypeFromId(CurrentTestVisualItem == null ? 0 : CurrentTestVisualItem.ItemType, ItemTypesTestVisual));
                case (int)ItemCategoryType.MagneticParticle: // MPI
                    return FirstSelected(
                        SelectedItemTypeMPI,
                        ItemTypeFromId(CurrentMpiItem == null ? 0 : CurrentMpiItem.ItemType, ItemTypesMPI));
                case (int)ItemCategoryType.DyePenetrant: // Dye Pen
                    return FirstSelected(
                        SelectedItemTypeDyePen,
                        ItemTypeFromId(CurrentDyePenItem == null ? 0 : CurrentDyePenItem.ItemType, ItemTypesDyePen));
                case (int)ItemCategoryType.Visual: // Visual
                    return FirstSelected(
                        SelectedVisualItemType,
                        ItemTypeFromId(CurrentVisualItem == null ? 0 : CurrentVisualItem.ItemType, ItemTypesVisual));
                case (int)ItemCategoryType.ElectromagneticConductivity: // Eddy Current
                    return FirstSelected(
                        SelectedItemTypeEddyCurrent,
                        ItemTypeFromId(CurrentEddyItem == null ? 0 : CurrentEddyItem.ItemType, ItemTypesEddyCurrent));
                case (int)ItemCategoryType.Quarantine: // Quarantine
                    return FirstSelected(
                        SelectedItemTypeQuarantine,
                        ItemTypeFromId(CurrentQuarantineItem == null ? 0 : CurrentQuarantineItem.ItemType, ItemTypesQuarantine));
                case (int)ItemCategoryType.Rejected: // Rejected
                    return FirstSelected(
                        SelectedItemTypeRejected,
                        ItemTypeFromId(CurrentRejectedItem == null ? 0 : CurrentRejectedItem.ItemType, ItemTypesRejected));
                case (int)ItemCategoryType.UltraSonic: // UltraSonic
                    return FirstSelected(
                        SelectedUltraSonicItemType,
                        ItemTypeFromId(CurrentUltraSonicItem == null ? 0 : CurrentUltraSonicItem.ItemType, ItemTypesUltraSonic));
                // Container shares SelectedItemType with the general case but looks up the current
                // item's type in _itemTypes.
                case 1051: // Container
                    return FirstSelected(
                        SelectedItemType,
                        ItemTypeFromId(CurrentItem == null ? 0 : CurrentItem.ItemType, _itemTypes));
                case (int)ItemCategoryType.UltraReport: // Ultra Report
                    return FirstSelected(
                        SelectedItemTypeUltraReport,
                        ItemTypeFromId(CurrentUltraReport == null ? 0 : CurrentUltraReport.ItemType, ItemTypesUltraReport));
                case (int)ItemCategoryType.UltraThickness: // Ultra Thick
                    return FirstSelected(
                        SelectedItemTypeUltraThick,
                        ItemTypeFromId(CurrentUltrThickItem == null ? 0 : CurrentUltrThickItem.ItemType, ItemTypesUltraThick));
                // AnomalyVisual and Rope Access share one branch, which looks up the current
                // item's type in ItemTypes.
                case 1037: // AnomalyVisual
                case (int)ItemCategoryType.RopeAccess: // Rope Access
                    return FirstSelected(
                        SelectedItemType,
                        ItemTypeFromId(CurrentItem == null ? 0 : CurrentItem.ItemType, ItemTypes));
                default:
                    // SelectedItemType is tried first here, ahead of the category order that
                    // AnySelectedItemType uses.
                    return FirstSelected(SelectedItemType, AnySelectedItemType());
            }
        }

        /// <summary>
        /// Returns the first option with a positive ItemTypeID or Id. If there is none, or the
        /// array is null, it falls back to AnySelectedItemType, which can return null.
        /// </summary>
        private ItemTypeModel FirstSelected(params ItemTypeModel[] options)
        {
            if (options != null)
            {
                foreach (ItemTypeModel item in options)
                {
                    if (item != null && (item.ItemTypeID > 0 || item.Id > 0))
                        return item;
                }
            }

            return AnySelectedItemType();
        }

        /// <summary>
        /// Fixed priority order: when both SelectedItemTypeMPI and SelectedItemType are valid, the
        /// MPI selection is returned because it comes earlier in the array.
        /// </summary>
        private ItemTypeModel AnySelectedItemType()
        {
            ItemTypeModel[] all = new ItemTypeModel[]
            {
                SelectedUltraSonicItemType,
                SelectedItemTypeUltraThick,
                SelectedItemTypeUltraReport,
                SelectedItemTypeTestVisual,
                SelectedItemTypeMPI,
                SelectedItemTypeDyePen,
                SelectedVisualItemType,
                SelectedItemTypeEddyCurrent,
                SelectedItemTypeQuarantine,
                SelectedItemTypeRejected,
                SelectedItemTypeAnomalyVisual,
                SelectedItemType
            };

            foreach (ItemTypeModel item in all)
            {
                if (item != null && (item.ItemTypeID > 0 || item.Id > 0))
                    return item;
            }

            return null;
        }

        /// <summary>
        /// Matches on ItemTypeID only, never on Id. An id of zero or less, or a null list, returns
        /// null without scanning, and a list with no match returns null through FirstOrDefault.
        /// </summary>
        private static ItemTypeModel ItemTypeFromId(int itemTypeId, System.Collections.Generic.IEnumerable<ItemTypeModel> list)
        {
            if (itemTypeId <= 0 || list == null)
                return null;

            return list.FirstOrDefault(x => x.ItemTypeID == itemTypeId);
        }

        /// <summary>
        /// Only category 0 and Test &amp; Visual pick an item type. Any other category passes the
        /// empty model created below.
        /// </summary>
        private void ExecuteAddNewSOPCommand(object obj)
        {
            sopPopup = new Views.frmAddNewSOP();
            ItemTypeModel itemType = new ItemTypeModel();
            switch (CurrentCategory)
            {
                case 0: // General
                    itemType = SelectedItemType;
                    // When a category is selected, the switch makes the reload after
                    // saving use that category.
                    if (SelectedCategories != null && SelectedCategories.Count > 0)
                        CurrentCategory = SelectedCategories.FirstOrDefault().CategoryId;
                    break;
                case (int)ItemCategoryType.TestAndVisual: // Test & Visual 
                    // When the current item has no ItemType, a new model is built with the item's
                    // own Id as ItemTypeID. The lookup branch yields null if the list has no
                    // match.
                    itemType = CurrentTestVisualItem.ItemType != 0 ?
                           ItemTypesTestVisual.FirstOrDefault(x => x.ItemTypeID == CurrentTestVisualItem.ItemType) :
                            new ItemTypeModel { ItemTypeID = CurrentTestVisualItem.Id }; ;
                    break;
            }
            SOPViewModel _SOPViewModel = new SOPViewModel(itemType, Models.FetchDataParam.jobNo.ToString());
            // LoadAnomalyStandardsAndSOPs first sets SOPs to every SOP. SetSOPList narrows it
            // again only in Test & Visual, so in other categories SOPs stays the full list.
            _SOPViewModel.OnCompleted += (s, e) =>
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    sopPopup.Close();
                    LoadAnomalyStandardsAndSOPs();
                    SetSOPList();
                });
            };
            sopPopup.DataContext = _SOPViewModel;
            sopPopup.ShowDialog();
        }

        /// <summary>
        /// The general Standards list is reloaded whenever SelectedItemType has a positive
        /// ItemTypeID, whatever the category. After that, only the current category's list is
        /// refreshed. Category 0 and unlisted categories refresh nothing more, nor do the cases
        /// that read SelectedItemType while it is null.
        /// </summary>
        private void SetStandardsList()
        {
            if (SelectedItemType != null && SelectedItemType.ItemTypeID > 0)
            {
                // The guard needs ItemTypeID > 0, so this query always filters by ItemTypeID and
                // the Id branch of the ternary is not taken here.
                Standards = (from li in new DAL.Standards().Get(new StandardModel { ItemtypeID = SelectedItemType.ItemTypeID != 0 ? SelectedItemType.ItemTypeID : SelectedItemType.Id })
                             orderby li.CreatedOn descending 
                             select li).ToList();
            }
            switch (CurrentCategory)
            {
                case (int)ItemCategoryType.TestAndVisual: // Test & Visual
                    // Two identical queries fill two separate list instances, so changing one list
                    // does not change the other.
                    _allStandardsListTestVisual = (from li in new DAL.Standards().Get(new StandardModel { ItemtypeID = SelectedItemTypeTestVisual.ItemTypeID != 0 ? SelectedItemTypeTestVisual.ItemTypeID : SelectedItemTypeTestVisual.Id })
                                                   orderby li.CreatedOn descending 
                                                   select li).ToList();
                    StandardsTestVisual = (from li in new DAL.Standards().Get(new StandardModel { ItemtypeID = SelectedItemTypeTestVisual.ItemTypeID != 0 ? SelectedItemTypeTestVisual.ItemTypeID : SelectedItemTypeTestVisual.Id })
                                           orderby li.CreatedOn descending
                                           select li).ToList();
                    break;
                case (int)ItemCategoryType.MagneticParticle: // MPI
                    // Where ItemTypeID is 0, the selected type's Id is used as the filter instead.
                    // Example: ItemTypeID 0 and Id 12 query standards with ItemtypeID 12.
                    StandardsMPI = (from li in new DAL.Standards().Get(new StandardModel { ItemtypeID = SelectedItemTypeMPI.ItemTypeID != 0 ? SelectedItemTypeMPI.ItemTypeID : SelectedItemTypeMPI.Id })
                                    orderby li.CreatedOn descending
                                    select li).ToList();
                    break;
                case (int)ItemCategoryType.DyePenetrant: // Dye Pen
                    StandardsDyePen = (from li in new DAL.Standards().Get(new StandardModel { ItemtypeID = SelectedItemTypeDyePen.ItemTypeID != 0 ? SelectedItemTypeDyePen.ItemTypeID : SelectedItemTypeDyePen.Id })
                                       orderby li.CreatedOn descending
                                       select li).ToList();
                    break;
                case (int)ItemCategoryType.Visual: // Visual
                    StandardsVisual = (from li in new DAL.Standards().Get(new StandardModel { ItemtypeID = SelectedVisualItemType.ItemTypeID != 0 ? SelectedVisualItemType.ItemTypeID : SelectedVisualItemType.Id })
                                       orderby li.CreatedOn descending       
                                       select li).ToList();
                    break;
                case (int)ItemCategoryType.UltraSonic: // UltraSonic
                    StandardsUltraSonic = (from li in new DAL.Standards().Get(new StandardModel { ItemtypeID = SelectedUltraSonicItemType.ItemTypeID != 0 ? SelectedUltraSonicItemType.ItemTypeID : SelectedUltraSonicItemType.Id })
                                           orderby li.CreatedOn descending
                                           select li).ToList();
                    break;
                case 1051: // Container
                    // The null check skips the refresh and leaves StandardsContainer as it was.
                    if (SelectedItemType == null)
                        break;
                    StandardsContainer = (from li in new DAL.Standards().Get(new StandardModel { ItemtypeID = SelectedItemType.ItemTypeID != 0 ? SelectedItemType.ItemTypeID : SelectedItemType.Id })
                                          orderby li.CreatedOn descending
                                          select li).ToList();
                    break;

                case (int)ItemCategoryType.UltraReport: // Ultra Report
                    StandardsUltraReport = (from li in new DAL.Standards().Get(new StandardModel { ItemtypeID = SelectedItemTypeUltraReport.ItemTypeID != 0 ? SelectedItemTypeUltraReport.ItemTypeID : SelectedItemTypeUltraReport.Id })
                                            orderby li.CreatedOn descending
                                            select li).ToList();
                    break;

                case (int)ItemCategoryType.UltraThickness: // Ultra Thick
                    StandardsUltraThick = (from li in new DAL.Standards().Get(new StandardModel { ItemtypeID = SelectedItemTypeUltraThick.ItemTypeID != 0 ? SelectedItemTypeUltraThick.ItemTypeID : SelectedItemTypeUltraThick.Id })
                                           orderby li.CreatedOn descending
                                           select li).ToList();
                    break;
                case (int)ItemCategoryType.ElectromagneticConductivity: // Eddy Current
                    StandardsEddyCurrent = (from li in new DAL.Standards().Get(new StandardModel { ItemtypeID = SelectedItemTypeEddyCurrent.ItemTypeID != 0 ? SelectedItemTypeEddyCurrent.ItemTypeID : SelectedItemTypeEddyCurrent.Id })
                                            orderby li.CreatedOn descending
                                            select li).ToList();
                    break;
                case (int)ItemCategoryType.Quarantine: // Quarantine
                    StandardsQuarantine = (from li in new DAL.Standards().Get(new StandardModel { ItemtypeID = SelectedItemTypeQuarantine.ItemTypeID != 0 ? SelectedItemTypeQuarantine.ItemTypeID : SelectedItemTypeQuarantine.Id })
                                           orderby li.CreatedOn descending
                                           select li).ToList();
                    break;
                case (int)ItemCategoryType.Rejected: // Rejected
                    StandardsRejected = (from li in new DAL.Standards().Get(new StandardModel { ItemtypeID = SelectedItemTypeRejected.ItemTypeID != 0 ? SelectedItemTypeRejected.ItemTypeID : SelectedItemTypeRejected.Id })
                                         orderby li.CreatedOn descending
                                         select li).ToList();
                    break;
                

                case 1037: // AnomalyVisual
                    // Without a selected type the AnomalyVisual list keeps whatever
                    // LoadAnomalyStandardsAndSOPs loaded.
                    if (SelectedItemType == null)
                        break;
                    StandardsAnomalyVisual = (from li in new DAL.Standards().Get(new StandardModel { ItemtypeID = SelectedItemType.ItemTypeID != 0 ? SelectedItemType.ItemTypeID : SelectedItemType.Id })
                                              orderby li.CreatedOn descending
                                              select li).ToList();
                    break;
                case (int)ItemCategoryType.RopeAccess: // Rope Access
                    if (SelectedItemType == null)
                        break;
                    StandardsRopeAccess = (from li in new DAL.Standards().Get(new StandardModel { ItemtypeID = SelectedItemType.ItemTypeID != 0 ? SelectedItemType.ItemTypeID : SelectedItemType.Id })
                                           orderby li.CreatedOn descending
                                           select li).ToList();
                    break;

            }
        }

        /// <summary>
        /// Refreshes SOPs only for Test &amp; Visual, filtered by the selected type's ItemTypeID,
        /// or its Id when ItemTypeID is 0, and sorted newest first. Every other category leaves
        /// SOPs untouched.
        /// </summary>
        private void SetSOPList()
        {
            switch (CurrentCategory)
            {
                case (int)ItemCategoryType.TestAndVisual: // Test & Visual 
                    SOPs = (from li in new DAL.SOPDAL().Get(new SOPModel { ItemtypeId = SelectedItemTypeTestVisual.ItemTypeID != 0 ? SelectedItemTypeTestVisual.ItemTypeID : SelectedItemTypeTestVisual.Id })
                            orderby li.CreatedOn descending                            
                            select li).ToList();
                    break;
            }
        }

        /// <summary>
        /// The anomaly forms' Standard and SOP combos: every stored standard and SOP, newest first.
        /// Those forms set the item's own type, not a selected type that SetStandardsList and
        /// SetSOPList filter by.
        /// </summary>
        public void LoadAnomalyStandardsAndSOPs()
        {
            StandardsAnomalyVisual = new DAL.Standards().Get(null).OrderByDescending(x => x.CreatedOn).ToList();
            // SOPs is the same property SetSOPList narrows later, so callers that run both end
            // with the filtered list only in Test & Visual.
            SOPs = new DAL.SOPDAL().Get(null).OrderByDescending(x => x.CreatedOn).ToList();
        }

        private void ExecuteAddNewLocationCommand(object obj)
        {
            locationPopup = new Views.frmAddEditLocation();
            // The dialog's view model is built for adding (constructor flag and IsAddNew), and its
            // completion result drives the reload below.
            LocationViewModel objLoc_ViewModel = new LocationViewModel(true);
            objLoc_ViewModel.IsAddNew = true;
            objLoc_ViewModel.OnCompleted += (sender, e) => 
            {
                //Dispatcher must be used for criss-cross thread calls
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    locationPopup.Close();
                    // The popup is closed before this check, so it closes on both outcomes. A null
                    // sender is treated as failure: a message box appears and LocationsList is not
                    // reloaded.
                    if(sender ==  null)
                    {
                        new Views.frmMessageBox { Message = "Process Not Completed Successfully", Title = "Adding New Location", SubmitText = "OK", CancelText = "Cancel" }.ShowDialog();
                        return;
                    }

                     // The query is the one ReloadLocations uses: locations of the current rig
                     // with locationid of zero or more, sorted by name. The collection instance is
                     // replaced rather than edited.
                     LocationsList = new ObservableCollection<LocationModel>(SQLite.GetAll<LocationModel>(
                        string.Empty, "SELECT * FROM location l WHERE l.rigid = " + Models.FetchDataParam.rigId + " AND l.locationid >= 0 ORDER BY l.locationname"));
                });
            };
            locationPopup.DataContext = objLoc_ViewModel;
            locationPopup.ShowDialog();
        }

        /// <summary>
        /// Reload the locations to be visible in the drop down list.
        /// </summary>
        public void ReloadLocations()
        {
            LocationsList = new ObservableCollection<LocationModel>(SQLite.GetAll<LocationModel>(
                        string.Empty,"SELECT * FROM location l WHERE l.rigid = " + Models.FetchDataParam.rigId +  " AND l.locationid >= 0 ORDER BY l.locationname"));

            // The default view is fetched after reassignment, so Refresh acts on the new
            // collection's view rather than the old one's.
            ICollectionView view = CollectionViewSource.GetDefaultView(LocationsList);
            if (view == null)
                return;

            view.Refresh();
        }

        private void ExecuteInsepctionUnitAddCommand(object obj)
        {
            unitDialog = new Views.frmInspectionUnitAddDialog();
            InspectionUnitViewModel _standardViewModel = new InspectionUnitViewModel();
            // The unit dialog is tied to the first selected category only, whatever others are
            // selected.
            _standardViewModel.SelectedCategory = SelectedCategories.FirstOrDefault();

            // On a new view model the removal finds nothing, so the pair leaves exactly one
            // subscription to this handler.
            _standardViewModel.OnCompleted -= UnitViewModel_OnCompleted;
            _standardViewModel.OnCompleted += UnitViewModel_OnCompleted;
            unitDialog.DataContext = _standardViewModel;
            unitDialog.ShowDialog();
        }

        /// <summary>
        /// Runs after a unit is saved. The modal success message blocks until dismissed, then one
        /// open unit dialog is closed and the current category's unit list is reloaded.
        /// </summary>
        private void UnitViewModel_OnCompleted(object sender, EventArgs e)
        {
            // The sender is cast directly, so any other sender type raises an InvalidCastException
            // before the message appears.
            InspectionUnitModel model = (InspectionUnitModel)sender;
            new Views.frmMessageBox { Message = "Unit saved successfully!", BoxTitle = "Inspection Management System", SubmitText = "Ok"}.ShowDialog();

            // The else-if chain closes only the first visible dialog, checked in this order: UFI,
            // Eddy Current, then the general unit dialog.
            if (unitDialogUFI != null && unitDialogUFI.IsVisible)
                unitDialogUFI.Close();
            else if (unitDialogEddyCurrent != null && unitDialogEddyCurrent.IsVisible)
                unitDialogEddyCurrent.Close();
            else if (unitDialog != null && unitDialog.IsVisible)
                unitDialog.Close();
            // New DAL and comparer instances are assigned to the fields before any list is fetched
            // again.
            inspectionUnit = new LiftingGear_Windows.DAL.InspectionUnit();
            comparer = new Classes.CustomUnitComparer();

            // Categories not listed here, such as Ultra Report, Ultra Thick, Container and
            // AnomalyVisual, get no unit list refresh.
            switch (CurrentCategory)
            {
                case (int)ItemCategoryType.TestAndVisual: // Test & Visual
                    InspectionUnitsTestVisual = FetchLatestValue(CurrentCategory);
                    break;
                case (int)ItemCategoryType.MagneticParticle: // MPI
                    InspectionUnitsMPI = FetchLatestValue(CurrentCategory);
                    break;
                case (int)ItemCategoryType.DyePenetrant: // Dye Pen
                    InspectionUnitsDyePen = FetchLatestValue(CurrentCategory);
                    break;
                case (int)ItemCategoryType.Visual: // Visual
                    InspectionUnitsVisual = FetchLatestValue(CurrentCategory);
                    break;
                case (int)ItemCategoryType.UltraSonic: // UltraSonic
                    InspectionUnitsUltraSonic = FetchLatestValue(CurrentCategory);
                    break;
                case (int)ItemCategoryType.ElectromagneticConductivity: // Eddy Current
                    InspectionUnitsEddyCurrent = FetchLatestValue(CurrentCategory);
                    break;
                case (int)ItemCategoryType.Quarantine: // Quarantine
                    InspectionUnitsQuarantine = FetchLatestValue(CurrentCategory);
                    break;
                case (int)ItemCategoryType.Rejected: // Rejected
                    InspectionUnitsRejected = FetchLatestValue(CurrentCategory);
                    break;
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Null, empty or whitespace input returns an empty string. Otherwise the serial is
        /// lowercased, its ends trimmed, and every space removed. Example: " AB 12 c " becomes
        /// "ab12c". Tabs inside the value are kept.
        /// </summary>
        private string NormalizeSerial(string serialNo)
        {
            if (string.IsNullOrWhiteSpace(serialNo)) return string.Empty;
            return serialNo.ToLower().Trim().Replace(" ", "");
        }

        #endregion
    }
}
