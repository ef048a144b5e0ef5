/*
 * Backs the item type list screen. It loads every stored item type, with its category type and
 * linked categories, into OriginalList and shows one page of that list at a time through
 * ItemsCollection. ApplyPagination is the one place that rebuilds ItemsCollection: it filters
 * OriginalList by Keyword and slices it by CurrentPage and PageSize, so changes to OriginalList
 * appear only after it runs. The add and edit commands point a frmAddEditItemType dialog at this
 * view model. The save commands write the item type and its category links locally, push it
 * through Sync, report the outcome, close the dialog and update both lists. SelectedCategories is
 * the checklist the dialogs share; it is rebuilt or re-checked before each dialog opens and read
 * when saving.
 */
using ApiManager.Requests;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using DORVERIX.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Data.SQLite;

namespace LiftingGear_Windows.ViewModels
{
    public class ItemTypeViewModel: BaseViewModel
    {

        /// <summary>
        /// Created once here, so AddEditForm.Close in the save paths has an instance even before
        /// any dialog opens. ExecuteAddCommand and ExecuteEditCommand replace it with a fresh form
        /// each time, and a save closes whichever form was opened last.
        /// </summary>
        frmAddEditItemType AddEditForm = new frmAddEditItemType();
        private ObservableCollection<ItemTypeDataModel> _itemsCollection;
        /// <summary>
        /// The full, unpaged set of rows that filtering and paging read from. ItemsCollection only
        /// holds the current page, so a row added only to ItemsCollection is dropped at the next
        /// ApplyPagination.
        /// </summary>
        private List<ItemTypeDataModel> OriginalList = new List<ItemTypeDataModel>();
        /// <summary>
        /// One entry per category, with IsSelected driving the dialog's checklist; the save
        /// commands send the checked IDs as the item type's category links.
        /// </summary>
        private List<MultipleChoiceItem> _selectedCategories;

        private ItemTypePopupModel _popupModel;
        public List<MultipleChoiceItem> SelectedCategories
        {
            get { return _selectedCategories; }
            set { SetProperty(ref _selectedCategories, value); }
        }
        public List<CategoryModel> CategoryList { get; set; }
        public List<CategoryTypeModel> CategoryTypeList { get; set; }
        /// <summary>
        /// Starts as every category type and is narrowed to the single type named "Audit" when one
        /// exists; see loadAuditCategories.
        /// </summary>
        public List<CategoryTypeModel> CategoryTypeListForAudit { get; set; }
        public List<ItemTypeModel> ItemTypeList { get; set; }
        public ObservableCollection<ItemTypeDataModel> ItemsCollection
        {
            get { return _itemsCollection; }
            set { SetProperty(ref _itemsCollection, value); }
        }

        /// <summary>
        /// The item type the dialog was opened for. ExecuteSaveCommand falls back to it when the
        /// popup's name is blank, and compares its Id and ItemTypeID with any stored item type of
        /// the same name.
        /// </summary>
        public ItemTypeModel CurrentModel { get; set; }
        /// <summary>
        /// Holds the ItemType being edited in the dialog; ExecuteAddCommand replaces it, and its
        /// ItemType is reset after a successful ExecuteSaveCommand.
        /// </summary>
        public ItemTypePopupModel PopupModel { get; set; }

        private ItemType db;
        private Manufacturer ManuDb;

        public ICommand AddCommand { get; private set; }
        public ICommand EditCommand { get; set; }

        public ICommand SaveCommand { get; set; }

        public ICommand BackCommand { get; set; }

        public ICommand PopupSaveCommand { get; set; }

        private string _keyword;

        /// <summary>
        /// Changing the search text returns to page 1 and re-filters. Setting CurrentPage runs
        /// ApplyPagination only when the page actually changes, so the explicit call here covers
        /// the case where the page was already 1.
        /// </summary>
        public string Keyword
        {
            get { return _keyword; }
            set
            {
                SetProperty(ref _keyword, value);
                CurrentPage = 1; // search karte waqt page 1 pe reset karo
                ApplyPagination();
            }
        }

        public event EventHandler OnCompleted;
        public event EventHandler OnBackPressed;



