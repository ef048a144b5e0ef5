/*
 * Lists the manufacturers linked to one item type, filters and pages them in memory, and adds,
 * edits, unlinks and saves them through a modal dialog that uses this view model as its
 * DataContext. Setting SelectedItemTypeForView runs LoadData, which fills OriginalList with one
 * row per linked manufacturer. ApplyPagination then filters that list by Keyword and copies one
 * page into ItemsCollection, and the CurrentPage, PageSize and Keyword setters each rerun it. Save
 * writes the manufacturer and its new links on a background task, syncs them, and merges the
 * result into OriginalList on the UI thread.
 */
using ApiManager.Requests;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Zentanor.RennoVo;

namespace LiftingGear_Windows.ViewModels
{
    /// <summary>
    /// The list screen and frmAddEditManufacturer share one instance, so the dialog reads and edits
    /// CurrentModel and SelectedItemTypes held here.
    /// </summary>
    public class ItemTypeManufacturerViewModel:BaseViewModel
    {
        /// <summary>
        /// Raised by BackCommand with a null sender and null arguments.
        /// </summary>
        public event EventHandler OnBackPressed;
        /// <summary>
        /// Raised from the background save task rather than the UI thread, with a boxed bool as the
        /// sender: true after a successful local save, false otherwise.
        /// </summary>
        public event EventHandler OnCompleted;
        /// <summary>
        /// Holds only the rows of the current page; the full loaded set lives in OriginalList.
        /// </summary>
        private ObservableCollection<ItemTypeManufacturerDataModel> _itemsCollection;
        private ItemTypeManufacturerDataModel _currentModel;

        private CategoryTypeModel _selectedCategoryType;
        private ItemTypeModel _selectedItemType;
        private ItemTypeModel _selectedItemTypeForView;
        /// <summary>
        /// Item types chosen in the dialog. The SelectedItemType setter appends to it, and
        /// RemoveItemType removes from it.
        /// </summary>
        private ObservableCollection<ItemTypeModel> _selectedItemTypes;
        private List<ItemTypeModel> _itemTypes;
        private string _keyword;

        #region Pagination
        /// <summary>
        /// Paging starts on page 1 with 100 rows per page; the totals stay at zero until
        /// ApplyPagination runs over a non-empty OriginalList.
        /// </summary>
        private int _currentPage = 1;
        private int _pageSize = 100;
        private int _totalPages = 0;
        private int _totalItems = 0;
        private bool _hasNextPage = false;
        private bool _hasPreviousPage = false;

        public int CurrentPage
        {
            get => _currentPage;
            set
            {
                // ApplyPagination runs only when SetProperty reports a change. ApplyPagination may
                // itself assign CurrentPage while clamping, which re-enters this setter once more.
                if (SetProperty(ref _currentPage, value))
                {
                    ApplyPagination();
                }
            }
        }

