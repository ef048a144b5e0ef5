/*
 * Backs a location list screen and its add/edit dialog. It loads Location rows from the local
 * SQLite store, filters them by keyword in memory and pages the result into ItemsCollection. The
 * constructor fills the client, rig and internal-location choices and loads the list, and setting
 * CurrentPage, PageSize or Keyword pages the list again. Saving checks the entry and refuses a
 * duplicate name. It then stores the internal location and the Location on a worker thread,
 * uploads the internal location, refetches the rig's locations after a successful upload and
 * reloads the list on the UI thread. OnCompleted reports the outcome through a bool sender.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ApiManager.Requests;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using Zentanor.RennoVo.SQLiteManager;

#endregion

namespace LiftingGear_Windows.ViewModels
{
    public class LocationViewModel : BaseViewModel
    {
        /// <summary>
        /// Raised after a save attempt with a bool sender: true when the Location row was stored,
        /// false when it was not or the save threw. It is raised from the worker thread, not the UI
        /// thread.
        /// </summary>
        public event EventHandler OnCompleted;

        /// <summary>
        /// Raised with a null sender and null args when the back command runs.
        /// </summary>
        public event EventHandler OnBackPressed;

        private ObservableCollection<LocationModel> _itemsCollection;

        LocationModel _currentModel;

        /// <summary>
        /// Choice in the dialog's internal-location list; written through the SelectedLocation
        /// setter everywhere except BeginEdit, which bypasses the setter's add-new switch.
        /// </summary>
        InternalRigLocationModel _selectedLocation;

        /// <summary>
        /// True when the save creates a new internal location from the typed name; set by the
        /// constructor argument, the SelectedLocation setter and BeginEdit.
        /// </summary>
        private bool _isAddNew;

        private int _currentClient;

        private int _currentRig;

        /// <summary>
        /// True while an existing row is edited; set by BeginEdit and cleared by the add command.
        /// Together with IsAddNew it picks which check and which save branch run.
        /// </summary>
        private bool _editMode;

        public int CurrentClient
        {
            get => _currentClient;
            set => SetProperty(ref _currentClient, value);
        }

        public int CurrentRig
        {
            get => _currentRig;
            set => SetProperty(ref _currentRig, value);
        }

        public bool IsAddNew
        {
            get => _isAddNew;
            set => SetProperty(ref _isAddNew, value);
        }

        public bool EditMode
        {
            get => _editMode;
            set => SetProperty(ref _editMode, value);
        }

        /// <summary>
        /// Choices for the dialog: index 0 is an Id 0 entry that the SelectedLocation setter treats
        /// as add new, followed by the internal locations returned as available.
        /// </summary>
        public List<InternalRigLocationModel> AvailableLocations { get; set; }
        /// <summary>
        /// Holds the same rows as ItemsCollection, the current page only, and is replaced each time
        /// paging runs.
        /// </summary>
        public List<LocationModel> ItemsList { get; set; }
        public List<ClientModel> Clients { get; set; }

        public List<RigModel> Rigs { get; set; }

        public ObservableCollection<LocationModel> ItemsCollection
        {
            get => _itemsCollection;
            set => SetProperty(ref _itemsCollection, value);
        }

        public LocationModel CurrentModel
        {
            get => _currentModel;
            set => SetProperty(ref _currentModel, value);
        }

        public System.Windows.Input.ICommand AddCommand { get; private set; }
        public System.Windows.Input.ICommand EditCommand { get; set; }
        public System.Windows.Input.ICommand SaveCommand { get; set; }
        public System.Windows.Input.ICommand BackCommand { get; set; }
        
        // Pagination Commands
        public System.Windows.Input.ICommand FirstPageCommand { get; private set; }
        public System.Windows.Input.ICommand PreviousPageCommand { get; private set; }
        public System.Windows.Input.ICommand NextPageCommand { get; private set; }
        public System.Windows.Input.ICommand LastPageCommand { get; private set; }
        
        /// <summary>
        /// One-based page number; the list starts on page 1 with 100 rows per page.
        /// </summary>
        private int _currentPage = 1;
        private int _pageSize = 100;
        /// <summary>
        /// These derived values are written only by ApplyPagination.
        /// </summary>
        private int _totalPages = 0;
        private int _totalItems = 0;
        private bool _hasNextPage = false;
        private bool _hasPreviousPage = false;

        public int CurrentPage
        {
            get => _currentPage;
            set
            {
                // Only a real change pages the list again; ApplyPagination may itself set this
                // property when clamping, which re-enters here once with the clamped value.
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
                    // If the page was already 1 this assignment changes nothing and pages nothing,
                    // so the explicit call below covers that case; otherwise paging runs twice.
                    CurrentPage = 1; // Reset to first page when page size changes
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

        /// <summary>
        /// Rows from the last LoadData; filtering and paging read only this list, so a keyword
        /// change does not query the database again.
        /// </summary>
        private List<LocationModel> _originalList = new List<LocationModel>();
        private string _keyword;

        public string Keyword
        {
            get { return _keyword; }
            set 
            { 
                // Pages again even when the keyword is unchanged, since the SetProperty result is
                // not checked.
                SetProperty(ref _keyword, value); 
                CurrentPage = 1;
                ApplyPagination();
            }
        }

        public LocationViewModel(bool add = false)
        {
            ItemsList = new List<LocationModel>();
            ItemsCollection = new ObservableCollection<LocationModel>();
            Clients = new List<ClientModel>();
            Rigs = new List<RigModel>();
            CurrentModel = new LocationModel();
            AvailableLocations = new List<InternalRigLocationModel>();
            
            AddCommand = new RelayCommand(ExecuteAddCommand);
            EditCommand = new RelayCommand(ExecuteEditCommand);
            SaveCommand = new RelayCommand(ExecuteSaveCommand);
            BackCommand = new RelayCommand(ExecuteBackCommand);
            
            // Initialize pagination commands
            FirstPageCommand = new RelayCommand(ExecuteFirstPageCommand);
            PreviousPageCommand = new RelayCommand(ExecutePreviousPageCommand);
            NextPageCommand = new RelayCommand(ExecuteNextPageCommand);
            LastPageCommand = new RelayCommand(ExecuteLastPageCommand);
            
            // These replace the empty lists created above with all clients and rigs from the local
            // tables.
            Clients = new Clients().Get(null);
            Rigs = new Rigs().Get(null);
            // This client and rig are copied onto each saved Location.
            CurrentClient = FetchDataParam.clientId;
            CurrentRig = FetchDataParam.rigId;
            // This entry must stay first and keep Id 0, because the SelectedLocation setter
            // switches to add mode on Id 0.
            AvailableLocations.Add(new InternalRigLocationModel(){Name = "-- ADD NEW --", Id = 0});
            var items = new Locations().GetAvailable();
            AvailableLocations.AddRange(items);
            // Keyword is still null here, so the unfiltered query runs.
            LoadData();
            EditMode = false;
            IsAddNew = add;
        }
        
        private void ExecuteFirstPageCommand(object obj)
        {
            // Each page command only assigns CurrentPage, whose setter pages the list again. The
            // guards keep the page within 1..TotalPages, and when TotalPages is 0 the next and
            // last commands do nothing.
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

        private void ApplyPagination()
        {
            // With no rows loaded nothing below runs, so ItemsCollection and the counts keep their
            // current values.
            if (_originalList == null || !_originalList.Any()) return;

            // Filter by keyword
            var filteredList = string.IsNullOrEmpty(Keyword) 
                ? _originalList 
                : _originalList.Where(x => (x?.LocationName ?? string.Empty).ToLower().Contains(Keyword.ToLower())).ToList();

            // Update calculated values
            TotalItems = filteredList.Count;
            // Example: 250 matching rows at 100 per page give ceil(2.5) = 3 pages, and page 3
            // skips 200 rows and takes the last 50. No matches give 0 pages, so the clamps are
            // skipped and the page comes out empty.
            TotalPages = (int)Math.Ceiling((double)TotalItems / PageSize);

            // Ensure CurrentPage doesn't exceed TotalPages
            if (CurrentPage > TotalPages && TotalPages > 0)
                CurrentPage = TotalPages;
            else if (CurrentPage < 1 && TotalPages > 0)
                CurrentPage = 1;

            // Calculate navigation buttons
            HasPreviousPage = CurrentPage > 1;
            HasNextPage = CurrentPage < TotalPages;

            // Paginate the filtered list
            var skipCount = (CurrentPage - 1) * PageSize;
            // Take returns fewer than PageSize on the last page.
            var paginatedList = filteredList.Skip(skipCount).Take(PageSize).ToList();

            // Update collections
            ItemsList = paginatedList;
            // The collection is cleared and refilled rather than replaced, so bindings held on
            // this same instance see the new page.
            ItemsCollection.Clear();
            foreach (var item in paginatedList)
            {
                ItemsCollection.Add(item);
            }
        }

        /// <summary>
        /// The keyword is applied twice: the query keeps rows containing it, with single quotes
        /// doubled for the SQL literal, and ApplyPagination filters the same list again by a
        /// lowercase substring match.
        /// </summary>
        private void LoadData()
        {
            // Load all data without pagination
            if (string.IsNullOrEmpty(Keyword))
                _originalList = SQLite.GetAll<LocationModel>("Locations", $@"SELECT * FROM LOCATION order by locationname");
            else
                _originalList = SQLite.GetAll<LocationModel>("Locations", $@"SELECT * FROM LOCATION WHERE LocationName like '%{Keyword.Replace("'", "''")}%' order by locationname");
            
            ApplyPagination();
        }

        /// <summary>
        /// Set only by the add and edit commands here; the save closes it when it is present.
        /// </summary>
        private frmAddEditLocation AddEditForm;

        /// <summary>
        /// The dialog is modal, so the row's own location is removed and the selection cleared only
        /// after the dialog closes, whether or not it saved.
        /// </summary>
        private void ExecuteEditCommand(object obj)
        {
            var ownLocation = BeginEdit((LocationModel)obj);

            AddEditForm = new frmAddEditLocation();
            AddEditForm.DataContext = this;
            AddEditForm.ShowDialog();
            // The row's own internal location is offered for its edit only.
            AvailableLocations.Remove(ownLocation);
            // Null passes through the setter without touching CurrentModel or IsAddNew.
            SelectedLocation = null;
        }

        /// <summary>
        /// Opens the row for editing with its own internal location offered and selected (the
        /// available ones leave it out, as it has this location), found by its local key or else
        /// by its server id, so the save renames that location and uploads it under its id.
        /// </summary>
        public InternalRigLocationModel BeginEdit(LocationModel row)
        {
            CurrentModel = row;
            EditMode = true;
            var stored = new InternalRigLocation().Get(null);
            // Example: a row saved offline matches by LocalInternalLocationId, while a row fetched
            // from the server may match only by InternalRigLocationId, where the Id > 0 test stops
            // an id of 0 from matching an entry not uploaded yet. Without either match, a new
            // unsaved model carrying the row's id and name is used.
            var ownLocation = stored.FirstOrDefault(x => x.LocalId == row.LocalInternalLocationId)
                ?? stored.FirstOrDefault(x => x.Id > 0 && x.Id == row.InternalRigLocationId)
                ?? new InternalRigLocationModel { Id = row.InternalRigLocationId, Name = row.LocationName };
            AvailableLocations.Add(ownLocation);
            // Set past the setter, which takes an internal location not uploaded yet (Id 0) for
            // "-- ADD NEW --".
            SetProperty(ref _selectedLocation, ownLocation, nameof(SelectedLocation));
            // Cleared explicitly because the direct assignment above skips the setter.
            IsAddNew = false;
            return ownLocation;
        }

        /// <summary>
        /// IsAddNew is left as it was; choosing an entry in the dialog sets it through
        /// SelectedLocation.
        /// </summary>
        private void ExecuteAddCommand(object obj)
        {
            CurrentModel = new LocationModel();
            EditMode = false;

            AddEditForm = new frmAddEditLocation();
            AddEditForm.DataContext = this;
            AddEditForm.ShowDialog();
        }

        private void ExecuteSaveCommand(object obj)
        {
            // An edit keeps its internal location and takes the name typed, so it is checked as an add is.
            if (!IsAddNew && !EditMode)
            {
                // Only a pick of an existing entry reaches here, and it needs a selection that has
                // a name.
                if (SelectedLocation == null || string.IsNullOrEmpty(SelectedLocation.Name))
                {
                    // Handle case when SelectedLocation is null or empty
                    new frmMessageBox()
                    {
                        Message = "Please select a location before proceeding.",
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok",
                        CancelText= "Cancel"
                    }.ShowDialog();
                    return;
                } 
            }
            else
            {
                if (CurrentModel == null || string.IsNullOrEmpty(CurrentModel.LocationName))
                {
                    new frmMessageBox()
                    {
                        Message = "Please Enter a location before proceeding.",
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok",
                        CancelText= "Cancel"
                    }.ShowDialog();
                    return;
                } 
            }
            
            
            // Both the add-new name and the selected name go through the same duplicate check, so
            // picking an internal location that already has a saved Location is refused too.
            // An edit checks the name typed, leaving out the edited row itself.
            var locationName = IsAddNew || EditMode ? CurrentModel.LocationName : SelectedLocation.Name;
            // Example: with a saved row Id 5 named Deck A, editing row 5 to deck a counts nothing
            // and passes, while adding Deck A counts row 5 and is refused.
            var checkExist = CheckIfLocationExists(locationName, EditMode ? CurrentModel.Id : 0);
            if (checkExist)
            {
                new frmMessageBox()
                {
                    Message = "This Location already exists, please try another location.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok",
                    CancelText= "Cancel"
                }.ShowDialog();
                return;
            }
           
            // Show loading window
            var progressBar = new frmSyncProgress();
            // The progress window is shown without blocking and the save runs on a worker thread,
            // so every UI step below goes through the dispatcher.
            progressBar.Show();
            
            Task.Factory.StartNew(() => 
            {
                // Create the location model
                InternalRigLocationModel internalRigLocationModel = new InternalRigLocationModel();
                if (IsAddNew)
                {
                    internalRigLocationModel.Name = CurrentModel.LocationName;
                    var result = new InternalRigLocation().InsertUpdate(internalRigLocationModel);
                    // The LocalId that the model holds after InsertUpdate is copied into both ids
                    // of the Location.
                    CurrentModel.InternalRigLocationId = internalRigLocationModel.LocalId;
                    CurrentModel.LocalInternalLocationId = internalRigLocationModel.LocalId;
                }
                else
                {
                    if (EditMode)
                    {
                        // An edit renames the row's own internal location, kept here for the sync.
                        SelectedLocation.Name = CurrentModel.LocationName;
                        new InternalRigLocation().InsertUpdate(SelectedLocation);
                    }
                    // Picking an existing entry and editing both take the ids of SelectedLocation.
                    CurrentModel.InternalRigLocationId = SelectedLocation.Id;
                    CurrentModel.LocalInternalLocationId = SelectedLocation.LocalId;
                }
                
                CurrentModel.ClientId = CurrentClient;
                CurrentModel.RigId = CurrentRig;
                
                // A positive result counts as saved; zero or less goes to the failure message
                // below.
                var response = new Locations().InsertUpdate(CurrentModel);

                if (response > 0)
                {
                    var rigLocationModel = IsAddNew ? internalRigLocationModel : SelectedLocation;
                    rigLocationModel.RigId = FetchDataParam.rigId;
                    // The local key is sent as SyncId, with the rig id, in a one-entry list.
                    rigLocationModel.SyncId = rigLocationModel.LocalId.ToString();
                    
                    LocationRequestModel internalRigLocationModel1 = new LocationRequestModel();
                    internalRigLocationModel1.InternalRigLocationList = new List<InternalRigLocationModel>();
                    internalRigLocationModel1.InternalRigLocationList.Add(rigLocationModel);
                    var syncResponse = new InternalRigLocation().Sync(internalRigLocationModel1);
                    
                    // If the location synced successfully, refresh the local locations
                    if (syncResponse >= 1)
                    {
                        // Then fetch data again it refresh whole Internal locations for rig
                        new Locations().Clear();
                        // After the local Location table is cleared, it is refilled with page 1,
                        // up to 10000 rows, of this rig's locations from the server.
                        var locationsList = new Locations().Fetch(FetchDataParam.rigId, 1, 10000);
                        if (locationsList.LocationList.Count > 0)
                        {
                            new Locations().BulkInsertUpdate(locationsList.LocationList);
                        }

                        // Invoke blocks the worker until the modal message box is dismissed, so
                        // the reload below waits for the user.
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();
                            new frmMessageBox()
                            {
                                Message = "Location Saved and Synced Successfully",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok",
                                CancelText= "Cancel"
                            }.ShowDialog();
                            
                        });
                    
                    }
                    else
                    {
                        // If Sync was not successful, just notify user that location has been saved offline, sync will be triggered once Internet is Back
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();
                            new frmMessageBox()
                            {
                                Message = "The Record saved offline. Internet is not available now, it will sync only once there is active internet connection.",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok, Got It",
                                CancelText= "Cancel"
                            }.ShowDialog();
                        });
                    }
                    
                    // Refresh data
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Reloads with the current keyword and refills ItemsCollection, which must
                        // happen on the UI thread.
                        LoadData();
                        // Only the list opens the form itself; other callers close theirs on
                        // OnCompleted.
                        AddEditForm?.Close();
                    });
                    
                    // Reset on the worker thread after the dialog closes, so the next add starts
                    // blank.
                    CurrentModel = new LocationModel();
                    OnCompleted?.Invoke(true, null);
                }
                else
                {
                    // Here neither the upload nor a reload runs, and the dialog is left open.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();
                        new frmMessageBox()
                        {
                            Message = "Location Not Saved Properly. Try Again Later",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok",
                            CancelText= "Cancel"
                        }.ShowDialog();
                    });
                    OnCompleted?.Invoke(false, null);
                }
            }).ContinueWith(t =>
            {
                // This continuation runs only when the task body threw; it closes the progress
                // window, reports failure through OnCompleted and logs the flattened exception
                // message.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    progressBar.Close();
                    new frmMessageBox()
                    {
                        Message = "Location Not Saved Properly. Try Again Later",
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok",
                        CancelText= "Cancel"
                    }.ShowDialog();
                });
                OnCompleted?.Invoke(false, null);
                CommonMethods.LogError(t.Exception.Flatten().Message, "LocationViewModel.ExecuteSaveCommand");
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Matches case-insensitively by lowering both sides, so "Deck A" and "deck a" count as the
        /// same location; a null name throws on ToLower.
        /// The row with the Id excludeId (an edited row itself) is not counted.
        /// </summary>
        public bool CheckIfLocationExists(string locationName, int excludeId = 0)
        {
            // Both sides are compared lowercased and passed as parameters, and the exclusion is
            // always appended, so an excludeId of 0 leaves out only a row whose Id is 0.
            string query = @" 
        SELECT COUNT(1) 
        FROM Location 
        WHERE LOWER(LocationName) = @LocationName ";
            query += " AND Id != @ExcludeId";

            using (var connection = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                connection.Open();

                using (var command = new SQLiteCommand(query, connection))
                {
                    command.Parameters.AddWithValue("@LocationName", locationName.ToLower());
                    command.Parameters.AddWithValue("@ExcludeId", excludeId);

                    // ExecuteScalar returns the count, so any match makes this true.
                    bool exists = Convert.ToInt32(command.ExecuteScalar()) > 0;

                    return exists;
                }
            }
        }
        
        public InternalRigLocationModel SelectedLocation
        {
            get => _selectedLocation;
            set
            {
                // The value is stored first; an entry with Id 0 then switches to add mode with an
                // empty name, while any other entry copies its name into the current model.
                SetProperty(ref _selectedLocation, value);
                if (value != null)
                {
                    if (_selectedLocation.Id == 0)
                    {
                        CurrentModel.LocationName = "";
                        IsAddNew = true;
                        // The name changes inside the same CurrentModel object, so this
                        // notification makes bindings on CurrentModel read it again.
                        OnPropertyChanged("CurrentModel");
                    }
                    else
                    {
                        IsAddNew = false;
                        CurrentModel.LocationName = value.Name;
                        OnPropertyChanged("CurrentModel");
                    }
                }
            }
        }
        
        private void ExecuteBackCommand(object obj)
        {
            OnBackPressed?.Invoke(null, null);
        }
    }
}