        /// <summary>
        /// Builds the initial state from the local store in order: categories for the checklist,
        /// category types, then item types with their links. Passing cat pre-checks that category
        /// and presets CurrentModel's category type; with cat null everything stays unchecked.
        /// </summary>
        public ItemTypeViewModel(CategoryModel cat = null)
        {


            AddCommand = new RelayCommand(ExecuteAddCommand);
            SaveCommand = new RelayCommand(ExecuteSaveCommand);
            PopupSaveCommand = new RelayCommand(ExecutePopupSaveCommand);
            BackCommand = new RelayCommand(ExecuteBackCommand);
            EditCommand = new RelayCommand(ExecuteEditCommand);

            FirstPageCommand = new RelayCommand(ExecuteFirstPageCommand);
            PreviousPageCommand = new RelayCommand(ExecutePreviousPageCommand);
            NextPageCommand = new RelayCommand(ExecuteNextPageCommand);
            LastPageCommand = new RelayCommand(ExecuteLastPageCommand);


            db = new ItemType();
            CategoryList = new List<CategoryModel>();
            CategoryTypeList = new List<CategoryTypeModel>();
            CategoryTypeListForAudit = new List<CategoryTypeModel>();
            ItemTypeList = new List<ItemTypeModel>();
            ItemsCollection = new ObservableCollection<ItemTypeDataModel>();
            CurrentModel = new ItemTypeModel();
            PopupModel = new ItemTypePopupModel();


            // Every category starts unchecked; the cat branch below flips at most one entry, the
            // first whose ID equals cat.CategoryId.
            CategoryList = new Category().Get(null);
            SelectedCategories = CategoryList.Select(c => new MultipleChoiceItem
            {
                ID = c.CategoryId,
                ChoiceName = c.CategoryName,
                IsSelected = false // default no check
            }).ToList();

            
            if (cat != null) // Edit karte waqt check lagao
            {
                var selected = SelectedCategories.FirstOrDefault(x => x.ID == cat.CategoryId);
                if (selected != null)
                    selected.IsSelected = true;
            }


            // CurrentModel.CategoryTypeId is set only when cat's category type is found in the
            // loaded list; otherwise it keeps the value from new ItemTypeModel().
            CategoryTypeList = new CategoryType().Get(null);
            if (cat != null && CategoryTypeList != null && CategoryTypeList.Count > 0)
            {
                var currentCatType = CategoryTypeList.FirstOrDefault(x => x.CategoryTypeId == cat.CategoryTypeId);
                if (currentCatType != null)
                {
                    CurrentModel.CategoryTypeId = currentCatType.CategoryTypeId;
                }
            }


            // Sorted by Name so OriginalList, and therefore every page, is in alphabetical order
            // before any filtering.
            ItemTypeList = db.Get(null);
            ItemTypeList = ItemTypeList.OrderBy(x => x.Name).ToList();


            // Each row pairs the item type with its category type and its category links. The
            // category type is null when CategoryTypeId matches none loaded, and the links come
            // from one ItemTypeCategory query per item type.
            foreach (var item in ItemTypeList)
            {
                var dataModel = new ItemTypeDataModel
                {
                    ItemType = item,
                    CategoryType = CategoryTypeList.Where(x => x.CategoryTypeId == item.CategoryTypeId).FirstOrDefault(),
                    Categories = new ItemTypeCategory().Get(new ItemTypeCategoryModel
                    {
                        ItemtypeId = item.ItemTypeID
                    })
                };
                ItemsCollection.Add(dataModel);
            }

            // Snapshot of the full list, taken before pagination; from here on ItemsCollection
            // serves as the page view of this list.
            OriginalList = ItemsCollection.ToList();


            // loadAuditCategories appends rows to ItemsCollection, but ApplyPagination then clears
            // ItemsCollection and refills it from OriginalList, so the first page shown comes from
            // OriginalList only.
            loadAuditCategories();
            ApplyPagination();

        }

        /// <summary>
        /// Sets CategoryTypeListForAudit to all category types, or to a one-element list holding
        /// the type named exactly "Audit" when it exists. It then re-reads the item types and
        /// appends a row for each to ItemsCollection. A row gets a CategoryType only when its
        /// CategoryTypeId matches that narrowed list, so with an Audit type present every other
        /// item type gets null. OriginalList is not touched here.
        /// </summary>
        public void loadAuditCategories()
        {
            CategoryTypeListForAudit = new CategoryType().Get(null);
            // FirstOrDefault yields null when no type has the exact name "Audit", which keeps the
            // full list assigned on the line above.
            var auditCategory = new CategoryType().Get(null).FirstOrDefault(x => x.CategoryTypeName == "Audit");
            if (auditCategory != null)
            {
                CategoryTypeListForAudit = new List<CategoryTypeModel> { auditCategory };
            }


            ItemTypeList = db.Get(null);
            ItemTypeList = ItemTypeList.OrderBy(x => x.Name).ToList();


            foreach (var item in ItemTypeList)
            {
                var dataModel = new ItemTypeDataModel
                {
                    ItemType = item,
                    CategoryType = CategoryTypeListForAudit.Where(x => x.CategoryTypeId == item.CategoryTypeId).FirstOrDefault(),
                    Categories = new ItemTypeCategory().Get(new ItemTypeCategoryModel
                    {
                        ItemtypeId = item.ItemTypeID
                    })
                };
                ItemsCollection.Add(dataModel);
            }

            
        }