        public int PageSize
        {
            get => _pageSize;
            set
            {
                if (SetProperty(ref _pageSize, value))
                {
                    // Returning to page 1 also repaginates when the page was not already 1, so
                    // ApplyPagination can run twice here.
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

        public string Keyword
        {
            get => _keyword;
            set
            {
                // Unlike the paging setters, this repaginates on every assignment, even when the
                // keyword is unchanged.
                SetProperty(ref _keyword, value);
                CurrentPage = 1; // Reset to first page on search
                ApplyPagination();
            }
        }

        public ICommand FirstPageCommand { get; private set; }
        public ICommand PreviousPageCommand { get; private set; }
        public ICommand NextPageCommand { get; private set; }
        public ICommand LastPageCommand { get; private set; }
        #endregion

        /// <summary>
        /// Set to true only when the constructor receives an item type.
        /// </summary>
        public bool isPopup { get; set; }
        /// <summary>
        /// Choosing a category replaces ItemTypes with that category's item types sorted by name; a
        /// null category leaves ItemTypes as it was.
        /// </summary>
        public CategoryTypeModel SelectedCategoryType
        {
            get => _selectedCategoryType; set

            {
                SetProperty(ref _selectedCategoryType, value);
                if (value == null)
                    return;
                List<ItemTypeModel> ItemTypeLastList = new ItemType().Get(new ItemTypeModel() { CategoryTypeId = value.CategoryTypeId });
                ItemTypes = ItemTypeLastList.OrderBy(x => x.Name).ToList();
            }
        }

        public List<CategoryTypeModel> CategoryTypes { get; set; }

        /// <summary>
        /// Acts as an accumulating picker: each non-null selection is added to SelectedItemTypes
        /// unless an entry with the same Id is already there. Note that RemoveItemType matches on
        /// ItemTypeID, not Id.
        /// </summary>
        public ItemTypeModel SelectedItemType
        {
            get => _selectedItemType; set
            { SetProperty(ref _selectedItemType, value);
                if (_selectedItemType!=null)              
                {
                    if (SelectedItemTypes.Count(x => x.Id == _selectedItemType.Id) <= 0)
                        SelectedItemTypes.Add(_selectedItemType);
                }
            
            
            }

        }

        /// <summary>
        /// Every assignment reloads the list through LoadData; assigning null clears OriginalList
        /// and ItemsCollection.
        /// </summary>
        public ItemTypeModel SelectedItemTypeForView
        {
            get => _selectedItemTypeForView; set
            { SetProperty(ref _selectedItemTypeForView, value);
            
                LoadData();

            }

        }

        public ObservableCollection<ItemTypeModel> SelectedItemTypes
        {
            get => _selectedItemTypes; set { SetProperty(ref _selectedItemTypes, value); }

        }

        public List<ItemTypeModel> ItemTypes
        {
            get => _itemTypes; set
            {
                SetProperty(ref _itemTypes, value);
            }
        }

        /// <summary>
        /// All item types sorted by name, loaded once in the constructor.
        /// </summary>
        public List<ItemTypeModel> AllItemTypes { get; set; }
        /// <summary>
        /// The unfiltered rows from the last LoadData, which ApplyPagination filters and pages and
        /// which Save and RemoveItemType update in place.
        /// </summary>
        public List<ItemTypeManufacturerDataModel> OriginalList { get; set; }

        /// <summary>
        /// LoadData overwrites this for each manufacturer, so afterwards it holds the links of the
        /// last manufacturer loaded; Save takes its first entry for a newly added row.
        /// </summary>
        public List<ItemTypeManufacturerModel> ItemsList { get; set; }
        public ObservableCollection<ItemTypeManufacturerDataModel> ItemsCollection
        {
            get => _itemsCollection;
            set => SetProperty(ref _itemsCollection, value);
        }

        public ItemTypeManufacturerDataModel CurrentModel
        {
            get => _currentModel;
            set => SetProperty(ref _currentModel, value);
        }

        // Commands
        public ICommand AddCommand { get; private set; }
        public ICommand EditCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand BackCommand { get; set; }
        #region Constructor
        /// <summary>
        /// Shared by the background save task for the second write, the read-back and the
        /// maximum-id lookup.
        /// </summary>
        private LiftingGear_Windows.DAL.Manufacturer ManuDb;
        /// <summary>
        /// Replaced by a new form before each add or edit, and closed by Save on both success and
        /// failure.
        /// </summary>
        private frmAddEditManufacturer AddEditForm = new frmAddEditManufacturer();

        /// <summary>
        /// An optional item type narrows CategoryTypes to that type's category, selects the
        /// category and adds the type to SelectedItemTypes. This is the only path that sets
        /// isPopup.
        /// </summary>
        public ItemTypeManufacturerViewModel(ItemTypeModel _itemType = null)
        {
            ItemsList = new List<ItemTypeManufacturerModel>();
            ItemsCollection = new ObservableCollection<ItemTypeManufacturerDataModel>();
            CurrentModel = new ItemTypeManufacturerDataModel();
            SelectedItemTypes = new ObservableCollection<ItemTypeModel>();
            CategoryTypes = new List<CategoryTypeModel>();
            OriginalList = new List<ItemTypeManufacturerDataModel>();
            isPopup = false;
            ManuDb = new LiftingGear_Windows.DAL.Manufacturer();
            // Initialize commands
            AddCommand = new RelayCommand(ExecuteAddCommand);
            EditCommand = new RelayCommand(ExecuteEditCommand);
            SaveCommand = new RelayCommand(ExecuteSaveCommand);
            BackCommand = new RelayCommand(ExecuteBackCommand);
            FirstPageCommand = new RelayCommand(ExecuteFirstPageCommand);
            PreviousPageCommand = new RelayCommand(ExecutePreviousPageCommand);
            NextPageCommand = new RelayCommand(ExecuteNextPageCommand);
            LastPageCommand = new RelayCommand(ExecuteLastPageCommand);
            CategoryTypes = new CategoryType().Get(null);
            AllItemTypes = new List<ItemTypeModel>();
            // Get(null) is used here to load every item type, and the result is sorted by name.
            AllItemTypes = new ItemType().Get(null).OrderBy(x => x.Name).ToList();
            ItemTypes = CommonMethods.CopyToList<ItemTypeModel>(AllItemTypes);
            if (_itemType != null)
            {
                CategoryTypes = CategoryTypes.Where(x => x.CategoryTypeId == _itemType.CategoryTypeId).ToList();
                // Selecting the category replaces the ItemTypes list just assigned with only that
                // category's types.
                SelectedCategoryType = CategoryTypes.FirstOrDefault();
                SelectedItemType = _itemType;
                isPopup = true;

            }

              // SelectedItemTypeForView is still null here, so LoadData only clears the lists and
              // ApplyPagination returns early on the empty OriginalList.
              LoadData();
        }
        #endregion

        #region Pagination Methods
        /// <summary>
        /// These four commands only bound-check; the CurrentPage setter does the repaging. For
        /// example, with TotalPages 3 and CurrentPage 3, Next and Last do nothing.
        /// </summary>
        private void ExecuteFirstPageCommand(object obj)
        {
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
        /// Returns early on a null or empty OriginalList, leaving the totals and paging flags from
        /// the previous run unchanged; LoadData has already emptied ItemsCollection in that case.
        /// </summary>
        private void ApplyPagination()
        {
            if (OriginalList == null || !OriginalList.Any()) return;

            // Filter by Keyword
            var filteredList = string.IsNullOrEmpty(Keyword) 
                ? OriginalList 
                : OriginalList.Where(x => 
                    (x.Manufacturer?.ManufactureName ?? string.Empty).ToLower().Contains(Keyword.ToLower()) ||
                    (x.Manufacturer?.Address ?? string.Empty).ToLower().Contains(Keyword.ToLower()) ||
                    (x.ItemTypes?.Any(it => (it?.Name ?? string.Empty).ToLower().Contains(Keyword.ToLower())) ?? false)
                ).ToList();

            TotalItems = filteredList.Count;
            // For example, 250 matches at PageSize 100 gives ceil(2.5) = 3 pages.
            TotalPages = (int)Math.Ceiling((double)TotalItems / PageSize);

            // Ensure current page doesn't exceed total pages
            if (CurrentPage > TotalPages && TotalPages > 0) CurrentPage = TotalPages;
            else if (CurrentPage < 1 && TotalPages > 0) CurrentPage = 1;

            HasPreviousPage = CurrentPage > 1;
            HasNextPage = CurrentPage < TotalPages;

            // On page 3 of 250 matches this skips 200 and takes the remaining 50.
            int skip = (CurrentPage - 1) * PageSize;
            var pagedList = filteredList.Skip(skip).Take(PageSize).ToList();

            // Refills the existing collection instead of assigning a new one, so bindings to this
            // instance see the change.
            ItemsCollection.Clear();
            foreach (var item in pagedList)
            {
                ItemsCollection.Add(item);
            }
        }
        #endregion

        /// <summary>
        /// With no item type in view nothing is loaded. Otherwise one row is built per manufacturer
        /// linked to that type, and each row lists every item type that manufacturer is linked to,
        /// not only the viewed one.
        /// </summary>
        private void LoadData()
        {
            ItemsCollection.Clear();
            OriginalList.Clear();
            if (SelectedItemTypeForView == null)
                ApplyPagination();
            else
            {
                // The viewed type's ItemTypeID is written into the subquery text, which selects
                // the manufacturer ids linked to it in item_type_manufacturer.
                var ManufacturerList = Zentanor.RennoVo.SQLiteManager.SQLite.GetAll<ManufacturerModel>("Manufacturer", "select * from manufacturer where manufactureid in (select manufacturerid from item_type_manufacturer where itemtypeid = " + SelectedItemTypeForView.ItemTypeID + ")");
                foreach (ManufacturerModel Manufacturer in ManufacturerList)
                {
                    ItemTypeManufacturerDataModel model = new ItemTypeManufacturerDataModel() { Manufacturer = Manufacturer };
                    model.ItemTypes = new List<ItemTypeModel>();
                    // Fetches all links of this manufacturer across every item type.
                    ItemsList = new LiftingGear_Windows.DAL.ItemTypeManufacturer().Get(new ItemTypeManufacturerModel() { ManufacturerId = Manufacturer.ManufactureId });
                    foreach (var item in ItemsList)
                    {
                        // Overwritten on each pass, so the row keeps the manufacturer's last link.
                        model.ItemTypeManufacturer = item;
                        // FirstOrDefault adds null when no item type matches the link; the keyword
                        // filter's null checks tolerate such entries.
                        model.ItemTypes.Add(new LiftingGear_Windows.DAL.ItemType().Get(new ItemTypeModel() { ItemTypeID = item.ItemTypeId }).FirstOrDefault());
                    }
                    OriginalList.Add(model);
                   
                  
                  
                }
                ApplyPagination();


            }


        }
        /// <summary>
        /// Requires CurrentModel.Manufacturer to be set, as it is during an edit. The type leaves
        /// SelectedItemTypes at once on the UI thread, while the link row is deleted on a
        /// background task. Only after a successful delete does the manufacturer's OriginalList row
        /// lose that type and the page get rebuilt on the dispatcher.
        /// </summary>
        public void RemoveItemType(int id)
        {
            // Captured before the task starts, so the delete uses the manufacturer being edited
            // even if CurrentModel is replaced meanwhile.
            var ManId = CurrentModel.Manufacturer.ManufactureId;
            var itemType = SelectedItemTypes.FirstOrDefault(x => x.ItemTypeID == id);
            if (itemType == null)
                return;
            SelectedItemTypes.Remove(itemType);

            System.Threading.Tasks.Task.Factory.StartNew((() =>
            {
                var status = new ItemTypeManufacturer().Delete(id, ManId);
                if (status > 0)
                {
                    var Finalmodel = OriginalList.FirstOrDefault(x => x.Manufacturer.ManufactureId == ManId);
                    if (Finalmodel != null)
                    {
                        var itemmodel = Finalmodel.ItemTypes.FirstOrDefault(x => x.ItemTypeID == id);

                        if (itemmodel != null)
                        {
                            Finalmodel.ItemTypes.Remove(itemmodel);
                        }
                        var index = OriginalList.IndexOf(Finalmodel);
                        // The row is replaced by a new instance with the same values, so the page
                        // rebuilt below holds a different object from the one already shown.
                        OriginalList[index] = new ItemTypeManufacturerDataModel()
                        { Manufacturer = Finalmodel.Manufacturer, ItemTypes = Finalmodel.ItemTypes, ItemTypeManufacturer = Finalmodel.ItemTypeManufacturer };
                    }

                    System.Windows.Application.Current.Dispatcher.Invoke((() =>
                {
                    ApplyPagination();
                }));
                }
       
            }));
        }
        /// <summary>
        /// Expects the clicked row as the parameter. CurrentModel becomes that same row object, so
        /// edits in the dialog change the OriginalList entry directly. IsNew false makes Save
        /// exclude this manufacturer's own id from the duplicate check. ShowDialog blocks until the
        /// form closes.
        /// </summary>
        private void ExecuteEditCommand(object obj)
        {
            SelectedItemTypes.Clear();
            CurrentModel = obj as ItemTypeManufacturerDataModel;
            CurrentModel.Manufacturer.IsNew = false;
            foreach (var item in CurrentModel.ItemTypes)
            {
                SelectedItemTypes.Add(item);
            }
      
            AddEditForm = new frmAddEditManufacturer();
            AddEditForm.DataContext = this;
            AddEditForm.ShowDialog();
        }

        private void ExecuteAddCommand(object obj)
        {

            // Adding needs a viewed item type with a positive Id. Its category is selected, which
            // reloads ItemTypes, and the type becomes the first selected type of a fresh
            // CurrentModel.
            if (SelectedItemTypeForView != null && SelectedItemTypeForView.Id > 0)
            {
                SelectedCategoryType = CategoryTypes.Where(x => x.CategoryTypeId == SelectedItemTypeForView.CategoryTypeId).FirstOrDefault();
                SelectedItemTypes.Clear();
                SelectedItemType = SelectedItemTypeForView;
                CurrentModel = new ItemTypeManufacturerDataModel();
                CurrentModel.Manufacturer.IsNew = true;
                AddEditForm = new frmAddEditManufacturer();
                AddEditForm.DataContext = this;
                AddEditForm.ShowDialog();
            }else

            {
                new frmMessageBox() { Message = "Please Select Item Type",  SubmitText = "Ok, Got It" }.ShowDialog();

            }
          

        }
        /// <summary>
        /// Returns true when a manufacturer whose lowercased name equals the trimmed, lowercased
        /// input is linked to itemTypeId, so "Acme " matches a stored "ACME". When
        /// excludeManufacturerId is given, that manufacturer is ignored, which stops an edit from
        /// matching itself. Each call opens its own connection.
        /// </summary>
        public bool CheckIfExists(string manufactureName, int itemTypeId, int? excludeManufacturerId = null)
        {
            const string query = @"
        SELECT COUNT(1)  
        FROM Manufacturer 
        WHERE LOWER(ManufactureName) = @ManufactureName  
        AND EXISTS ( 
            SELECT 1  
            FROM Item_Type_Manufacturer  
            WHERE Item_Type_Manufacturer.ItemTypeId = @ItemTypeId  
            AND Item_Type_Manufacturer.ManufacturerId = Manufacturer.ManufactureId 
        )";
            // The exclusion is appended after the EXISTS subquery closes, so it filters the outer
            // Manufacturer rows.
            var extendedQuery = excludeManufacturerId.HasValue
                ? query + " AND Manufacturer.ManufactureId != @ExcludeId"
                : query;

            using (var conn = new System.Data.SQLite.SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();
                using (var cmd = new System.Data.SQLite.SQLiteCommand(extendedQuery, conn))
                {
                    cmd.Parameters.AddWithValue("@ManufactureName", manufactureName.Trim().ToLower());
                    cmd.Parameters.AddWithValue("@ItemTypeId", itemTypeId);
                    if (excludeManufacturerId.HasValue)
                        cmd.Parameters.AddWithValue("@ExcludeId", excludeManufacturerId.Value);

                    return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
                }
            }
        }

        /// <summary>
        /// Validates on the UI thread: at least one selected type, a non-empty name, and no other
        /// manufacturer with this name already linked to any selected type. It then writes and
        /// syncs on a background task and reports the outcome through the dispatcher and
        /// OnCompleted.
        /// </summary>
        private void ExecuteSaveCommand(object obj)
        {
             
            #region Validations

            if (!(SelectedItemTypes.Count > 0))
            {
                MessageBox.Show("Please Select At least One Item Type");
                return;
            }
            else if (string.IsNullOrEmpty(CurrentModel.Manufacturer.ManufactureName))
            {
                MessageBox.Show("Please Enter Manufacturer Name");
                return;
            }
           
            // 🔍 Check if combination exists for any selected item type
            foreach (var item in SelectedItemTypes)
            {
                // New manufacturers are checked against every row; an edited one excludes its own
                // id.
                int? excludeId = CurrentModel.Manufacturer.IsNew ? null : CurrentModel.Manufacturer.ManufactureId;
                bool exists = CheckIfExists(CurrentModel.Manufacturer.ManufactureName, item.ItemTypeID, excludeId);
                if (exists)
                {
                    new frmMessageBox() { Message = "Manufacturer is already exist against this item type", BoxTitle= "Inspection Management System", SubmitText = "Ok", CancelText = "Cancel" }
                      .ShowDialog();
                    return;
                }
            }


            #endregion

            if (CurrentModel.Manufacturer.IsNew)
            {
                // A new entry whose name already exists, which must be linked only to other item
                // types since the check above passed, takes over that record's ids, sync id and
                // flags, including its IsNew value.
                var existingManufacturer = new LiftingGear_Windows.DAL.Manufacturer().GetExistingManufacturer(CurrentModel.Manufacturer.ManufactureName);
                if (existingManufacturer != null)
                {
                    // Update current model with existing data
                    CurrentModel.Manufacturer.ManufactureId = existingManufacturer.ManufactureId;
                    CurrentModel.Manufacturer.Id = existingManufacturer.Id;
                    CurrentModel.Manufacturer.ItemtypeId = SelectedItemType.ItemTypeID;
                    CurrentModel.Manufacturer.Address = existingManufacturer.Address;
                    CurrentModel.Manufacturer.SyncId = existingManufacturer.SyncId;
                    CurrentModel.Manufacturer.IsUpdated = existingManufacturer.IsUpdated;
                    CurrentModel.Manufacturer.IsDeleted = existingManufacturer.IsDeleted;
                    CurrentModel.Manufacturer.IsNew = existingManufacturer.IsNew;
                }
            }
            var progressBar = new frmSyncProgress();
            progressBar.Show();
            // The task reads CurrentModel and SelectedItemTypes directly, so both must stay
            // unchanged until it finishes.
            System.Threading.Tasks.Task.Factory.StartNew((() =>
            {

                var result = new LiftingGear_Windows.DAL.Manufacturer().InsertUpdate(CurrentModel.Manufacturer);
                if (result > 0)
                {
                    // A SyncId that is empty or "0" marks a first save: the local Id becomes the
                    // SyncId and ManufactureId becomes the stored maximum plus one (for example 41
                    // gives 42). The record is then written a second time with IsNew true.
                    if (string.IsNullOrEmpty(CurrentModel.Manufacturer.SyncId) || CurrentModel.Manufacturer.SyncId == "0")
                    {
                        CurrentModel.Manufacturer.SyncId = CurrentModel.Manufacturer.Id.ToString();
                        // Calculate next ManufactureId based on max id
                        CurrentModel.Manufacturer.ManufactureId = GetManufactureIDMax() + 1;
                        CurrentModel.Manufacturer.IsNew = true;
                        ManuDb.InsertUpdate(CurrentModel.Manufacturer);
                    }
                    var model = CommonMethods.CopyTo<ManufacturerRequestModel>(CurrentModel.Manufacturer);
                    model.SyncId = CurrentModel.Manufacturer.Id;
                    model.ItemTypeIdList = SelectedItemTypes.Select(x => x.ItemTypeID).ToList();

                    model.ItemTypeManufacturer = new List<ItemTypeManufacturerRequest>();
                    foreach (var itemType in SelectedItemTypes)
                    {
                        // Types already linked in CurrentModel.ItemTypes are skipped, so an edit
                        // inserts and sends only newly added links. For a new manufacturer
                        // ItemTypes is null, the comparison yields false, and every selected type
                        // is written.
                        if (CurrentModel.ItemTypes?.Any(x => x.ItemTypeID == itemType.ItemTypeID) == true)
                            continue;

                        var clientitemtype = new ItemTypeManufacturerModel()
                        {
                            ItemTypeId = itemType.ItemTypeID,
                            LocalManId = CurrentModel.Manufacturer.Id,
                            LocalItemTypeId = itemType.Id,
                            ManufacturerId = CurrentModel.Manufacturer.ManufactureId,
                            SyncId = model.SyncId.ToString()
                        };
                        var added=new ItemTypeManufacturer().InsertUpdate(clientitemtype);
                        if (added>0)
                        {
                            model.ItemTypeManufacturer.Add(new ItemTypeManufacturerRequest()
                            {
                                ItemTypeManufactureId = clientitemtype.ItemTypeManufactureId,
                                ManufactureId = CurrentModel.Manufacturer.ManufactureId,
                                ItemTypeId = itemType.ItemTypeID,
                                ItemTypeName = itemType.Name,
                                ManufactureName = CurrentModel.Manufacturer.ManufactureName

                            });

                        }

                    }

                    // The sync result is added to the save count that the success message tests
                    // below.
                    result += new LiftingGear_Windows.DAL.Manufacturer().Sync(new List<ManufacturerRequestModel>() { model });
                    // The manufacturer and selected types are captured before dispatching, so the
                    // list is rebuilt from what was saved even though CurrentModel is replaced
                    // below. The manufacturer is read back, with the server id the sync gave it.
                    var savedManufacturer = ManuDb.Get(new ManufacturerModel { Id = CurrentModel.Manufacturer.Id }).FirstOrDefault();
                    var savedItemTypes = SelectedItemTypes.ToList();
                    // Dispatcher.Invoke waits for the UI work, including the modal message box, so
                    // the CurrentModel reset and OnCompleted below run only after the user
                    // dismisses it.
                    Application.Current.Dispatcher.Invoke((() =>
                    {

                        progressBar.Close();
                        // Two or more means both steps counted: for example a save returning 1
                        // plus a sync returning 1 gives 2 and the synced message, while a sync
                        // returning 0 leaves 1 and the offline message.
                        string msg = result >= 2
                        ? "Item Types Manufacturer Saved and Synced Successfully"
                        : "The Record saved offline. Internet is not available now, it will sync only once there is active internet connection.";
                        new frmMessageBox() { Message = msg, BoxTitle = "Inspection Management System", SubmitText = "Ok", CancelText = "Cancel" }.ShowDialog();

                        AddEditForm.Close();


                        // The link comes from the last LoadData's ItemsList, or is empty when
                        // nothing was loaded.
                        var FinalModel = new ItemTypeManufacturerDataModel()
                        {
                            Manufacturer = savedManufacturer,
                            ItemTypes = savedItemTypes,
                            ItemTypeManufacturer = ItemsList?.FirstOrDefault() ?? new ItemTypeManufacturerModel()
                        };

                        // Rows are matched on ManufactureId. A match is updated in place, which in
                        // the edit case is the same object as CurrentModel; otherwise the saved
                        // manufacturer is appended as a new row.
                        var existingModel = OriginalList.FirstOrDefault(x => x.Manufacturer.ManufactureId == savedManufacturer.ManufactureId);

                        if (existingModel != null)
                        {
                            existingModel.ItemTypes = FinalModel.ItemTypes;
                            existingModel.Manufacturer = FinalModel.Manufacturer;
                        }
                        else
                        {
                            OriginalList.Add(FinalModel);
                        }

                        // Update paginated view
                        ApplyPagination();
                       
                    

                    }));
                    // Reset only after the dispatcher work above has finished, so the UI merge
                    // used the saved values.
                    CurrentModel = new ItemTypeManufacturerDataModel();
                    OnCompleted?.Invoke(true, null);
                }
                else
                {
                    // On failure the dialog is closed and OriginalList is left unchanged.
                    Application.Current.Dispatcher.Invoke((() =>
                    {
                        progressBar.Close();
                        new frmMessageBox() { Message = "Manufacturer Not Saved Properly. Try Again Later", BoxTitle = "Inspection Management System", SubmitText = "Ok", CancelText = "Cancel" }.ShowDialog();
                        AddEditForm.Close();

                    }));
                    OnCompleted?.Invoke(false, null);


                }
            }));
        }

        /// <summary>
        /// Reads the largest stored ManufactureId, which the first save uses to assign the next
        /// one.
        /// </summary>
        private int GetManufactureIDMax()
        {
            return ManuDb.GetMaxManufacturerID();
        }

        private void ExecuteBackCommand(object obj)
        {
            OnBackPressed?.Invoke(null, null);
        }
    }
}
