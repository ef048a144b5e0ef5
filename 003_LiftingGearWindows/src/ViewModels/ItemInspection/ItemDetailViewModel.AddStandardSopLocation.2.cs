/*
 * Opens the dialogs the item detail screen uses to add standards, SOPs, locations and inspection
 * units, and refreshes the matching per-category list once a dialog reports completion. Each add
 * command creates the dialog, builds its child view model, subscribes to the view model's
 * OnCompleted event, sets the view model as DataContext and then calls ShowDialog. The
 * subscription has to be in place before that blocking call. A switch on CurrentCategory decides
 * which item type is handed to a dialog and which list is reloaded afterwards, and the TestVisual
 * branches rewrite CurrentCategory before that reload runs. The move-to-test command saves the
 * current quarantine item under the test register subcategory, stores its new or changed pictures,
 * syncs both on a background task, and reports each outcome through message boxes shown on the UI
 * thread.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using Zentanor.RennoVo;
using Zentanor.RennoVo.SQLiteManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using LiftingGear_Windows.Views;

namespace LiftingGear_Windows.ViewModels.ItemInspection
{
    #region Standard Backup
    public partial class ItemDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Builds the item type the standards dialog works on. For most equipment categories the
        /// current item's ItemType, when non-zero, is looked up in that category's type list.
        /// Otherwise a new model is made whose ItemTypeID is the item's own Id. Example:
        /// CurrentMpiItem.ItemType = 7 picks the ItemTypesMPI entry with ItemTypeID 7, while
        /// ItemType 0 with Id 42 gives ItemTypeID 42. A category with no case keeps the empty
        /// ItemTypeModel created before the switch.
        /// </summary>
        private void ExecuteAddNewStandardTypeCommand(object obj)
        {
            // A new popup is created on every call and stored in the field, so the OnCompleted
            // handler below closes this exact instance.
            standardPopup = new Views.frmAddUpdateStandards();
            var itemType = new ItemTypeModel();
            switch (CurrentCategory)
            {

                // For TestVisual, this also changes CurrentCategory to the first selected
                // category. SetStandardsList then refreshes that category's list. With nothing
                // selected it stays as it is.
                case (int)Categories.TestVisual:
                    itemType = SelectedItemType;
                    CurrentCategory = SelectedCategories?.FirstOrDefault()?.CategoryId ?? CurrentCategory;
                    break;

                case (int)Categories.TestVisualEquipment:
                    if (CurrentTestVisualItem.ItemType != 0)
                    {
                        itemType = ItemTypesTestVisual.FirstOrDefault(x => x.ItemTypeID == CurrentTestVisualItem.ItemType);
                    }
                    else
                    {
                        itemType = new ItemTypeModel { ItemTypeID = CurrentTestVisualItem.Id };
                    }
                    break;

                case (int)Categories.MPIEquipment:
                    if (CurrentMpiItem.ItemType != 0)
                    {
                        itemType = ItemTypesMPI.FirstOrDefault(x => x.ItemTypeID == CurrentMpiItem.ItemType);
                    }
                    else
                    {
                        itemType = new ItemTypeModel { ItemTypeID = CurrentMpiItem.Id };
                    }
                    break;
                case (int)Categories.DyePenEquipment:
                    if (CurrentDyePenItem.ItemType != 0)
                    {
                        itemType = ItemTypesDyePen.FirstOrDefault(x => x.ItemTypeID == CurrentDyePenItem.ItemType);
                    }
                    else
                    {
                        itemType = new ItemTypeModel { ItemTypeID = CurrentDyePenItem.Id };
                    }
                    break;
                case (int)Categories.Visual:
                    if (CurrentVisualItem.ItemType != 0)
                    {
                        itemType = ItemTypesVisual.FirstOrDefault(x => x.ItemTypeID == CurrentVisualItem.ItemType);
                    }
                    else
                    {
                        itemType = new ItemTypeModel { ItemTypeID = CurrentVisualItem.Id };
                    }
                    break;
                case (int)Categories.UltraSonic:
                    if (CurrentUltraSonicItem.ItemType != 0)
                    {
                        itemType = ItemTypesUltraSonic.FirstOrDefault(x => x.ItemTypeID == CurrentUltraSonicItem.ItemType);
                    }
                    else
                    {
                        itemType = new ItemTypeModel { ItemTypeID = CurrentUltraSonicItem.Id };
                    }
                    break;
                // Container looks its type up in the _itemTypes field. AnomalyVisualEquipment and
                // RopeAccess below use the ItemTypes property instead, and all three read
                // CurrentItem.
                case (int)Categories.Container:
                    if (CurrentItem.ItemType != 0)
                    {
                        itemType = _itemTypes.FirstOrDefault(x => x.ItemTypeID == CurrentItem.ItemType);
                    }
                    else
                    {
                        itemType = new ItemTypeModel { ItemTypeID = CurrentItem.Id };
                    }
                    break;
                case (int)Categories.EddyCurrent:
                    if (CurrentEddyItem.ItemType != 0)
                    {
                        itemType = ItemTypesEddyCurrent.FirstOrDefault(x => x.ItemTypeID == CurrentEddyItem.ItemType);
                    }
                    else
                    {
                        itemType = new ItemTypeModel { ItemTypeID = CurrentEddyItem.Id };
                    }
                    break;
                case (int)Categories.QuarantineRegister:
                    if (CurrentQuarantineItem.ItemType != 0)
                    {
                        itemType = ItemTypesQuarantine.FirstOrDefault(x => x.ItemTypeID == CurrentQuarantineItem.ItemType);
                    }
                    else
                    {
                        itemType = new ItemTypeModel { ItemTypeID = CurrentQuarantineItem.Id };
                    }
                    break;
                case (int)Categories.RejectedRegister:
                    if (CurrentRejectedItem.ItemType != 0)
                    {
                        itemType = ItemTypesRejected.FirstOrDefault(x => x.ItemTypeID == CurrentRejectedItem.ItemType);
                    }
                    else
                    {
                        itemType = new ItemTypeModel { ItemTypeID = CurrentRejectedItem.Id };
                    }
                    break;

                case (int)Categories.AnomalyVisualEquipment:
                    if (CurrentItem.ItemType != 0)
                    {
                        itemType = ItemTypes.FirstOrDefault(x => x.ItemTypeID == CurrentItem.ItemType);
                    }
                    else
                    {
                        itemType = new ItemTypeModel { ItemTypeID = CurrentItem.Id };
                    }
                    break;

                case (int)Categories.RopeAccess:
                    if (CurrentItem.ItemType != 0)
                    {
                        itemType = ItemTypes.FirstOrDefault(x => x.ItemTypeID == CurrentItem.ItemType);
                    }
                    else
                    {
                        itemType = new ItemTypeModel { ItemTypeID = CurrentItem.Id };
                    }
                    break;
            }
            StandardsViewModel viewModel = new StandardsViewModel(itemType);
            // Dispatcher.Invoke runs the close and the refresh on the UI thread, whichever thread
            // raises OnCompleted.
            viewModel.OnCompleted += (s, e) =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    standardPopup.Close();
                    // The refresh reads the Selected* item type for CurrentCategory, not the
                    // itemType handed to the dialog. For TestVisual, CurrentCategory has already
                    // been switched above.
                    SetStandardsList();
                });
            };

            standardPopup.DataContext = viewModel;
            // ShowDialog blocks here until the popup closes, which includes the Close call in the
            // completion handler.
            standardPopup.ShowDialog();
        }

        /// <summary>
        /// Works like the standards command but only resolves a type for TestVisual and
        /// TestVisualEquipment. Every other category passes an empty ItemTypeModel to SOPViewModel.
        /// </summary>
        private void ExecuteAddNewSOPCommand(object obj)
        {
            sopPopup = new Views.frmAddNewSOP();
            ItemTypeModel itemType = new ItemTypeModel();
            switch (CurrentCategory)
            {

                // Same category switch as in the standards command, so CurrentCategory can change
                // before SetSOPList runs.
                case (int)Categories.TestVisual:
                    itemType = SelectedItemType;
                    CurrentCategory = SelectedCategories?.FirstOrDefault()?.CategoryId ?? CurrentCategory;
                    break;

                case (int)Categories.TestVisualEquipment:
                    if (CurrentTestVisualItem.ItemType != 0)
                    {
                        itemType = ItemTypesTestVisual.FirstOrDefault(x => x.ItemTypeID == CurrentTestVisualItem.ItemType);
                    }
                    else
                    {
                        itemType = new ItemTypeModel { ItemTypeID = CurrentTestVisualItem.Id };
                    }
                    break;
            }
            // The job number goes to the SOP view model as a string, through ToString.
            SOPViewModel viewModel = new SOPViewModel(itemType, FetchDataParam.jobNo.ToString());
            viewModel.OnCompleted += (s, e) =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    sopPopup.Close();
                    SetSOPList();
                });
            };

            sopPopup.DataContext = viewModel;
            sopPopup.ShowDialog();
        }
        /// <summary>
        /// Reloads standards lists by item type. The first block refreshes the shared Standards
        /// list whenever SelectedItemType is set with a positive ItemTypeID, whatever the category.
        /// The switch then refreshes the list for CurrentCategory. Each query filters on ItemTypeID
        /// when it is non-zero and falls back to the model's Id otherwise, so ItemTypeID 0 with Id
        /// 15 queries type 15. Results are ordered newest CreatedOn first. A category with no case,
        /// such as TestVisual, only gets the first block.
        /// </summary>
        private void SetStandardsList()
        {
            if (SelectedItemType != null && SelectedItemType.ItemTypeID > 0)
            {
                var allStandardsList = new DAL.Standards().Get(new StandardModel
                {
                    ItemtypeID = SelectedItemType.ItemTypeID != 0 ? SelectedItemType.ItemTypeID : SelectedItemType.Id
                });
                Standards = allStandardsList.OrderByDescending(x => x.CreatedOn).ToList();
            }
            switch (CurrentCategory)
            {

                // TestVisualEquipment fills both _allStandardsListTestVisual and
                // StandardsTestVisual. Each comes from its own call with the same filter, so the
                // two hold separate list instances.
                case (int)Categories.TestVisualEquipment:

                    var allStandardsListTestVisual = new DAL.Standards().Get(new StandardModel
                    {
                        ItemtypeID = SelectedItemTypeTestVisual.ItemTypeID != 0 ? SelectedItemTypeTestVisual.ItemTypeID : SelectedItemTypeTestVisual.Id
                    });
                    _allStandardsListTestVisual = allStandardsListTestVisual.OrderByDescending(x => x.CreatedOn).ToList();

                    var StandardsListTestVisual = new DAL.Standards().Get(new StandardModel
                    {
                        ItemtypeID = SelectedItemTypeTestVisual.ItemTypeID != 0 ? SelectedItemTypeTestVisual.ItemTypeID : SelectedItemTypeTestVisual.Id
                    });
                    StandardsTestVisual = StandardsListTestVisual.OrderByDescending(x => x.CreatedOn).ToList();
                    break;

                case (int)Categories.MPIEquipment:
                    var StandardsListMPI = new DAL.Standards().Get(new StandardModel
                    {
                        ItemtypeID = SelectedItemTypeMPI.ItemTypeID != 0 ? SelectedItemTypeMPI.ItemTypeID : SelectedItemTypeMPI.Id
                    });
                    StandardsMPI = StandardsListMPI.OrderByDescending(x => x.CreatedOn).ToList();
                    break;
                case (int)Categories.DyePenEquipment:
                    var StandardsListDyePen = new DAL.Standards().Get(new StandardModel
                    {
                        ItemtypeID = SelectedItemTypeDyePen.ItemTypeID != 0 ? SelectedItemTypeDyePen.ItemTypeID : SelectedItemTypeDyePen.Id
                    });
                    StandardsDyePen = StandardsListDyePen.OrderByDescending(x => x.CreatedOn).ToList();
                    break;

                case (int)Categories.Visual:
                    var StandardsListVisual = new DAL.Standards().Get(new StandardModel
                    {
                        ItemtypeID = SelectedVisualItemType.ItemTypeID != 0 ? SelectedVisualItemType.ItemTypeID : SelectedVisualItemType.Id
                    });
                    StandardsVisual = StandardsListVisual.OrderByDescending(x => x.CreatedOn).ToList();
                    break;

                case (int)Categories.UltraSonic:
                    var StandardsListUltraSonic = new DAL.Standards().Get(new StandardModel
                    {
                        ItemtypeID = SelectedUltraSonicItemType.ItemTypeID != 0 ? SelectedUltraSonicItemType.ItemTypeID : SelectedUltraSonicItemType.Id
                    });
                    StandardsUltraSonic = StandardsListUltraSonic.OrderByDescending(x => x.CreatedOn).ToList();
                    break;

                // Container, AnomalyVisualEquipment and RopeAccess all filter on SelectedItemType,
                // the same selection the block above the switch uses.
                case (int)Categories.Container:
                    var StandardsListContainer = new DAL.Standards().Get(new StandardModel
                    {
                        ItemtypeID = SelectedItemType.ItemTypeID != 0 ? SelectedItemType.ItemTypeID : SelectedItemType.Id
                    });
                    StandardsContainer = StandardsListContainer.OrderByDescending(x => x.CreatedOn).ToList();
                    break;
                case (int)Categories.EddyCurrent:
                    var StandardsListEddyCurrent = new DAL.Standards().Get(new StandardModel
                    {
                        ItemtypeID = SelectedItemTypeEddyCurrent.ItemTypeID != 0 ? SelectedItemTypeEddyCurrent.ItemTypeID : SelectedItemTypeEddyCurrent.Id
                    });
                    StandardsEddyCurrent = StandardsListEddyCurrent.OrderByDescending(x => x.CreatedOn).ToList();
                    break;
                case (int)Categories.QuarantineRegister:
                    var StandardsListQuarantine = new DAL.Standards().Get(new StandardModel
                    {
                        ItemtypeID = SelectedItemTypeQuarantine.ItemTypeID != 0 ? SelectedItemTypeQuarantine.ItemTypeID : SelectedItemTypeQuarantine.Id
                    });
                    StandardsQuarantine = StandardsListQuarantine.OrderByDescending(x => x.CreatedOn).ToList();
                    break;
                case (int)Categories.RejectedRegister:
                    var StandardsListRejected = new DAL.Standards().Get(new StandardModel
                    {
                        ItemtypeID = SelectedItemTypeRejected.ItemTypeID != 0 ? SelectedItemTypeRejected.ItemTypeID : SelectedItemTypeRejected.Id
                    });
                    StandardsRejected = StandardsListRejected.OrderByDescending(x => x.CreatedOn).ToList();
                    break;

                case (int)Categories.AnomalyVisualEquipment:
                    var StandardsListAnomalyVisual = new DAL.Standards().Get(new StandardModel
                    {
                        ItemtypeID = SelectedItemType.ItemTypeID != 0 ? SelectedItemType.ItemTypeID : SelectedItemType.Id
                    });
                    StandardsAnomalyVisual = StandardsListAnomalyVisual.OrderByDescending(x => x.CreatedOn).ToList();
                    break;

                case (int)Categories.RopeAccess:
                    var StandardsListRopeAccess = new DAL.Standards().Get(new StandardModel
                    {
                        ItemtypeID = SelectedItemType.ItemTypeID != 0 ? SelectedItemType.ItemTypeID : SelectedItemType.Id
                    });
                    StandardsRopeAccess = StandardsListRopeAccess.OrderByDescending(x => x.CreatedOn).ToList();
                    break;

            }
        }
        /// <summary>
        /// Only TestVisualEquipment reloads SOPs. For every other value of CurrentCategory the SOPs
        /// list is left as it was.
        /// </summary>
        private void SetSOPList()
        {

            switch (CurrentCategory)
            {

                case (int)Categories.TestVisualEquipment:
                    var list = new SOPDAL().Get(new SOPModel { ItemtypeId = SelectedItemTypeTestVisual.ItemTypeID != 0 ? SelectedItemTypeTestVisual.ItemTypeID : SelectedItemTypeTestVisual.Id });
                    SOPs = list.OrderByDescending(x => x.CreatedOn).ToList();
                    break;
            }
        }

        /// <summary>
        /// Opens the location dialog in add mode. Completion closes the dialog on the UI thread and
        /// then reads the sender. A null sender is treated as failure and shows an error box. Any
        /// other sender reloads the rig's locations.
        /// </summary>
        private void ExecuteAddNewLocationCommand(object obj)
        {
            locationPopup = new Views.frmAddEditLocation();
            var viewModel = new LocationViewModel(true);
            viewModel.IsAddNew = true;
            viewModel.OnCompleted += (sender, e) =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    locationPopup.Close();
                    if (sender == null)
                    {
                        frmMessageBox frmMessageBoxObj = new frmMessageBox
                        {
                            Message = "Process Not Completed Successfully",
                            Title = "Adding New Location",
                            SubmitText = "OK",
                            CancelText = "Cancel"
                        };
                        frmMessageBoxObj.ShowDialog();
                    }
                    else
                    {
                        // A new ObservableCollection replaces the old one rather than the old one
                        // being edited. The query keeps rows for the current rig with locationid
                        // of 0 or more, sorted by location name.
                        LocationsList = new System.Collections.ObjectModel.ObservableCollection<LocationModel>(
                                                                SQLite.GetAll<LocationModel>("", "SELECT * FROM location l WHERE l.rigid = " + FetchDataParam.rigId + " AND l.locationid >= 0 ORDER BY l.locationname"));
                    }
                });
            };

            locationPopup.DataContext = viewModel;
            locationPopup.ShowDialog();
        }
        /// <summary>
        /// Runs the same location query as the add-location handler and replaces LocationsList. It
        /// then refreshes the default collection view of the new collection.
        /// </summary>
        public void ReloadLocations()
        {
            LocationsList = new System.Collections.ObjectModel.ObservableCollection<LocationModel>(
                                                                  SQLite.GetAll<LocationModel>("", "SELECT * FROM location l WHERE l.rigid = " + FetchDataParam.rigId + " AND l.locationid >= 0 ORDER BY l.locationname"));
            // GetDefaultView can return null, and in that case the method stops without a refresh.
            var view = System.Windows.Data.CollectionViewSource.GetDefaultView(LocationsList);
            if (view == null)
            {
                return;
            }

            view.Refresh();
        }

        /// <summary>
        /// Opens the inspection unit dialog with the first selected category preset. If
        /// SelectedCategories is empty, FirstOrDefault gives null for SelectedCategory.
        /// </summary>
        private void ExecuteInsepctionUnitAddCommand(object obj)
        {
            unitDialog = new Views.frmInspectionUnitAddDialog();

            var viewModel = new InspectionUnitViewModel();
            viewModel.SelectedCategory = SelectedCategories.FirstOrDefault();

            // Removing the handler before adding it keeps at most one subscription of
            // UnitViewModel_OnCompleted on this view model.
            viewModel.OnCompleted -= UnitViewModel_OnCompleted;
            viewModel.OnCompleted += UnitViewModel_OnCompleted;

            unitDialog.DataContext = viewModel;
            unitDialog.ShowDialog();
        }
        /// <summary>
        /// Shared completion handler for the unit dialogs. It casts the sender to
        /// InspectionUnitModel, where a null sender stays null and a sender of another type throws
        /// InvalidCastException. It shows the success box first, then closes one open dialog, then
        /// reloads the units list for CurrentCategory.
        /// </summary>
        private void UnitViewModel_OnCompleted(object sender, EventArgs e)
        {
            DORVERIX.Entities.InspectionUnitModel unit = (DORVERIX.Entities.InspectionUnitModel)sender;
            new Views.frmMessageBox
            {
                Message = "Unit saved successfully!",
                BoxTitle = "Inspection Management System",
                SubmitText = "Ok"
            }.ShowDialog();

            // Only the first visible dialog is closed, checked in the order UFI, EddyCurrent, then
            // the general unit dialog.
            if (unitDialogUFI != null && unitDialogUFI.IsVisible)
            {
                unitDialogUFI.Close();
            }
            else if (unitDialogEddyCurrent != null && unitDialogEddyCurrent.IsVisible)
            {
                unitDialogEddyCurrent.Close();
            }
            else if (unitDialog != null && unitDialog.IsVisible)
            {
                unitDialog.Close();
            }

            // One data access object and one comparer serve whichever case runs.
            DAL.InspectionUnit inspectionUnitDAL = new DAL.InspectionUnit();
            CustomUnitComparer comparer = new CustomUnitComparer();

            // Container, AnomalyVisualEquipment, RopeAccess and TestVisual have no case here, so
            // their unit lists are not reloaded.
            switch (CurrentCategory)
            {
                case (int)Categories.TestVisualEquipment:
                    // Units are fetched by CategoryId = CurrentCategory. OrderBy uses the element
                    // itself as key, so CustomUnitComparer alone sets the order, and equal units
                    // keep their fetched order because OrderBy is stable.
                    InspectionUnitsTestVisual = new System.Collections.ObjectModel.
                        ObservableCollection<DORVERIX.Entities.InspectionUnitModel>(inspectionUnitDAL.
                        Get(new InspectionUnitModel { CategoryId = CurrentCategory }).OrderBy(y => y, comparer)
                        );
                    break;
                case (int)Categories.MPIEquipment:
                    InspectionUnitsMPI = new System.Collections.ObjectModel.
                        ObservableCollection<DORVERIX.Entities.InspectionUnitModel>(inspectionUnitDAL.
                        Get(new InspectionUnitModel { CategoryId = CurrentCategory }).OrderBy(y => y, comparer)
                        );
                    break;
                case (int)Categories.DyePenEquipment:
                    InspectionUnitsDyePen = new System.Collections.ObjectModel.
                        ObservableCollection<DORVERIX.Entities.InspectionUnitModel>(inspectionUnitDAL.
                        Get(new InspectionUnitModel { CategoryId = CurrentCategory }).OrderBy(y => y, comparer)
                        );
                    break;
                case (int)Categories.Visual:
                    InspectionUnitsVisual = new System.Collections.ObjectModel.
                        ObservableCollection<DORVERIX.Entities.InspectionUnitModel>(inspectionUnitDAL.
                        Get(new InspectionUnitModel { CategoryId = CurrentCategory }).OrderBy(y => y, comparer)
                        );
                    break;
                case (int)Categories.UltraSonic:
                    InspectionUnitsUltraSonic = new System.Collections.ObjectModel.
                        ObservableCollection<DORVERIX.Entities.InspectionUnitModel>(inspectionUnitDAL.
                        Get(new InspectionUnitModel { CategoryId = CurrentCategory }).OrderBy(y => y, comparer)
                        );
                    break;
                case (int)Categories.EddyCurrent:
                    InspectionUnitsEddyCurrent = new System.Collections.ObjectModel.
                        ObservableCollection<DORVERIX.Entities.InspectionUnitModel>(inspectionUnitDAL.
                        Get(new InspectionUnitModel { CategoryId = CurrentCategory }).OrderBy(y => y, comparer)
                        );
                    break;
                case (int)Categories.QuarantineRegister:
                    InspectionUnitsQuarantine = new System.Collections.ObjectModel.
                        ObservableCollection<DORVERIX.Entities.InspectionUnitModel>(inspectionUnitDAL.
                        Get(new InspectionUnitModel { CategoryId = CurrentCategory }).OrderBy(y => y, comparer)
                        );
                    break;
                case (int)Categories.RejectedRegister:
                    InspectionUnitsRejected = new System.Collections.ObjectModel.
                        ObservableCollection<DORVERIX.Entities.InspectionUnitModel>(inspectionUnitDAL.
                        Get(new InspectionUnitModel { CategoryId = CurrentCategory }).OrderBy(y => y, comparer)
                        );
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Gives a form of a serial number for comparison. Null, empty or whitespace-only input
        /// returns an empty string. Otherwise the text is lowercased with the current culture,
        /// trimmed of surrounding whitespace, and stripped of space characters only. Example: " AB
        /// 12\tC " becomes "ab12\tc", because the inner tab stays.
        /// </summary>
        private string NormalizeSerial(string serialNo)
        {
            if (string.IsNullOrWhiteSpace(serialNo))
                return string.Empty;
            
            return serialNo.ToLower().Trim().Replace(" ", "");
        }
        /// <summary>
        /// Moves the quarantine item to the test register. CurrentItem is set to the same object as
        /// CurrentQuarantineItem, so the changes below apply to it too. A null item does nothing. A
        /// progress bar is shown before the background task starts, and every outcome closes it on
        /// the UI thread.
        /// </summary>
        private void ExecuteMoveToTestCommand(object obj)
        {
            CurrentItem= CurrentQuarantineItem;
            if (!(CurrentItem is null))
            {
                InspectionItem inspectionItemDAL = new InspectionItem();
                // JobNo is set on the item before it is copied, so the saved model carries the
                // current job.
                CurrentItem.JobNo = FetchDataParam.jobNo;

                Views.frmProgressBar progressBar = new Views.frmProgressBar();
                progressBar.IsIndeterminate = true;
                progressBar.Progress = 0;
                progressBar.Show();
                progressBar.Start();

                Task.Factory.StartNew(() =>
                {
                    bool isSaved = false;
                    try
                    {
                        // The subcategory is looked up by name. If no row matches, FirstOrDefault
                        // gives null and reading Id throws NullReferenceException, which the catch
                        // below shows as a message.
                        CurrentItem.SubCategoryId = new SubCategory().Get(new SubCategoryModel() { Name = "Test Item Register" }).FirstOrDefault().Id;
                        // CopyTo builds the InspectionItemModel that is saved and synced. The
                        // pictures and events below use this copy's Id.
                        var currentModel = LiftingGear_Windows.Classes.CommonMethods.CopyTo<InspectionItemModel>(CurrentItem);
                        // A return above zero counts as a successful local save. Zero or less
                        // shows the "Process Failed" box and skips the picture and sync steps.
                        if (inspectionItemDAL.InsertUpdate(currentModel) > 0)
                        {
                            if (CurrentItem.InspectionItemPictures != null)
                            {
                                foreach (var item in CurrentItem.InspectionItemPictures)
                                {
                                    // Only new pictures (Id 0) or changed ones (IsUpdated above
                                    // zero) are written, each linked to the saved item's Id.
                                    if (item.Id == 0 || item.IsUpdated > 0)
                                    {
                                        item.ItemMasterId = currentModel.Id;
                                        new LiftingGear_Windows.DAL.InspectionItemPictures().InsertUpdate(item);
                                    }
                                }
                            }
                            // OnItemSaved is raised from the background thread before syncing, so
                            // listeners hear of the local save even when the sync later fails.
                            OnItemSaved?.Invoke(currentModel, null);
                            isSaved = true;

                            // The saved item is synced on its own, and a result of 1 or more
                            // counts as success.
                            int result = inspectionItemDAL.Sync(new List<InspectionItemModel>() { currentModel }, false);
                            if (result >= 1)
                            {
                                // GetUnsync returns unsynced pictures for the whole table. They
                                // are narrowed to this item's ItemMasterId, and each gets its
                                // local Id as text in SyncId before the picture sync.
                                List<InspectionItemPicturesModel> picturesToSync = SQLite.GetUnsync<InspectionItemPicturesModel>("Inspection_Item_Pictures");
                                int picResult = 0;

                                if (picturesToSync.Count > 0)
                                {
                                    picturesToSync = picturesToSync.Where(x => x.ItemMasterId == currentModel.Id).ToList();

                                    foreach (var item in picturesToSync)
                                    {
                                        item.SyncId = item.Id.ToString();
                                    }

                                    picResult = new InspectionItemPictures().Sync(picturesToSync);
                                }

                                // Raised on the background thread once the item sync has
                                // succeeded.
                                OnItemSynced?.Invoke(currentModel, null);

                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    progressBar.Close();

                                    Views.frmMessageBox frmMessageBoxObj = new Views.frmMessageBox
                                    {
                                        Message = "Item Moved to Test Register and Synced Successfully.",
                                        BoxTitle = "Inspection Management System",
                                        SubmitText = "Ok",
                                        CancelText = "Cancel"
                                    };

                                    frmMessageBoxObj.ShowDialog();

                                    // OnCompleted fires only on the full success path, on the UI
                                    // thread, after the user closes the message box. The failure
                                    // paths never raise it.
                                    OnCompleted?.Invoke(currentModel, null);
                                });
                            }
                            else
                            {
                                // The item sync failed, but the local save stands, so the message
                                // asks for a later sync.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    progressBar.Close();

                                    Views.frmMessageBox frmMessageBoxObj = new Views.frmMessageBox
                                    {
                                        Message = "Item not Synced. Please Sync Later",
                                        BoxTitle = "Inspection Management System",
                                        SubmitText = "Ok, Got It",
                                        CancelText = "Cancel"
                                    };

                                    frmMessageBoxObj.ShowDialog();
                                });
                            }
                        }
                        else
                        {
                            // Reached when InsertUpdate returned zero or less. Nothing was synced,
                            // so only the failure box is shown.
                            isSaved = false;

                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Close();

                                Views.frmMessageBox frmMessageBoxObj = new Views.frmMessageBox
                                {
                                    Message = "Process Failed. Try Again Later",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok, Got It",
                                    CancelText = "Cancel"
                                };

                                frmMessageBoxObj.ShowDialog();
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception thrown inside the task ends here, and its message is shown
                        // as the box text.
                        isSaved = false;

                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();

                            Views.frmMessageBox frmMessageBoxObj = new Views.frmMessageBox
                            {
                                Message = ex.Message,
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok, Got It",
                                CancelText = "Cancel"
                            };

                            frmMessageBoxObj.ShowDialog();
                        });
                    }
                });
            }
        }
    }
}