        /// <summary>
        /// Saves the dialog's item type on the calling thread. It validates, writes the item type,
        /// fills in its SyncId, adds a link for each checked category, syncs, reports the result
        /// and updates the in-memory lists. Unlike ExecuteSaveCommand, it stamps ModifiedBy with
        /// the logged-in user and adds links without a prior DeleteAll.
        /// </summary>
        private void ExecutePopupSaveCommand(object obj)
        {
            // The category type is checked before the name here, the reverse of
            // ExecuteSaveCommand; a failed check shows a plain MessageBox and saves nothing.
            if (PopupModel.ItemType.CategoryTypeId <= 0)
            {
                MessageBox.Show("Please Select Category Type");
                return;
            }
            else if (string.IsNullOrEmpty(PopupModel.ItemType.Name))
            {
                MessageBox.Show("Please Enter Item Type Name");
                return;
            }
            // Captured before any write, so the links and the API payload use the same checked
            // categories.
            var selectedItems = SelectedCategories.Where(x => x.IsSelected == true).ToList();

            frmSyncProgress progressBar = new frmSyncProgress();
            progressBar.Show();


            // apiModel is built before InsertUpdate runs, so it carries the Id and fields as they
            // stand now; changes made by the writes below are not copied into it.
            ItemTypeRequestModel apiModel = CommonMethods.CopyTo<ItemTypeRequestModel>(PopupModel.ItemType);
            apiModel.SyncId = PopupModel.ItemType.Id;
            apiModel.CategoryId = selectedItems.Select(x => x.ID).ToList();
            apiModel.ModifiedBy = GetLoginParameter.UserId;



            // A result above 0 counts as a successful local write. At 0 or less, all further work
            // is skipped, the progress window is closed and OnCompleted is raised with a null
            // sender.
            int result = db.InsertUpdate(PopupModel.ItemType);
            if (result > 0)
            {

                // A record without a SyncId gets its own local Id as SyncId, which takes a second
                // InsertUpdate to store.
                if (string.IsNullOrEmpty(PopupModel.ItemType.SyncId))
                {
                    PopupModel.ItemType.SyncId = PopupModel.ItemType.Id.ToString();
                    db.InsertUpdate(PopupModel.ItemType);
                }


                foreach (var item in selectedItems)
                {
                    ItemTypeCategoryModel model = new ItemTypeCategoryModel()
                    {
                        CategoryId = item.ID,
                        ItemtypeId = PopupModel.ItemType.ItemTypeID,
                        ItemtypeCategoryId = 0,
                        LocalItemTypeId = PopupModel.ItemType.Id
                    };
                    new ItemTypeCategory().InsertUpdate(model);
                }




                // Sync's return value is added to the local write result, and the messages below
                // read the total. A write of 1 plus a sync of 1 gives 2 and the synced message; a
                // sync returning 0 leaves 1 and the offline message.
                result += db.Sync(new List<ItemTypeRequestModel> { apiModel });


                Application.Current.Dispatcher.Invoke(() =>
                {
                    progressBar.Close();
                    // The dialog is closed in both branches, since the record is stored locally
                    // either way.
                    if (result >= 2)
                    {
                        new frmMessageBox()
                        {
                            Message = "Item Type Saved and Synced Successfully",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok",
                            CancelText = "Cancel"
                        }.ShowDialog();

                        AddEditForm.Close();
                    }
                    else
                    {
                        new frmMessageBox()
                        {
                            Message = "The Record saved offline. Internet is not available now, it will sync only once there is active internet connection.",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok, Got It",
                            CancelText = "Cancel"
                        }.ShowDialog();
                        AddEditForm.Close();
                    }
                });

                // A new item type (ItemTypeID still 0) is re-read by local Id and added only to
                // OriginalList; ApplyPagination then decides whether it appears on the current
                // page.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (PopupModel.ItemType.ItemTypeID == 0)
                    {
                        var updatedItemType = new ItemType().Get(new ItemTypeModel { Id = PopupModel.ItemType.Id }).FirstOrDefault();
                        var dataModel = new ItemTypeDataModel
                        {
                            ItemType = updatedItemType,
                            CategoryType = CategoryTypeList.Where(x => x.CategoryTypeId == PopupModel.ItemType.CategoryTypeId).FirstOrDefault(),
                            Categories = new ItemTypeCategory().Get(new ItemTypeCategoryModel
                            {
                                ItemtypeId = updatedItemType.ItemTypeID
                            })
                        };

                        OriginalList.Add(dataModel);
                    }
                    else
                    {
                        // An existing item type's row is looked up on the current page and
                        // refreshed, and the same values are copied to the OriginalList entry with
                        // that ItemTypeID. If the row is not on the current page, neither list
                        // changes before ApplyPagination.
                        ItemTypeDataModel existingModel = ItemsCollection.Where(x => x.ItemType.ItemTypeID == PopupModel.ItemType.ItemTypeID).FirstOrDefault();
                        if (existingModel != null)
                        {
                            existingModel.CategoryType = CategoryTypeList.Where(x => x.CategoryTypeId == PopupModel.ItemType.CategoryTypeId).FirstOrDefault();
                            existingModel.Categories = new ItemTypeCategory().Get(new ItemTypeCategoryModel
                            {
                                ItemtypeId = PopupModel.ItemType.ItemTypeID
                            });

                            ItemTypeDataModel matchingModel = OriginalList.Where(x => x.ItemType.ItemTypeID == PopupModel.ItemType.ItemTypeID).FirstOrDefault();
                            if (matchingModel != null)
                            {
                                matchingModel.CategoryType = existingModel.CategoryType;
                                matchingModel.Categories = existingModel.Categories;
                            }
                        }
                    }
                    ApplyPagination();
                });

