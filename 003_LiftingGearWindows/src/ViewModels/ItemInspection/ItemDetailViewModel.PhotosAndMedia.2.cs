/*
 * Handles commands on the inspection screen that remove a picture from the current item and that
 * open modal dialogs for adding units, item types, manufacturers and suspect areas. Each add
 * command builds a popup, gives it a new view model as DataContext, subscribes to that view
 * model's OnCompleted event and then blocks in ShowDialog. The OnCompleted handlers move to the UI
 * dispatcher, close the popup held in a shared field, and query the local SQLite store again to
 * refresh whatever list the screen binds to. CurrentCategory decides which per-category list and
 * selected item type are read or replaced. The manufacturer command can change CurrentCategory
 * before SetManufacturersList reads it.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Views;
using LiftingGear_Windows.Views.Popups;
using Microsoft.Win32;
using Ookii.Dialogs.Wpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.ViewModels.ItemInspection
{
    public partial class ItemDetailViewModel : BaseViewModel
    {
        //------------------------------------------

        public void ExecuteRemoveCranePicCommand(object obj)
        {
            // The command parameter is matched through its string form against PicturePath, so the
            // caller has to pass the picture's path and not the picture object.
            string PicturePath = obj.ToString();

            // Only the first picture with this path is taken, so if two pictures share a path, a
            // single call removes just one of them.
            var crntpic = CurrentItem.InspectionItemPictures.FirstOrDefault(p => p.PicturePath == PicturePath);

            if (crntpic != null)
            {
                // A PictureId above zero marks a picture that already has a stored row and must be
                // deleted from storage. Zero or below means it exists only in memory, so only the
                // collection entry is dropped.
                if (crntpic.PictureId > 0)
                {
                    // DeleteSync returns a count. The picture leaves the collection and
                    // OnItemSynced fires only when that count is positive. On zero the picture
                    // stays listed, so the screen keeps showing what storage still holds.
                    Int32 result = new InspectionItemPictures().DeleteSync(new List<InspectionItemPicturesModel> { crntpic });

                    if (result > 0)
                    {
                        CurrentItem.InspectionItemPictures.Remove(crntpic);

                        // Event raised when item is synced successfully.
                        OnItemSynced?.Invoke(crntpic, null);
                    }
                }
                else
                {
                    // This is an unsaved picture: no storage call is made and OnItemSynced is not
                    // raised.
                    CurrentItem.InspectionItemPictures.Remove(crntpic);
                }
            }
        }


        //----Unit Add
        private void ExecuteInsepctionUnitUFIAddCommand(object obj)
        {
            // A new dialog is created on every call and kept in the unitDialogUFI field, which
            // replaces any earlier instance.
            unitDialogUFI = new frmUFIUnitAddDialog();

            InspectionUnitViewModel vm = new InspectionUnitViewModel();
            // The unit view model gets the first selected category, or null when the selection is
            // empty.
            vm.SelectedCategory = SelectedCategories.FirstOrDefault();
            // Removing the handler before adding it makes sure UnitViewModel_OnCompleted is
            // attached exactly once to this view model.
            vm.OnCompleted -= UnitViewModel_OnCompleted;

            vm.OnCompleted += UnitViewModel_OnCompleted;

            unitDialogUFI.DataContext = vm;
            // ShowDialog blocks until the dialog closes. The result is handled in
            // UnitViewModel_OnCompleted, not here.
            unitDialogUFI.ShowDialog();
        }

        /// <summary>
        /// Same steps as the UFI unit command, but with the eddy current dialog kept in
        /// unitDialogEddyCurrent. Both commands share one completion handler.
        /// </summary>
        private void ExecuteInsepctionUnitEddyCurrentAddCommand(object obj)
        {
            unitDialogEddyCurrent = new frmEddyCurrentInspectionUnitAddDialog();

            InspectionUnitViewModel vm = new InspectionUnitViewModel();
            vm.SelectedCategory = SelectedCategories.FirstOrDefault();
            vm.OnCompleted -= UnitViewModel_OnCompleted;

            vm.OnCompleted += UnitViewModel_OnCompleted;

            unitDialogEddyCurrent.DataContext = vm;
            unitDialogEddyCurrent.ShowDialog();
        }


        //------------------------ Add New Item Type
        private void ExecuteAddNewItemTypeCommand(object obj)
        {
            // crntCat stays 0 when no category is selected.
            int crntCat = 0;
            if (SelectedCategories != null && SelectedCategories.Count > 0)
            {
                var cat = SelectedCategories.FirstOrDefault();

                crntCat = cat.CategoryId;
            }
            //---------------------

            ItemTypePopup = new frmAddEditItemType();
            // With categories selected, this finds the first selected category again. With an
            // empty selection, crntCat is 0 and the view model gets null unless a selected
            // category has id 0.
            ItemTypeViewModel vm = new ItemTypeViewModel(SelectedCategories.Where(x => x.CategoryId == crntCat).FirstOrDefault());

            // The screen model is flagged as new so that the item type popup treats the save as an
            // insert.
            vm.CurrentModel.IsNew = true;

            // The popup's own item type is flagged as well, so both models agree that this is an
            // insert.
            vm.PopupModel.ItemType.IsNew = true;

            // The handler goes through Dispatcher.Invoke, so closing the popup and replacing bound
            // lists happen on the UI thread whichever thread raises OnCompleted.
            vm.OnCompleted += (sender, e) =>
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // The popup closes before either branch runs, so the error message below
                    // appears after the item type window has gone.
                    ItemTypePopup.Close();

                    // A null sender is how the item type view model reports that nothing was
                    // added. Any other sender counts as success and leads to a reload.
                    if (sender == null)
                    {
                        // No Item was added locally and on server, show an error message
                        frmMessageBox dlg = new frmMessageBox();

                        dlg.Message = "Process Not Completed Successfully";
                        dlg.Title = "Adding New ItemType";

                        dlg.SubmitText = "OK";
                        dlg.CancelText = "Cancel";

                        dlg.ShowDialog();
                    }
                    else
                    {
                        // The ids of all selected categories are joined with commas for the ALL
                        // query. For example, categories 3 and 7 give "3,7", which the query turns
                        // into "categoryid in (3,7)".
                        var crntCategories = string.Join(",", SelectedCategories.Select(x => x.CategoryId).ToList());

                        // A CurrentCategory of 0 is treated as unset and falls back to the first
                        // selected category before the switch below runs.
                        if (CurrentCategory == 0 && SelectedCategories != null && SelectedCategories.Count > 0)
                        {
                            var cat = SelectedCategories.Select(x => x.CategoryId).FirstOrDefault();
                            CurrentCategory = cat;
                        }

                        // Only the list belonging to the current category is reloaded. Categories
                        // without a case here, such as PINTLE_HOOK, reload nothing after a new
                        // item type is added.
                        switch (CurrentCategory)
                        {
                            case (int)ItemCategories.ALL:
                                // ALL rebuilds the shared ItemTypes from every selected category,
                                // using the joined id list, and orders the result by name.
                                ItemTypes = new ObservableCollection<ItemTypeModel>(SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + crntCategories + ")) order by name"));
                                break;
                            case (int)ItemCategories.Test_Visual:
                                // Test_Visual ignores the selection and queries the fixed id list
                                // written here instead.
                                crntCategories = "1,14";
                                ItemTypesTestVisual = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + crntCategories + ")) order by name");
                                break;
                            case (int)ItemCategories.MPI:
                                // The single-category cases put one id inside IN, which matches
                                // exactly that category.
                                ItemTypesMPI = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + CurrentCategory + ")) order by name");
                                break;
                            case (int)ItemCategories.PenetrantTest:
                                ItemTypesDyePen = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + CurrentCategory + ")) order by name");
                                break;
                            case (int)ItemCategories.VISUAL:
                                ItemTypesVisual = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + CurrentCategory + ")) order by name");
                                break;
                            case (int)ItemCategories.ULTRASONIC:
                                ItemTypesUltraSonic = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + CurrentCategory + ")) order by name");
                                break;
                            case (int)ItemCategories.EddyCurrentTest:
                                ItemTypesEddyCurrent = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + CurrentCategory + ")) order by name");
                                break;
                            case (int)ItemCategories.Quarantine:
                                ItemTypesQuarantine = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + CurrentCategory + ")) order by name");
                                break;
                            case (int)ItemCategories.Rejected:
                                ItemTypesRejected = SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + CurrentCategory + ")) order by name");
                                break;
                            case (int)ItemCategories.EQUIPMENTEVALUATIONREPORT:
                                // The new collection replaces ItemTypes. The default view is then
                                // looked up for that new instance and refreshed so that bound
                                // controls re-read it.
                                ItemTypes = new ObservableCollection<ItemTypeModel>(SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + CurrentCategory + ")) order by name"));
                                ICollectionView viewItemType = CollectionViewSource.GetDefaultView(ItemTypes);
                                viewItemType?.Refresh();
                                break;
                            default:
                                break;
                        }
                    }
                }));
            };

            // The view model is attached before ShowDialog, because ShowDialog blocks until
            // OnCompleted closes the popup.
            ItemTypePopup.DataContext = vm;
            ItemTypePopup.ShowDialog();
        }

        private void ExecuteAddNewManufacturerCommand(object obj)
        {
            // Every listed case below replaces this empty model. It reaches the view model
            // unchanged only for a category that falls to the default case.
            ItemTypeModel itemType = new ItemTypeModel();

            manufPopup = new frmNewManufacturerPopup();

            switch (CurrentCategory)
            {
                case (int)ItemCategories.ALL:
                    // 'New Inspection' screen
                    itemType = SelectedItemType ?? null;

                    // In the ALL screen CurrentCategory is switched to the first selected category
                    // here, before the popup opens. SetManufacturersList therefore later fills the
                    // list for that category, not for ALL. With nothing selected it stays as it is.
                    CurrentCategory = SelectedCategories?.FirstOrDefault()?.CategoryId ?? CurrentCategory;
                    // With the popup still open, CurrentCategory now holds the first selected
                    // category (or is unchanged), so the completion handler reloads that
                    // category's list.
                    break;
                case (int)ItemCategories.Test_Visual:
                    // Item is added from Test Visual
                    itemType = CurrentTestVisualItem.ItemType == 0 ? null : ItemTypesTestVisual.FirstOrDefault(x => x.ItemTypeID == CurrentTestVisualItem.ItemType);
                    break;
                case (int)ItemCategories.MPI:
                    // Item is added from MPI
                    itemType = CurrentMpiItem.ItemType == 0 ? null : ItemTypesMPI.FirstOrDefault(x => x.ItemTypeID == CurrentMpiItem.ItemType);
                    break;
                case (int)ItemCategories.PenetrantTest:
                    // DyePen
                    // Item is added from Dye Penetrant
                    itemType = CurrentDyePenItem.ItemType == 0 ? null : ItemTypesDyePen.FirstOrDefault(x => x.ItemTypeID == CurrentDyePenItem.ItemType);
                    break;
                case (int)ItemCategories.VISUAL:
                    // Item is added from Visual
                    itemType = CurrentVisualItem.ItemType == 0 ? null : ItemTypesVisual.FirstOrDefault(x => x.ItemTypeID == CurrentVisualItem.ItemType);
                    break;
                case (int)ItemCategories.EddyCurrentTest:
                    // Eddy 
                    itemType = CurrentEddyItem.ItemType == 0 ? null : ItemTypesEddyCurrent.FirstOrDefault(x => x.ItemTypeID == CurrentEddyItem.ItemType);
                    break;
                case (int)ItemCategories.Quarantine:
                    // Quarantine
                    // Item is added from Quarantine
                    itemType = CurrentQuarantineItem.ItemType == 0 ? null : ItemTypesQuarantine.FirstOrDefault(x => x.ItemTypeID == CurrentQuarantineItem.ItemType);
                    break;
                case (int)ItemCategories.Rejected:
                    // Rejected
                    // Item is added from Rejected
                    itemType = CurrentRejectedItem.ItemType == 0 ? null : ItemTypesRejected.FirstOrDefault(x => x.ItemTypeID == CurrentRejectedItem.ItemType);
                    break;
                case (int)ItemCategories.PINTLE_HOOK:
                case (int)ItemCategories.DRAG_HOOK:
                // These three cases, and EddyCurrentReport, REPORTS, ROPEACESSREPORT and
                // EQUIPMENTEVALUATIONREPORT below, all read CurrentItem and the shared ItemTypes
                // list rather than a per-category pair.
                case (int)ItemCategories.UFIREPORT:
                    // Item is added from Item Type, manufr controls
                    itemType = CurrentItem.ItemType == 0 ? null : ItemTypes.FirstOrDefault(x => x.ItemTypeID == CurrentItem.ItemType);
                    break;
                case (int)ItemCategories.ULTRASONIC:
                    // Item is added from Ultrasonic
                    itemType = CurrentUltraSonicItem.ItemType == 0 ? null : ItemTypesUltraSonic.FirstOrDefault(x => x.ItemTypeID == CurrentUltraSonicItem.ItemType);
                    break;
                case (int)ItemCategories.EddyCurrentReport:
                    // Item is added from Eddy Current inspection report form
                    itemType = CurrentItem.ItemType == 0 ? null : ItemTypes.FirstOrDefault(x => x.ItemTypeID == CurrentItem.ItemType);
                    break;
                case (int)ItemCategories.REPORTS:
                    // Item is added from FS
                    itemType = CurrentItem.ItemType == 0 ? null : ItemTypes.FirstOrDefault(x => x.ItemTypeID == CurrentItem.ItemType);
                    break;
                case (int)ItemCategories.ROPEACESSREPORT:
                    // Item is added from RA
                    itemType = CurrentItem.ItemType == 0 ? null : ItemTypes.FirstOrDefault(x => x.ItemTypeID == CurrentItem.ItemType);
                    break;
                case (int)ItemCategories.EQUIPMENTEVALUATIONREPORT:
                    // Item is added from Equipment Evaluation
                    itemType = CurrentItem.ItemType == 0 ? null : ItemTypes.FirstOrDefault(x => x.ItemTypeID == CurrentItem.ItemType);
                    break;
                default:
                    break;
            }
            //-----------------------

            ItemTypeManufacturerViewModel vm = new ItemTypeManufacturerViewModel(itemType);

            // On completion the popup closes and SetManufacturersList runs with whatever
            // CurrentCategory holds at that moment, including the value set above for ALL.
            vm.OnCompleted += (object o, EventArgs e) =>
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    manufPopup.Close();
                    SetManufacturersList();
                }));
            };

            manufPopup.DataContext = vm;

            manufPopup.ShowDialog();
        }

        private void ExecuteAddRANewManufacturerCommand(object obj)
        {
            // The empty model is replaced by the lookup below whenever item is not null.
            ItemTypeModel itemType = new ItemTypeModel();

            manufPopup = new frmNewManufacturerPopup();

            // Only an ItemInspectionDataModel parameter opens the popup. Any other value, or null,
            // makes the command do nothing.
            ItemInspectionDataModel item = obj as ItemInspectionDataModel;

            if (item != null)
            {
                // The shared ItemTypes list is replaced with the types of this item's category
                // before the lookup. Anything else bound to ItemTypes sees that change too.
                ItemTypes = new ObservableCollection<ItemTypeModel>(SQLite.GetAll<ItemTypeModel>("", "select * from itemtype where itemtypeid in (select itemtypeid from itemtypecategory where categoryid in (" + item.CategoryId + ")) order by name"));

                // Base ItemType on basis of which manufacturers list need to be loaded.
                itemType = item.ItemType == 0 ? null : ItemTypes.FirstOrDefault(x => x.ItemTypeID == item.ItemType);

                // The view model gets null when the item has no type (0) or its type is not in the
                // reloaded list.
                ItemTypeManufacturerViewModel vm = new ItemTypeManufacturerViewModel(itemType);

                vm.OnCompleted += (object o, EventArgs e) =>
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        manufPopup.Close();
                        // Manufacturers reload on the item itself rather than through
                        // SetManufacturersList, so CurrentCategory plays no part here.
                        item.LoadManufacturers();

                        // The default view of the item's rope access list is refreshed so that
                        // bound controls pick up the reloaded manufacturers.
                        CollectionViewSource.GetDefaultView(item.ManufacturersListRopeAccess)?.Refresh();
                    }));
                };

                manufPopup.DataContext = vm;

                manufPopup.ShowDialog();
            }
        }

        /// <summary>
        /// Execute Add Suspect Area Command
        /// </summary>
        private void ExecuteAddNewSuspectAreaCommand(object obj)
        {
            // initialize popup
            susAreaPopup = new frmAddNewSuspectAreaPopup();

            // creating SuspectAreaViewModel
            SuspectAreaViewModel viewModel = new SuspectAreaViewModel();
            
            // added OnCompleted event
            viewModel.OnCompleted += (object data, EventArgs e) =>
            {
                // manage close popup in Dispatcher.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // calling method to close Popup
                    susAreaPopup.Close();

                    // method to show new data in dropdowns
                    SetSuspectAreaList();
                }));
            };

            // mapping viewmodel to popup
            susAreaPopup.DataContext = viewModel;

            // displaying popup by dialog
            susAreaPopup.ShowDialog();
        }



        #region Private Methods


        /// <summary>
        /// Reloads every suspect area row with no filter. It is called after the suspect area popup
        /// completes so that the dropdowns show the new entry.
        /// </summary>
        private void SetSuspectAreaList()
        {
            var sql = string.Empty;
            sql = "SELECT Id, SusAreaId, SusAreaName, SyncId, CreatedBy, CreatedOn, ModifiedBy, ModifiedOn FROM SuspectArea";
            SuspectAreas = SQLite.GetAll<SuspectAreaModel>("", sql);
        }


        /// <summary>
        /// Get Manufacturer List on the basis od itemType
        /// </summary>
        private void SetManufacturersList()
        {
            // sql stays empty unless SelectedItemType is set. The shared-list cases near the end
            // pass this value as it stands.
            string sql = string.Empty;

            if (SelectedItemType != null)
            {
                // A manufacturer is matched in two ways. If it has a nonzero ManufactureId, that
                // id is looked up in item_type_manufacturer.manufacturerid. If ManufactureId is 0,
                // its local Id is looked up in LocalManId instead. The display name joins name and
                // address, so name "Name" and address "Addr" give "Name(Addr)".
                sql = @" select ManufactureId, manufacturename || '(' || address || ')' as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where (ManufactureId != 0 and ManufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedItemType.ItemTypeID + "))or (ManufactureId = 0 and Id in \r\n                  (select LocalManId \r\n                   from item_type_manufacturer \r\n                   where itemtypeid = '" + SelectedItemType.ItemTypeID.ToString() + "'))";
            }

            //---
            switch (CurrentCategory)
            {
                // Each per-category case builds its own query from that category's selected item
                // type and does not use the sql built above.
                case (int)ItemCategories.Test_Visual:
                    // test = TestVisual
                    sql = @" select ManufactureId, manufacturename || '(' || address || ')' as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where (ManufactureId != 0 and ManufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedItemTypeTestVisual.ItemTypeID + "))or (ManufactureId = 0 and Id in \r\n                  (select LocalManId \r\n                   from item_type_manufacturer \r\n                   where itemtypeid = '" + SelectedItemTypeTestVisual.ItemTypeID.ToString() + "'))";
                    // The result replaces the Test Visual list outright and is not merged with it.
                    ManufacturersListTestVisual = SQLite.GetAll<ManufacturerModel>("", sql);
                    break;
                case (int)ItemCategories.MPI:
                    // Same query for the type selected on the MPI screen, stored in the MPI list.
                    sql = @" select ManufactureId, manufacturename || '(' || address || ')' as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where (ManufactureId != 0 and ManufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedItemTypeMPI.ItemTypeID + "))or (ManufactureId = 0 and Id in \r\n                  (select LocalManId \r\n                   from item_type_manufacturer \r\n                   where itemtypeid = '" + SelectedItemTypeMPI.ItemTypeID.ToString() + "'))";
                    ManufacturersListMPI = SQLite.GetAll<ManufacturerModel>("", sql);
                    break;
                case (int)ItemCategories.VISUAL:
                    // Visual
                    sql = @" select ManufactureId, manufacturename || '(' || address || ')' as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where (ManufactureId != 0 and ManufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedVisualItemType.ItemTypeID + "))or (ManufactureId = 0 and Id in \r\n                  (select LocalManId \r\n                   from item_type_manufacturer \r\n                   where itemtypeid = '" + SelectedVisualItemType.ItemTypeID.ToString() + "'))";
                    // The Visual case reads SelectedVisualItemType, whose name differs in pattern
                    // from the other per-category properties.
                    ManufacturersListVisual = SQLite.GetAll<ManufacturerModel>("", sql);
                    break;
                case (int)ItemCategories.PenetrantTest:
                    // DyePen
                    sql = @" select ManufactureId, manufacturename || '(' || address || ')' as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where (ManufactureId != 0 and ManufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedItemTypeDyePen.ItemTypeID + "))or (ManufactureId = 0 and Id in \r\n                  (select LocalManId \r\n                   from item_type_manufacturer \r\n                   where itemtypeid = '" + SelectedItemTypeDyePen.ItemTypeID.ToString() + "'))";
                    // Dye penetrant reads SelectedItemTypeDyePen and stores the result in
                    // ManufacturersListDyePen.
                    ManufacturersListDyePen = SQLite.GetAll<ManufacturerModel>("", sql);
                    break;
                case (int)ItemCategories.EddyCurrentTest:
                    // Eddy
                    sql = @" select ManufactureId, manufacturename || '(' || address || ')' as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where (ManufactureId != 0 and ManufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedItemTypeEddyCurrent.ItemTypeID + "))or (ManufactureId = 0 and Id in \r\n                  (select LocalManId \r\n                   from item_type_manufacturer \r\n                   where itemtypeid = '" + SelectedItemTypeEddyCurrent.ItemTypeID.ToString() + "'))";
                    // Eddy current test reads SelectedItemTypeEddyCurrent and stores the result in
                    // its own list.
                    ManufacturersListEddyCurrent = SQLite.GetAll<ManufacturerModel>("", sql);
                    break;
                case (int)ItemCategories.ULTRASONIC:
                    // UltraSonic
                    sql = @" select ManufactureId, manufacturename || '(' || address || ')' as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where (ManufactureId != 0 and ManufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedUltraSonicItemType.ItemTypeID + "))or (ManufactureId = 0 and Id in \r\n                  (select LocalManId \r\n                   from item_type_manufacturer \r\n                   where itemtypeid = '" + SelectedUltraSonicItemType.ItemTypeID.ToString() + "'))";
                    // Ultrasonic reads SelectedUltraSonicItemType and stores the result in
                    // ManufacturersListUltraSonic.
                    ManufacturersListUltraSonic = SQLite.GetAll<ManufacturerModel>("", sql);
                    break;
                // Unlike the per-category lists, this case loads into the shared Manufacturers
                // list. With no SelectedItemType it leaves the list as it is.
                case (int)ItemCategories.EddyCurrentReport:
                    if (SelectedItemType == null)
                        break;
                    // This rebuilds the same query as the shared one above, for SelectedItemType.
                    sql = @" select ManufactureId, manufacturename || '(' || address || ')' as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where (ManufactureId != 0 and ManufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedItemType.ItemTypeID + "))or (ManufactureId = 0 and Id in \r\n              (select LocalManId \r\n               from item_type_manufacturer \r\n               where itemtypeid = '" + SelectedItemType.ItemTypeID.ToString() + "'))";
                    Manufacturers = SQLite.GetAll<ManufacturerModel>("", sql);
                    break;
                case (int)ItemCategories.Quarantine:
                    // Quarantine
                    sql = @" select ManufactureId, manufacturename || '(' || address || ')' as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where (ManufactureId != 0 and ManufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedItemTypeQuarantine.ItemTypeID + "))or (ManufactureId = 0 and Id in \r\n                  (select LocalManId \r\n                   from item_type_manufacturer \r\n                   where itemtypeid = '" + SelectedItemTypeQuarantine.ItemTypeID.ToString() + "'))";
                    // Quarantine reads SelectedItemTypeQuarantine and stores the result in its own
                    // list.
                    ManufacturersListQuarantine = SQLite.GetAll<ManufacturerModel>("", sql);
                    break;
                case (int)ItemCategories.Rejected:
                    // Rejected
                    sql = @" select ManufactureId, manufacturename || '(' || address || ')' as ManufactureName, Address, ItemtypeId, SyncId, IsUpdated, IsDeleted, Id from manufacturer where (ManufactureId != 0 and ManufactureId in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedItemTypeRejected.ItemTypeID + "))or (ManufactureId = 0 and Id in \r\n                  (select LocalManId \r\n                   from item_type_manufacturer \r\n                   where itemtypeid = '" + SelectedItemTypeRejected.ItemTypeID.ToString() + "'))";
                    // Rejected reads SelectedItemTypeRejected and stores the result in its own
                    // list.
                    ManufacturersListRejected = SQLite.GetAll<ManufacturerModel>("", sql);
                    break;
                // These report categories reuse the sql built from SelectedItemType at the top of
                // the method. Unlike EddyCurrentReport, they run the query even when
                // SelectedItemType is null and sql is still empty.
                case (int)ItemCategories.PINTLE_HOOK:
                case (int)ItemCategories.DRAG_HOOK:
                case (int)ItemCategories.UFIREPORT:
                    // The result replaces the shared Manufacturers list used by the report
                    // screens.
                    Manufacturers = SQLite.GetAll<ManufacturerModel>("", sql);
                    break;
                case (int)ItemCategories.REPORTS:
                    Manufacturers = SQLite.GetAll<ManufacturerModel>("", sql);
                    break;
                case (int)ItemCategories.ROPEACESSREPORT:
                    Manufacturers = SQLite.GetAll<ManufacturerModel>("", sql);
                    break;
                case (int)ItemCategories.EQUIPMENTEVALUATIONREPORT:
                    Manufacturers = SQLite.GetAll<ManufacturerModel>("", sql);
                    break;
                // Categories without a case, including ALL, leave every manufacturer list as it
                // is.
                default:
                    break;
            }
        }

        #endregion Private Methods
    }
}
