/*
 * Part of the item detail view model that opens modal popups for adding item types, manufacturers
 * and suspect areas, then reloads the matching lookup lists from the local SQLite database. Each
 * command creates its popup window, attaches a handler to the popup view model's OnCompleted
 * event, sets that view model as the DataContext and calls ShowDialog, which blocks until the
 * window closes. The completion handlers run on the UI dispatcher, close the popup and replace one
 * or more bound collections. CurrentCategory decides which of the many per-category item type and
 * manufacturer collections is read or replaced. The manufacturer command resolves its item type in
 * up to three stages: the current category's record, then the current selection, then the loaded
 * lists through CompleteManufacturerItemType.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Views;
using LiftingGear_Windows.Views.Popups;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http.Headers;
using System.Windows;
using System.Windows.Data;
using Zentanor.RennoVo;
using System.Data;
using System.Diagnostics;
using System.Windows.Media;
using System.Data.SQLite;
using Zentanor.RennoVo.SQLiteManager;
using System.Net.Http;
using System.Diagnostics.Eventing.Reader;
using System.Runtime.CompilerServices;
namespace LiftingGear_Windows.ViewModels.ItemInspection
{
    public partial class ItemDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// ExecuteAddNewItemTypeCommand : This command opens a new window to add a new item type.
        /// </summary>
        private void ExecuteAddNewItemTypeCommand(object obj)
        {
            // crntCat stays 0 when no category is selected, so the Where filter below only matches
            // a category whose id is 0; otherwise FirstOrDefault hands the view model null.
            var crntCat = 0;
            if (SelectedCategories != null && SelectedCategories.Count > 0)
            {
                // Only the first selected category seeds the new item type, even when several
                // categories are selected.
                var selectedCat = SelectedCategories.FirstOrDefault();
                crntCat = selectedCat.CategoryId;
            }
            ItemTypePopup = new frmAddEditItemType();
            // The lookup by crntCat finds the same first category again, so the popup starts tied
            // to that category.
            var itemTypeVm = new ItemTypeViewModel(SelectedCategories.Where(x => x.CategoryId == crntCat).FirstOrDefault());
            // Both the popup view model's current model and its popup item type are flagged new,
            // so the popup treats the record as an addition rather than an edit.
            itemTypeVm.CurrentModel.IsNew = true;
            itemTypeVm.PopupModel.ItemType.IsNew = true;
            // A null sender in this handler counts as a failed save: it shows a message and
            // reloads nothing.
            itemTypeVm.OnCompleted += (sender, e) =>
            {
                // Invoke runs the body synchronously on the UI thread. Closing the window and
                // replacing bound collections must happen there, whichever thread raises
                // OnCompleted.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    // The popup closes first in both branches, before any message box or reload.
                    ItemTypePopup.Close();
                    if (sender == null)
                    {
                        frmMessageBox box = new frmMessageBox()
                        {
                            Message = "Process Not Completed Successfully",
                            Title = "Adding New ItemType",
                            SubmitText = "OK",
                            CancelText = "Cancel"
                        };
                        box.ShowDialog();

                    }
                    else
                    {
                        // Comma-joined ids of every selected category, for example categories 3
                        // and 7 give "3,7". Only case 0 uses it as built, because the
                        // TestAndVisual case overwrites it.
                        var selectedCategoriesIds = string.Join(",", SelectedCategories.Select(x => x.CategoryId).ToList());

                        // With no current category, the first selected category becomes current.
                        // The switch then refreshes that category's list, and this assignment
                        // persists for later commands that read CurrentCategory.
                        if (CurrentCategory == 0)
                        {
                            if (SelectedCategories != null && SelectedCategories.Count > 0)
                            {
                                var selectedCat = SelectedCategories.Select(x => x.CategoryId).FirstOrDefault();
                                CurrentCategory = selectedCat;
                            }
                        }

                        // Each case replaces only the item type collection bound to the current
                        // category's view, ordered by name, so the newly added type shows up
                        // there. The subquery maps item types to categories through the
                        // itemtypecategory table. SafetyHelmet, RopeAccess and any unlisted
                        // category reload nothing.
                        switch (CurrentCategory)
                        {
                            case (int)ItemCategoryType.SafetyHelmet://Safety Helmet
                                return;
                            case (int)ItemCategoryType.RopeAccess://Rope Access
                                return;
                            case (int)ItemCategoryType.TestAndVisual://Test And Visual
                                // TestAndVisual always reloads from categories 1 and 14 together,
                                // regardless of which categories are selected.
                                selectedCategoriesIds = "1,14";
                                ItemTypesTestVisual = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + selectedCategoriesIds + ")) order by name");
                                return;
                            case (int)ItemCategoryType.MagneticParticle://MPI
                                ItemTypesMPI = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + CurrentCategory.ToString() + ")) order by name");
                                return;
                            case (int)ItemCategoryType.DyePenetrant://Dye Penetrant
                                ItemTypesDyePen = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + CurrentCategory.ToString() + ")) order by name");
                                return;
                            case (int)ItemCategoryType.Visual://Visual
                                ItemTypesVisual = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + CurrentCategory.ToString() + ")) order by name");
                                return;
                            case (int)ItemCategoryType.UltraSonic://Ultrasonic
                                ItemTypesUltraSonic = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + CurrentCategory.ToString() + ")) order by name");
                                return;
                            case (int)ItemCategoryType.ElectromagneticConductivity://Eddy Current
                                ItemTypesEddyCurrent = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + CurrentCategory.ToString() + ")) order by name");
                                return;
                            case (int)ItemCategoryType.Quarantine://Quarantine
                                ItemTypesQuarantine = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + CurrentCategory.ToString() + ")) order by name");
                                return;
                            case (int)ItemCategoryType.Rejected://Rejected
                                ItemTypesRejected = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + CurrentCategory.ToString() + ")) order by name");
                                return;
                            // Case 0 is reached only when the fallback above found no selected
                            // category. It filters by the joined ids of all selected categories.
                            case 0:
                                ItemTypes = new ObservableCollection<ItemTypeModel>(SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + selectedCategoriesIds + ")) order by name"));
                                return;
                            // Labeling wraps the result in a new ObservableCollection assigned to
                            // the shared ItemTypes property, then refreshes that collection's
                            // default view so any sorting or filtering is applied again.
                            case (int)ItemCategoryType.Labeling://Labeling
                                ItemTypes = new ObservableCollection<ItemTypeModel>(SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + CurrentCategory.ToString() + ")) order by name"));
                                var vw = CollectionViewSource.GetDefaultView(ItemTypes);
                                vw?.Refresh();
                                return;
                            case (int)ItemCategoryType.UltraReport://ultrareport
                                ItemTypesUltraReport = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + CurrentCategory.ToString() + ")) order by name");
                                return;
                            case (int)ItemCategoryType.UltraThickness://ultrathick
                                ItemTypesUltraThick = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + CurrentCategory.ToString() + ")) order by name");
                                return;
                            default:
                                return;
                        }
                    }
                });
            };

            // The DataContext is set only after the OnCompleted handler is attached. ShowDialog
            // then blocks this command until the popup closes.
            ItemTypePopup.DataContext = itemTypeVm;
            ItemTypePopup.ShowDialog();
        }

        /// <summary>
        /// ExecuteAddNewManufacturerCommand : This command opens a window to fill details about the manufacturer.
        /// </summary>
        private void ExecuteAddNewManufacturerCommand(object obj)
        {
            // The popup is kept in the manufPopup field so the completion handler below can close
            // it.
            manufPopup = new frmNewManufacturerPopup();
            // Categories that fall to the default case keep this fresh model. It then goes through
            // the id check below like any other result.
            var mfitem = new ItemTypeModel();

            // Takes the item type of the record being edited in the current category. An ItemType
            // of 0 means none is chosen and gives null. Otherwise the id is looked up in that
            // category's loaded item type list, which also gives null when the id is absent.
            switch (CurrentCategory)
            {
                // With no current category, the general SelectedItemType is used. CurrentCategory
                // is then set from the first selected category, or 0 when there is none, so
                // SetManufacturersList later refreshes that category's list.
                case 0:
                    mfitem = SelectedItemType;
                    CurrentCategory = SelectedCategories?.FirstOrDefault()?.CategoryId ?? 0;
                    break;
                case (int)ItemCategoryType.TestAndVisual:
                    mfitem = CurrentTestVisualItem.ItemType == 0 ? null : ItemTypesTestVisual.FirstOrDefault(x => x.ItemTypeID == CurrentTestVisualItem.ItemType);
                    break;
                case (int)ItemCategoryType.MagneticParticle:
                    mfitem = CurrentMpiItem.ItemType == 0 ? null : ItemTypesMPI.FirstOrDefault(x => x.ItemTypeID == CurrentMpiItem.ItemType);
                    break;
                case (int)ItemCategoryType.DyePenetrant:
                    mfitem = CurrentDyePenItem.ItemType == 0 ? null : ItemTypesDyePen.FirstOrDefault(x => x.ItemTypeID == CurrentDyePenItem.ItemType);
                    break;
                case (int)ItemCategoryType.Visual:
                    mfitem = CurrentVisualItem.ItemType == 0 ? null : ItemTypesVisual.FirstOrDefault(x => x.ItemTypeID == CurrentVisualItem.ItemType);
                    break;
                case (int)ItemCategoryType.ElectromagneticConductivity:
                    mfitem = CurrentEddyItem.ItemType == 0 ? null : ItemTypesEddyCurrent.FirstOrDefault(x => x.ItemTypeID == CurrentEddyItem.ItemType);
                    break;
                case (int)ItemCategoryType.Quarantine:
                    mfitem = CurrentQuarantineItem.ItemType == 0 ? null : ItemTypesQuarantine.FirstOrDefault(x => x.ItemTypeID == CurrentQuarantineItem.ItemType);
                    break;
                case (int)ItemCategoryType.Rejected:
                    mfitem = CurrentRejectedItem.ItemType == 0 ? null : ItemTypesRejected.FirstOrDefault(x => x.ItemTypeID == CurrentRejectedItem.ItemType);
                    break;
                // These three categories share one case. Together with RopeAccess, ContinuityTag,
                // SWLLabel and Labeling, they read CurrentItem and the shared ItemTypes list.
                case (int)ItemCategoryType.Miscellaneous:
                case (int)ItemCategoryType.ThroatAnchors:
                case (int)ItemCategoryType.RopeAdjustableLanyard:
                    mfitem = CurrentItem.ItemType == 0 ? null : ItemTypes.FirstOrDefault(x => x.ItemTypeID == CurrentItem.ItemType);
                    break;
                case (int)ItemCategoryType.UltraSonic:
                    mfitem = CurrentUltraSonicItem.ItemType == 0 ? null : ItemTypesUltraSonic.FirstOrDefault(x => x.ItemTypeID == CurrentUltraSonicItem.ItemType);
                    break;
                case (int)ItemCategoryType.RopeAccess:
                    mfitem = CurrentItem.ItemType == 0 ? null : ItemTypes.FirstOrDefault(x => x.ItemTypeID == CurrentItem.ItemType);
                    break;
                case (int)ItemCategoryType.UltraReport:
                    mfitem = CurrentUltraReport.ItemType == 0 ? null : ItemTypesUltraReport.FirstOrDefault(x => x.ItemTypeID == CurrentUltraReport.ItemType);
                    break;
                case (int)ItemCategoryType.UltraThickness:
                    mfitem = CurrentUltrThickItem.ItemType == 0 ? null : ItemTypesUltraThick.FirstOrDefault(x => x.ItemTypeID == CurrentUltrThickItem.ItemType);
                    break;
                case (int)ItemCategoryType.ContinuityTag:
                    mfitem = CurrentItem.ItemType == 0 ? null : ItemTypes.FirstOrDefault(x => x.ItemTypeID == CurrentItem.ItemType);
                    break;
                case (int)ItemCategoryType.SWLLabel:
                    mfitem = CurrentItem.ItemType == 0 ? null : ItemTypes.FirstOrDefault(x => x.ItemTypeID == CurrentItem.ItemType);
                    break;
                case (int)ItemCategoryType.Labeling:
                    mfitem = CurrentItem.ItemType == 0 ? null : ItemTypes.FirstOrDefault(x => x.ItemTypeID == CurrentItem.ItemType);
                    break;
                default:
                    break;
            }

            // If no model with a positive ItemTypeID or Id was found, the visible or per-category
            // selection is tried instead.
            if (mfitem == null || (mfitem.ItemTypeID <= 0 && mfitem.Id <= 0))
                mfitem = ManufacturerItemTypeFromSelection();

            // After this call the model either has a positive id, filled in from the loaded lists
            // where possible, or is null.
            mfitem = CompleteManufacturerItemType(mfitem);

            // The manufacturer view model receives the resolved item type, which can be null when
            // nothing could be resolved.
            var manufacturerVM = new ItemTypeManufacturerViewModel(mfitem);
            manufacturerVM.OnCompleted += (o, e) =>
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    manufPopup.Close();
                    // The item detail, quarantine and rejected combos show the whole list.
                    Manufacturers = new DAL.Manufacturer().Get(null);
                    // For RopeAccess, and for the categories that fill Manufacturers, this call
                    // can replace the full list just loaded with one filtered by SelectedItemType.
                    SetManufacturersList();//after adding new manufacturer update the list
                }));
            };
            manufPopup.DataContext = manufacturerVM;
            manufPopup.ShowDialog();
        }

        /// <summary>
        /// Second-chance lookup. It first prefers the result of ItemTypeFromVisibleCombo when that
        /// has a positive ItemTypeID or Id. Otherwise it returns the selection property belonging
        /// to CurrentCategory, and SelectedItemType for every category without a case. The returned
        /// model may still be null or lack a positive id; CompleteManufacturerItemType deals with
        /// that.
        /// </summary>
        private ItemTypeModel ManufacturerItemTypeFromSelection()
        {
            var visibleItemType = ItemTypeFromVisibleCombo();
            if (visibleItemType != null && (visibleItemType.ItemTypeID > 0 || visibleItemType.Id > 0))
                return visibleItemType;

            switch (CurrentCategory)
            {
                case (int)ItemCategoryType.TestAndVisual:
                    return SelectedItemTypeTestVisual;
                case (int)ItemCategoryType.MagneticParticle:
                    return SelectedItemTypeMPI;
                case (int)ItemCategoryType.DyePenetrant:
                    return SelectedItemTypeDyePen;
                case (int)ItemCategoryType.Visual:
                    return SelectedVisualItemType;
                case (int)ItemCategoryType.ElectromagneticConductivity:
                    return SelectedItemTypeEddyCurrent;
                case (int)ItemCategoryType.Quarantine:
                    return SelectedItemTypeQuarantine;
                case (int)ItemCategoryType.Rejected:
                    return SelectedItemTypeRejected;
                case (int)ItemCategoryType.UltraSonic:
                    return SelectedUltraSonicItemType;
                case (int)ItemCategoryType.UltraReport:
                    return SelectedItemTypeUltraReport;
                case (int)ItemCategoryType.UltraThickness:
                    return SelectedItemTypeUltraThick;
                default:
                    return SelectedItemType;
            }
        }

        /// <summary>
        /// Turns a partial item type into one the manufacturer popup can use, searching the loaded
        /// per-category lists by id.
        /// </summary>
        private ItemTypeModel CompleteManufacturerItemType(ItemTypeModel item)
        {
            // A null model, or one with neither id positive, becomes null, which tells the caller
            // no item type is known.
            if (item == null || (item.ItemTypeID <= 0 && item.Id <= 0))
                return null;

            // A model that already has a non-blank name and a positive CategoryTypeId is treated
            // as complete and returned unchanged.
            if (!string.IsNullOrWhiteSpace(item.Name) && item.CategoryTypeId > 0)
                return item;

            // ItemTypeID wins when positive, otherwise Id is used. For example, ItemTypeID 0 with
            // Id 12 searches for 12.
            var itemId = item.ItemTypeID > 0 ? item.ItemTypeID : item.Id;
            // The lists are searched in this fixed order and the first match from ItemTypeFromId
            // wins. If no list holds the id, the original partial model is returned rather than
            // null.
            return ItemTypeFromId(itemId, ItemTypesTestVisual) ??
                ItemTypeFromId(itemId, ItemTypesMPI) ??
                ItemTypeFromId(itemId, ItemTypesDyePen) ??
                ItemTypeFromId(itemId, ItemTypesVisual) ??
                ItemTypeFromId(itemId, ItemTypesEddyCurrent) ??
                ItemTypeFromId(itemId, ItemTypesQuarantine) ??
                ItemTypeFromId(itemId, ItemTypesRejected) ??
                ItemTypeFromId(itemId, ItemTypesUltraSonic) ??
                ItemTypeFromId(itemId, ItemTypesUltraReport) ??
                ItemTypeFromId(itemId, ItemTypesUltraThick) ??
                ItemTypeFromId(itemId, ItemTypes) ??
                item;
        }

        /// <summary>
        /// ExecuteAddNewRAManufacturerCommand : This command opens a window to add new manufacturer to component loggin to a rope access item.
        /// </summary>
        private void ExecuteAddRANewManufacturerCommand(object obj)
        {
            // Rope access variant: it works on the single grid row passed as the command parameter
            // rather than on CurrentCategory.
            manufPopup = new frmNewManufacturerPopup();
            var mfitem = new ItemTypeModel();

            // If the parameter is not an ItemInspectionDataModel, the popup is created but never
            // shown and nothing is reloaded.
            var selectedRow = obj as ItemInspectionDataModel;
            if (selectedRow != null)
            {
                // Replaces the shared ItemTypes collection with the item types of the row's
                // category, so every view bound to ItemTypes sees this list afterwards.
                ItemTypes = new ObservableCollection<ItemTypeModel>(SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + selectedRow.CategoryId.ToString() + ")) order by name"));

                // A row ItemType of 0, or an id missing from the reloaded list, passes null to the
                // manufacturer view model.
                mfitem = selectedRow.ItemType == 0 ? null : ItemTypes.FirstOrDefault(x => x.ItemTypeID == selectedRow.ItemType);
                var manufacturerVM = new ItemTypeManufacturerViewModel(mfitem);
                manufacturerVM.OnCompleted += (o, e) =>
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        manufPopup.Close();
                        // On completion only the row's own manufacturer list is reloaded and its
                        // default view refreshed. The view model's manufacturer collections are
                        // left as they were.
                        selectedRow.LoadManufacturers();

                        CollectionViewSource.GetDefaultView(selectedRow.ManufacturersListRopeAccess)?.Refresh();
                    }));
                };
                manufPopup.DataContext = manufacturerVM;
                manufPopup.ShowDialog();
            }
        }

        /// <summary>
        /// ExecuteAddNewSuspectAreaCommand : This command opens a window to add a suspect area.
        /// </summary>
        private void ExecuteAddNewSuspectAreaCommand(object obj)
        {
            // Follows the same popup pattern as the other commands. The view model is built with
            // no item or category context.
            susAreaPopup = new frmAddNewSuspectAreaPopup();
            var susAreaViewModel = new SuspectAreaViewModel();
            susAreaViewModel.OnCompleted += (o, e) =>
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    susAreaPopup.Close();
                    SetSuspectAreaList();//after adding new SuspectArea update the list
                }));
            };
            susAreaPopup.DataContext = susAreaViewModel;
            susAreaPopup.ShowDialog();
        }

        /// <summary>
        /// Reloads every suspect area with no filter and replaces the SuspectAreas collection.
        /// </summary>
        private void SetSuspectAreaList()
        {
            var query = string.Empty;
            query = "SELECT Id, SusAreaId, SusAreaName, SyncId, CreatedBy, CreatedOn, ModifiedBy, ModifiedOn FROM SuspectArea";

            SuspectAreas = SQLite.GetAll<SuspectAreaModel>("", query);
        }

        /// <summary>
        /// SetManufacturersList : This function sets the manufacturer list for the selected item type of the current category.
        /// </summary>
        private void SetManufacturersList()
        {
            // The query stays empty when SelectedItemType is null and the current category's case
            // does not build its own.
            var query = string.Empty;

            if (SelectedItemType != null)
            {

                // Selects manufacturers linked to the item type through item_type_manufacturer in
                // one of two ways. Synced rows (ManufactureId not 0) match on manufacturerid;
                // local rows (ManufactureId 0) match their Id against LocalManId. The display name
                // gets the address in parentheses when it is not blank, for example name "X" with
                // address "Y" gives "X (Y)".
                query = " select ManufactureId, manufacturename || CASE \r\n      WHEN Address IS NOT NULL AND TRIM(Address) <> ''\r\n      THEN ' (' || Address || ')'\r\n      ELSE ''\r\n  END as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where (ManufactureId != 0 and ManufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedItemType.ItemTypeID.ToString() + "))" +
                    "or (ManufactureId = 0 and Id in " +
                        "(select LocalManId " +
                         "from item_type_manufacturer " +
                         "where itemtypeid = '" + SelectedItemType.ItemTypeID.ToString() + "'))";


            }


            // Categories that have their own selection property rebuild the query from it and
            // write to their own list, discarding the query built above. The other listed
            // categories reuse that query and write to Manufacturers.
            switch (CurrentCategory)
            {
                case (int)ItemCategoryType.TestAndVisual: //Test And Visual
                    query = " select ManufactureId, manufacturename || CASE \r\n      WHEN Address IS NOT NULL AND TRIM(Address) <> ''\r\n      THEN ' (' || Address || ')'\r\n      ELSE ''\r\n  END as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where (ManufactureId != 0 and ManufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedItemTypeTestVisual.ItemTypeID.ToString() + "))" +
                        "or (ManufactureId = 0 and Id in " +
                            "(select LocalManId " +
                             "from item_type_manufacturer " +
                             "where itemtypeid = '" + SelectedItemTypeTestVisual.ItemTypeID.ToString() + "'))";
                    ManufacturersListTestVisual = SQLite.GetAll<ManufacturerModel>("", query);
                    break;
                case (int)ItemCategoryType.MagneticParticle: //MPI
                    query = " select ManufactureId, manufacturename || CASE \r\n      WHEN Address IS NOT NULL AND TRIM(Address) <> ''\r\n      THEN ' (' || Address || ')'\r\n      ELSE ''\r\n  END as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where (ManufactureId != 0 and ManufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedItemTypeMPI.ItemTypeID.ToString() + "))" +
                 "or (ManufactureId = 0 and Id in " +
                     "(select LocalManId " +
                      "from item_type_manufacturer " +
                      "where itemtypeid = '" + SelectedItemTypeMPI.ItemTypeID.ToString() + "'))";
                    ManufacturersListMPI = SQLite.GetAll<ManufacturerModel>("", query);
                    break;
                case (int)ItemCategoryType.Visual: //Visual        
                    query = " select ManufactureId, manufacturename || CASE \r\n      WHEN Address IS NOT NULL AND TRIM(Address) <> ''\r\n      THEN ' (' || Address || ')'\r\n      ELSE ''\r\n  END as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where (ManufactureId != 0 and ManufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedVisualItemType.ItemTypeID.ToString() + "))" +
              "or (ManufactureId = 0 and Id in " +
                  "(select LocalManId " +
                   "from item_type_manufacturer " +
                   "where itemtypeid = '" + SelectedVisualItemType.ItemTypeID.ToString() + "'))";
                    ManufacturersListVisual = SQLite.GetAll<ManufacturerModel>("", query);
                    break;
                case (int)ItemCategoryType.DyePenetrant://Dye Penetrant
                    query = " select ManufactureId, manufacturename || CASE \r\n      WHEN Address IS NOT NULL AND TRIM(Address) <> ''\r\n      THEN ' (' || Address || ')'\r\n      ELSE ''\r\n  END as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where (ManufactureId != 0 and ManufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedItemTypeDyePen.ItemTypeID.ToString() + "))" +
                     "or (ManufactureId = 0 and Id in " +
                         "(select LocalManId " +
                          "from item_type_manufacturer " +
                          "where itemtypeid = '" + SelectedItemTypeDyePen.ItemTypeID.ToString() + "'))";
                    ManufacturersListDyePen = SQLite.GetAll<ManufacturerModel>("", query);
                    break;
                case (int)ItemCategoryType.ElectromagneticConductivity://Eddy Current
                    query = " select ManufactureId, manufacturename || CASE \r\n      WHEN Address IS NOT NULL AND TRIM(Address) <> ''\r\n      THEN ' (' || Address || ')'\r\n      ELSE ''\r\n  END as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where (ManufactureId != 0 and ManufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedItemTypeEddyCurrent.ItemTypeID.ToString() + "))" +
                    "or (ManufactureId = 0 and Id in " +
                        "(select LocalManId " +
                         "from item_type_manufacturer " +
                         "where itemtypeid = '" + SelectedItemTypeEddyCurrent.ItemTypeID.ToString() + "'))";
                    ManufacturersListEddyCurrent = SQLite.GetAll<ManufacturerModel>("", query);
                    break;
                case (int)ItemCategoryType.UltraSonic: //ultrasonic
                    query = " select ManufactureId, manufacturename || CASE \r\n      WHEN Address IS NOT NULL AND TRIM(Address) <> ''\r\n      THEN ' (' || Address || ')'\r\n      ELSE ''\r\n  END as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where (ManufactureId != 0 and ManufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedUltraSonicItemType.ItemTypeID.ToString() + "))" +
                  "or (ManufactureId = 0 and Id in " +
                      "(select LocalManId " +
                       "from item_type_manufacturer " +
                       "where itemtypeid = '" + SelectedUltraSonicItemType.ItemTypeID.ToString() + "'))";
                    ManufacturersListUltraSonic = SQLite.GetAll<ManufacturerModel>("", query);
                    break;
                // RopeAccess uses the general SelectedItemType, and leaves Manufacturers unchanged
                // when nothing is selected.
                case (int)ItemCategoryType.RopeAccess: //Rope Access
                    if (SelectedItemType == null)
                        break;
                    query = " select ManufactureId, manufacturename || CASE \r\n      WHEN Address IS NOT NULL AND TRIM(Address) <> ''\r\n      THEN ' (' || Address || ')'\r\n      ELSE ''\r\n  END as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where (ManufactureId != 0 and ManufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedItemType.ItemTypeID.ToString() + "))" +
                     "or (ManufactureId = 0 and Id in " +
                         "(select LocalManId " +
                          "from item_type_manufacturer " +
                          "where itemtypeid = '" + SelectedItemType.ItemTypeID.ToString() + "'))";
                    Manufacturers = SQLite.GetAll<ManufacturerModel>("", query);
                    break;
                case (int)ItemCategoryType.UltraReport: //ultrasonic report
                    // Same filter as the other cases with the subquery written on one line; this
                    // form needs the leading space before "or" to keep the SQL valid.
                    query = "select ManufactureId, manufacturename || CASE \r\n      WHEN Address IS NOT NULL AND TRIM(Address) <> ''\r\n      THEN ' (' || Address || ')'\r\n      ELSE ''\r\n  END as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where (ManufactureId != 0 and ManufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedItemTypeUltraReport.ItemTypeID.ToString() + "))" +
                    " or (ManufactureId = 0 and Id in (select LocalManId from item_type_manufacturer where itemtypeid = '" + SelectedItemTypeUltraReport.ItemTypeID.ToString() + "'))";
                    ManufacturersListUltraReport = SQLite.GetAll<ManufacturerModel>("", query);
                    break;
                case (int)ItemCategoryType.UltraThickness: //ultrason thick
                    query = "select ManufactureId, manufacturename || CASE \r\n      WHEN Address IS NOT NULL AND TRIM(Address) <> ''\r\n      THEN ' (' || Address || ')'\r\n      ELSE ''\r\n  END as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where (ManufactureId != 0 and ManufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedItemTypeUltraThick.ItemTypeID.ToString() + "))" +
                     " or (ManufactureId = 0 and Id in (select LocalManId from item_type_manufacturer where itemtypeid = '" + SelectedItemTypeUltraThick.ItemTypeID.ToString() + "'))";
                    ManufacturersListUltraThick = SQLite.GetAll<ManufacturerModel>("", query);
                    break;
                case (int)ItemCategoryType.Quarantine://Quarantine
                    query = " select ManufactureId, manufacturename || CASE \r\n      WHEN Address IS NOT NULL AND TRIM(Address) <> ''\r\n      THEN ' (' || Address || ')'\r\n      ELSE ''\r\n  END as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where (ManufactureId != 0 and ManufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedItemTypeQuarantine.ItemTypeID.ToString() + "))" +
                        "or (ManufactureId = 0 and Id in " +
                            "(select LocalManId " +
                             "from item_type_manufacturer " +
                             "where itemtypeid = '" + SelectedItemTypeQuarantine.ItemTypeID.ToString() + "'))";
                    ManufacturersListQuarantine = SQLite.GetAll<ManufacturerModel>("", query);
                    break;
                case (int)ItemCategoryType.Rejected://Rejected
                    query = " select ManufactureId, manufacturename || CASE \r\n      WHEN Address IS NOT NULL AND TRIM(Address) <> ''\r\n      THEN ' (' || Address || ')'\r\n      ELSE ''\r\n  END as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where (ManufactureId != 0 and ManufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedItemTypeRejected.ItemTypeID.ToString() + "))" +
                      "or (ManufactureId = 0 and Id in " +
                          "(select LocalManId " +
                           "from item_type_manufacturer " +
                           "where itemtypeid = '" + SelectedItemTypeRejected.ItemTypeID.ToString() + "'))";
                    ManufacturersListRejected = SQLite.GetAll<ManufacturerModel>("", query);
                    break;
                // These categories have no selection property of their own. They run the query
                // built from SelectedItemType before the switch, so the result depends on whether
                // an item type is selected.
                case (int)ItemCategoryType.Miscellaneous://Miscellaneous
                case (int)ItemCategoryType.ThroatAnchors://Throat Anchor
                case (int)ItemCategoryType.RopeAdjustableLanyard://Rope Adjustable Lanyard
                    Manufacturers = SQLite.GetAll<ManufacturerModel>("", query);
                    break;
                case (int)ItemCategoryType.ContinuityTag://Continuity Tag
                    Manufacturers = SQLite.GetAll<ManufacturerModel>("", query);
                    break;
                case (int)ItemCategoryType.SWLLabel: //SWL Lable
                    Manufacturers = SQLite.GetAll<ManufacturerModel>("", query);
                    break;
                case (int)ItemCategoryType.Labeling: //Lable
                    Manufacturers = SQLite.GetAll<ManufacturerModel>("", query);
                    break;
                // Any other category, including 0, loads no manufacturer list here.
                default:
                    break;
            }
        }
    }
}