                // The saved item type is passed as the event sender; handlers get no EventArgs.
                OnCompleted?.Invoke(PopupModel.ItemType, null);
            }
            else
            {
                progressBar.Close();
                OnCompleted?.Invoke(null, null);
            }
        }


        /// <summary>
        /// Opens the dialog for the row passed as the command parameter, which must be an
        /// ItemTypeDataModel or the cast throws. PopupModel.ItemType is set to the row's own
        /// ItemTypeModel instance, so the dialog works on that object, not a copy.
        /// </summary>
        private void ExecuteEditCommand(object obj)
        {
            ItemTypeDataModel itemTypeDataModel = (ItemTypeDataModel)obj;
            CurrentModel = itemTypeDataModel.ItemType;
            foreach (var item in SelectedCategories)
            {
                int Count = 0;
                // A category is checked when the row has at least one link to it. Every other
                // entry is unchecked, which clears state left from a previous dialog.
                Count = itemTypeDataModel.Categories.Where(x => x.CategoryId == item.ID).Count();
                item.IsSelected = Count > 0;
            }
            PopupModel.ItemType = itemTypeDataModel.ItemType;
            PopupModel.ItemType.IsNew = false;

            AddEditForm = new frmAddEditItemType();
            AddEditForm.DataContext = this;

            
            AddEditForm.ShowDialog();
        }


        

        /// <summary>
        /// Prepares a blank dialog. The checklist is cleared and rebuilt with every category
        /// unchecked, and fresh CurrentModel and PopupModel instances are marked IsNew.
        /// </summary>
        private void ExecuteAddCommand(object obj)
        {
            // The existing list instance is emptied and refilled rather than replaced, so
            // references to SelectedCategories stay valid.
            SelectedCategories.Clear();
            foreach (var model in CategoryList)
            {
                SelectedCategories.Add(new MultipleChoiceItem()
                {
                    ID = model.CategoryId,
                    ChoiceName = model.CategoryName,
                    IsSelected = false
                });
            }
            CurrentModel = new ItemTypeModel();
            PopupModel = new ItemTypePopupModel();

            CurrentModel.IsNew = true;
            PopupModel.ItemType.IsNew = true;

            AddEditForm = new frmAddEditItemType();
            AddEditForm.DataContext = this;

            AddEditForm.ShowDialog();
        }

        /// <summary>
        /// The main save path. Validation and the duplicate-name check run on the UI thread. The
        /// writes, category links and sync run on a background task, and every UI step after that
        /// goes through the dispatcher.
        /// </summary>
        private void ExecuteSaveCommand(object obj)
        {
            
            var selectedItems = SelectedCategories.Where(x => x.IsSelected == true).ToList();

            // When the popup's name is blank but CurrentModel has one, the popup is pointed at
            // CurrentModel and saved from it.
            if (string.IsNullOrWhiteSpace(PopupModel.ItemType.Name) && !string.IsNullOrEmpty(CurrentModel.Name))
            {
                PopupModel.ItemType = CurrentModel;
            }

            if (string.IsNullOrEmpty(PopupModel.ItemType.Name))
            {
                new frmMessageBox()
                {
                    Message = "Please Enter Item Type Name",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok",
                    CancelText = "Cancel"
                }.ShowDialog();
                
                return;
            }
            else if (PopupModel.ItemType.CategoryTypeId <= 0)
            {
                new frmMessageBox()
                {
                    Message = "Please Select Category Type",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok",
                    CancelText = "Cancel"
                }.ShowDialog();    
                
                return;
            }

            // A name that already exists is treated in two ways. While editing a stored item type
            // (CurrentModel.ItemTypeID > 0) whose own row holds the name, the save takes over that
            // row's identity and updates it. Otherwise a stored match blocks the save, so no second
            // row with the same name is created and no other item type is overwritten.
            var existing = db.GetExistingItemType(PopupModel.ItemType.Name);

            if (existing != null && existing.Id > 0 && CurrentModel.ItemTypeID > 0 && existing.Id == CurrentModel.Id)
            {

                PopupModel.ItemType.ItemTypeID = existing.ItemTypeID;
                PopupModel.ItemType.Id = existing.Id;
                PopupModel.ItemType.SyncId = existing.SyncId;
                PopupModel.ItemType.CreatedBy = existing.CreatedBy;
                PopupModel.ItemType.IsNew = existing.IsNew;
            }
            else if (existing != null && existing.Id > 0 && existing.ItemTypeID > 0)
            {
                new frmMessageBox()
                {
                    Message = "Item type ‘" + PopupModel.ItemType.Name + "’ already exists. Please select it from the dropdown.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok",
                    CancelText = "Cancel"
                }.ShowDialog();

                return;
            }

                // Shown before the background work starts; it is closed from the dispatcher in
                // both the success and failure branches of the task.
                frmSyncProgress progressBar = new frmSyncProgress();
            progressBar.Show();

            // Everything after this point runs off the UI thread. Dialogs and collections are
            // touched only inside Dispatcher.Invoke, and OnCompleted is raised on the worker
            // thread.
            Task.Factory.StartNew(() =>
            {
                int result = db.InsertUpdate(PopupModel.ItemType);

                if (result > 0)
                {
                    // A record has no sync identity yet when SyncId is empty or "0". It then gets
                    // its local Id as SyncId and, if ItemTypeID is still 0, the next number after
                    // the stored maximum: with a maximum of 41 the new ItemTypeID is 42. A second
                    // InsertUpdate stores both.
                    if (string.IsNullOrEmpty(PopupModel.ItemType.SyncId) || PopupModel.ItemType.SyncId == "0")
                    {
                        PopupModel.ItemType.SyncId = PopupModel.ItemType.Id.ToString();
                        PopupModel.ItemType.ItemTypeID = (PopupModel.ItemType.ItemTypeID == 0) ? GetItemTypeIDMax() + 1 : PopupModel.ItemType.ItemTypeID;
                        db.InsertUpdate(PopupModel.ItemType);
                    }


                    List<ItemTypeCategoryModel> categories = new List<ItemTypeCategoryModel>();
                    if(PopupModel.ItemType.ItemTypeID > 0)
                    {
                        // Links are rebuilt from scratch: every stored link for this ItemTypeID is
                        // deleted, then one is written per checked category. The earlier in-memory
                        // links, when found, supply ItemtypeCategoryId values to reuse.
                        new ItemTypeCategory().DeleteAll(PopupModel.ItemType.ItemTypeID);

                        ItemTypeDataModel model = OriginalList.Where(x => x.ItemType.Id == PopupModel.ItemType.ItemTypeID).FirstOrDefault();
                        if(model != null)
                            categories = model.Categories;
                    }


                    foreach (var item in selectedItems)
                    {
                        // Each link uses ItemTypeID as its item type key, or the local Id while
                        // ItemTypeID is 0. It reuses the earlier link ID for the same category and
                        // CurrentModel.ItemTypeID, or 0 when there is none.
                        ItemTypeCategoryModel model = new ItemTypeCategoryModel()
                        {
                            CategoryId = item.ID,
                            ItemtypeId = PopupModel.ItemType.ItemTypeID == 0 ? PopupModel.ItemType.Id : PopupModel.ItemType.ItemTypeID,
                            ItemtypeCategoryId = categories.FirstOrDefault(x => x.CategoryId == item.ID && x.ItemtypeId == CurrentModel.ItemTypeID)?.ItemtypeCategoryId ?? 0,
                            LocalItemTypeId = PopupModel.ItemType.Id
                        };
                        new ItemTypeCategory().InsertUpdate(model);
                    }




                    // The payload is copied after the local writes, so it carries the ItemTypeID
                    // and SyncId assigned above. Its SyncId is then set to the local Id and its
                    // CategoryId to the checked category IDs.
                    ItemTypeRequestModel apiModel = CommonMethods.CopyTo<ItemTypeRequestModel>(PopupModel.ItemType);
                    apiModel.SyncId = PopupModel.ItemType.Id;
                    apiModel.CategoryId = selectedItems.Select(x => x.ID).ToList();
                    // As in ExecutePopupSaveCommand, the sync result is added to the write result,
                    // and a total of 2 or more selects the synced message.
                    result += db.Sync(new List<ItemTypeRequestModel> { apiModel });

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();
                        if (result >= 2)
                        {
                            new frmMessageBox()
                            {
                                Message = "Item Type Saved and Synced Successfully",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok",
                                CancelText = "Cancel"
                            }.ShowDialog();
                            AddEditForm.Close();
                        }
                        else
                        {
                            new frmMessageBox()
                            {
                                Message = "The Record saved offline. Internet is not available now, it will sync only once there is active internet connection.",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok, Got It",
                                CancelText = "Cancel"
                            }.ShowDialog();
                            AddEditForm.Close();
                        }
                    });

                    // Both branches re-read the saved row by local Id and build a fresh data
                    // model. They then update the row with the same ItemTypeID in ItemsCollection
                    // and in OriginalList, or add it where it is missing. The first branch runs
                    // while ItemTypeID is still 0, the second when the local Id is positive; if
                    // neither holds, only ApplyPagination runs.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (PopupModel.ItemType.ItemTypeID == 0)
                        {
                            var updatedItemType = new ItemType().Get(new ItemTypeModel { Id = PopupModel.ItemType.Id }).FirstOrDefault();
                            var dataModel = new ItemTypeDataModel
                            {
                                ItemType = updatedItemType,
                                CategoryType = CategoryTypeList.Where(x => x.CategoryTypeId == PopupModel.ItemType.CategoryTypeId).FirstOrDefault(),
                                Categories = new ItemTypeCategory().Get(new ItemTypeCategoryModel
                                {
                                    ItemtypeId = updatedItemType.ItemTypeID
                                })
                            };

                            var find = ItemsCollection.FirstOrDefault(x => x.ItemType.ItemTypeID == updatedItemType.ItemTypeID);
                            if(find != null)
                            {
                                find.CategoryType = dataModel.CategoryType;
                                find.Categories = dataModel.Categories;
                                find.ItemType = dataModel.ItemType;
                            }
                            else
                            {
                                ItemsCollection.Add(dataModel);
                            }

                            var existingModel = OriginalList.FirstOrDefault(x => x.ItemType.ItemTypeID == updatedItemType.ItemTypeID);
                            if (existingModel == null)
                            {                                
                                OriginalList.Add(dataModel);
                            }
                            else
                            {
                                existingModel.ItemType = dataModel.ItemType;
                                existingModel.CategoryType = dataModel.CategoryType;
                                existingModel.Categories = dataModel.Categories;
                            }
                        }
                        else if (PopupModel.ItemType.Id > 0)
                        {
                            var updatedItemType = new ItemType().Get(new ItemTypeModel { Id = PopupModel.ItemType.Id }).FirstOrDefault();
                            var dataModel = new ItemTypeDataModel
                            {
                                ItemType = updatedItemType,
                                CategoryType = CategoryTypeList.Where(x => x.CategoryTypeId == PopupModel.ItemType.CategoryTypeId).FirstOrDefault(),
                                Categories = new ItemTypeCategory().Get(new ItemTypeCategoryModel
                                {
                                    ItemtypeId = updatedItemType.ItemTypeID
                                })
                            };

                            var find = ItemsCollection.FirstOrDefault(x => x.ItemType.ItemTypeID == updatedItemType.ItemTypeID);
                            if (find != null)
                            {
                                find.CategoryType = dataModel.CategoryType;
                                find.Categories = dataModel.Categories;
                                find.ItemType = dataModel.ItemType;
                            }
                            else
                            {
                                ItemsCollection.Add(dataModel);
                            }

                            var existingModel = OriginalList.FirstOrDefault(x => x.ItemType.ItemTypeID == updatedItemType.ItemTypeID);
                            if (existingModel == null)
                            {
                                OriginalList.Add(dataModel);
                            }
                            else
                            {
                                existingModel.CategoryType = dataModel.CategoryType;
                                existingModel.Categories = dataModel.Categories;
                                existingModel.ItemType = dataModel.ItemType;
                            }
                        }
                        // Rebuilds the visible page from OriginalList, replacing anything added to
                        // ItemsCollection above with the filtered, paged view.
                        ApplyPagination();
                    });

                    // PopupModel.ItemType is replaced before OnCompleted fires, so handlers
                    // receive the new empty model as sender, not the saved one.
                    PopupModel.ItemType = new ItemTypeModel();
                    OnCompleted?.Invoke(PopupModel.ItemType, null);                    
                }
                else
                {
                    // A local write result of 0 or less shows the failure message and closes the
                    // dialog; nothing is synced and the lists are unchanged.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();
                        new frmMessageBox()
                        {
                            Message = "Item Type Not Saved Properly. Try Again Later",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok",
                            CancelText = "Cancel"
                        }.ShowDialog();
                        AddEditForm.Close();
                    });
                }
            });
            
        }

        /// <summary>
        /// The highest stored ItemTypeID as returned by GetMaxItemTypeID; ExecuteSaveCommand adds 1
        /// to it for new records.
        /// </summary>
        private int GetItemTypeIDMax()
        {
            return db.GetMaxItemTypeID();
        }

        /// <summary>
        /// Looks up the first stored item type with this exact name and category type, reading
        /// ItemTypeID, Id, SyncId and CategoryTypeId. Returns null when no row matches. A NULL
        /// SyncId becomes null, and Name is filled from the argument, not from the row. The
        /// connection, command and reader are disposed when the method returns.
        /// </summary>
        public ItemTypeModel GetExistingItemType(string itemTypeName, int categoryTypeId)
        {
            using (SQLiteConnection con = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                con.Open();
                // Both values are bound as parameters, so the name is never pasted into the SQL
                // text; with LIMIT 1, duplicates return whichever row SQLite yields first.
                using (SQLiteCommand cmd = new SQLiteCommand(@" 

            SELECT it.ItemTypeID, it.Id, it.SyncId, it.CategoryTypeId 

            FROM ItemType it 

            WHERE it.Name = @Name 

              AND it.CategoryTypeId = @CategoryTypeId 

            LIMIT 1", con))
                {
                    cmd.Parameters.AddWithValue("@Name", itemTypeName);
                    cmd.Parameters.AddWithValue("@CategoryTypeId", categoryTypeId);

                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            return new ItemTypeModel
                            {
                                ItemTypeID = reader.GetInt32(0),
                                Id = reader.GetInt32(1),
                                SyncId = reader.IsDBNull(2) ? null : reader.GetString(2),
                                CategoryTypeId = reader.GetInt32(3),
                                Name = itemTypeName
                            };
                        }
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Only raises OnBackPressed with a null sender; the listener decides what going back does.
        /// </summary>
        private void ExecuteBackCommand(object obj)
        {
            OnBackPressed?.Invoke(null, null);
        }


        #region Pagging

        // Pagination Commands
        public ICommand FirstPageCommand { get; private set; }
        public ICommand PreviousPageCommand { get; private set; }
        public ICommand NextPageCommand { get; private set; }
        public ICommand LastPageCommand { get; private set; }

        // Pagination Properties
        private int _currentPage = 1;
        /// <summary>
        /// Page size defaults to 100 rows; CurrentPage is 1-based.
        /// </summary>
        private int _pageSize = 100;
        private int _totalPages = 0;
        private int _totalItems = 0;
        private bool _hasNextPage = false;
        private bool _hasPreviousPage = false;
        /// <summary>
        /// A different page re-slices OriginalList at once; SetProperty's result skips the rebuild
        /// when the value is unchanged.
        /// </summary>
        public int CurrentPage
        {
            get => _currentPage;
            set
            {
                if (SetProperty(ref _currentPage, value))
                {
                    ApplyPagination();
                }
            }
        }

        /// <summary>
        /// A new page size returns to page 1 and rebuilds; as with Keyword, the explicit
        /// ApplyPagination covers the case where the page was already 1.
        /// </summary>
        public int PageSize
        {
            get => _pageSize;
            set
            {
                if (SetProperty(ref _pageSize, value))
                {
                    CurrentPage = 1;
                    ApplyPagination();
                }
            }
        }

        public int TotalPages
        {
            get => _totalPages;
            set => SetProperty(ref _totalPages, value);
        }

        public int TotalItems
        {
            get => _totalItems;
            set => SetProperty(ref _totalItems, value);
        }
        public bool HasNextPage
        {
            get => _hasNextPage;
            set => SetProperty(ref _hasNextPage, value);
        }

        public bool HasPreviousPage
        {
            get => _hasPreviousPage;
            set => SetProperty(ref _hasPreviousPage, value);
        }

        // Pagination Command Methods
        private void ExecuteFirstPageCommand(object obj)
        {
            // Each paging command checks its bound first, so at the first or last page it changes
            // nothing and triggers no rebuild.
            if (CurrentPage > 1)
            {
                CurrentPage = 1;
            }
        }

        private void ExecutePreviousPageCommand(object obj)
        {
            if (CurrentPage > 1)
            {
                CurrentPage--;
            }
        }

        private void ExecuteNextPageCommand(object obj)
        {
            // With TotalPages 0 the check fails for any page of 1 or more, so an empty result
            // never advances.
            if (CurrentPage < TotalPages)
            {
                CurrentPage++;
            }
        }

        private void ExecuteLastPageCommand(object obj)
        {
            if (CurrentPage < TotalPages)
            {
                CurrentPage = TotalPages;
            }
        }

        /// <summary>
        /// Recomputes the page view from OriginalList: filter by Keyword, count, clamp CurrentPage,
        /// then copy one page into ItemsCollection. Clamping goes through the CurrentPage setter,
        /// which runs this method again for the clamped page before the outer call continues.
        /// </summary>
        private void ApplyPagination()
        {
            // search matches are de-duplicated by ItemType.Name (case-insensitive)
            var filtered = string.IsNullOrEmpty(Keyword)
                ? OriginalList
                : OriginalList.Where(x => 
                    (x.ItemType?.Name ?? string.Empty).ToLower().Contains(Keyword.ToLower()) || 
                    (x.CategoryType?.CategoryTypeName ?? string.Empty).ToLower().Contains(Keyword.ToLower()))
                    .GroupBy(x => x.ItemType?.Name?.ToLower() ?? string.Empty)
                    .Select(g => g.First())
                    .ToList();

            // With 250 matching rows and PageSize 100, TotalPages is Ceiling(2.5) = 3. With no
            // matches TotalPages is 0 and neither clamp below applies, so CurrentPage keeps its
            // value and the page is simply empty.
            TotalItems = filtered.Count;
            TotalPages = (int)Math.Ceiling(TotalItems / (double)PageSize);

            // After a search shrinks the results, a page past the end is pulled back to the last
            // page; for example, page 5 with 3 pages becomes page 3.
            if (CurrentPage > TotalPages && TotalPages > 0)
                CurrentPage = TotalPages;
            else if (CurrentPage < 1 && TotalPages > 0)
                CurrentPage = 1;

            // Derived from the clamped page, so on a single page both flags are false.
            HasPreviousPage = CurrentPage > 1;
            HasNextPage = CurrentPage < TotalPages;

            // Page 3 of 250 rows at 100 per page skips 200 and takes the remaining 50.
            int skip = (CurrentPage - 1) * PageSize;
            var paged = filtered.Skip(skip).Take(PageSize).ToList();

            // The same ObservableCollection instance is cleared and refilled item by item, so
            // bound views see the change through collection notifications.
            ItemsCollection.Clear();
            foreach (var item in paged)
            {
                ItemsCollection.Add(item);
            }
        }
        #endregion 
    }
}
