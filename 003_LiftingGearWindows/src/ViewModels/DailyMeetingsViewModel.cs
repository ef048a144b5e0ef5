/*
 * Runs the daily meeting screen: a searchable, date-filtered list of meetings read from the local
 * SQLite store, an add/edit form with eight photo slots, IRATA hour rows for each inspector,
 * job-level work scope rows, and a PDF export of the daily progress report. Each save or delete
 * writes locally first, then tries the server sync through the DAL classes, and reports a synced
 * or an offline result. Long work runs on background tasks, while collections, progress bars and
 * message boxes are touched through the WPF dispatcher. Setting CurrentModel rewrites the Activity
 * text, and setting InspectorId reloads the IRATA grid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using iTextSharp.text;
using iTextSharp.text.pdf;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using DORVERIX.Entities;
using Zentanor.RennoVo;

namespace LiftingGear_Windows.ViewModels
{
    public class DailyMeetingsViewModel : BaseViewModel
    {
        #region Commands

        /// <summary>
        /// Set to true by the edit command, which opens an existing row, and to false by the add
        /// command, which opens a fresh model.
        /// </summary>
        public bool IsEditing { get; set; }

        private ObservableCollection<DailyMeetingModel> _itemsCollection;
        private ObservableCollection<IRATAHoursModel> _irataItemsCollection;

        List<DailyMeetingModel> DailyMeetingsList { get; set; }

        /// <summary>
        /// Holds the inspectors assigned to the current job, sorted by name. It is built once in
        /// the constructor and is not refreshed later.
        /// </summary>
        public List<InspectorModel> Inspectors { get; set; }

        /// <summary>
        /// Plain list of the rows from the latest LoadData whose load number still matched, with
        /// the keyword and date filters applied. The register export reads this list, not
        /// ItemsCollection.
        /// </summary>
        public List<DailyMeetingModel> ItemsList { get; set; }

        private bool _canSave = false;

        /// <summary>
        /// Starts true. Each save path sets it false before its background task and sets it back to
        /// true in a finally block on the UI thread, so a bound save button cannot start a second
        /// save while one is running.
        /// </summary>
        public bool CanSave
        {
            get { return _canSave; }
            set { SetProperty(ref _canSave, value); }
        }

        public ICommand AddCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        public ICommand EditCommand { get; private set; }
        public ICommand DeleteCommand { get; set; }
        public ICommand RemovePicCommand { get; set; }
        public ICommand BackCommand { get; private set; }

        public ICommand AddDailyMeetingRegister { get; set; }

        public ICommand AddIRATARowCommand { get; set; }
        public ICommand DeleteIRATARowCommand { get; set; }
        public ICommand SaveIRATAGridCommand { get; set; }


        /// <summary>
        /// LoadData replaces this with a new empty collection when it starts and fills it later on
        /// the UI thread, so bound lists go empty while a load runs.
        /// </summary>
        public ObservableCollection<DailyMeetingModel> ItemsCollection
        {
            get { return _itemsCollection; }
            set { SetProperty(ref _itemsCollection, value); }
        }

        /// <summary>
        /// Holds the rows of the selected inspector. LoadIRATAHours swaps in a new instance, while
        /// the add and delete commands change the current instance in place. The save command and
        /// the back command act only on rows with IsModified set.
        /// </summary>
        public ObservableCollection<IRATAHoursModel> IRATAItemsCollection
        {
            get { return _irataItemsCollection; }
            set { SetProperty(ref _irataItemsCollection, value); }
        }

        private ObservableCollection<WorkScopeModel> _wsItemsCollection;
        private DateFilterModel _dateFilter;
        /// <summary>
        /// Holds the job-level work scope rows. LoadJobWorkScope creates this collection and hooks
        /// its CollectionChanged to UpdateWorkScopeTotals. A collection assigned here from anywhere
        /// else would not have that hook.
        /// </summary>
        public ObservableCollection<WorkScopeModel> WSItemsCollection
        {
            get { return _wsItemsCollection; }
            set { SetProperty(ref _wsItemsCollection, value); }
        }

        /// <summary>
        /// Created empty in the constructor. LoadData applies it only while IsFilterActive is true.
        /// The apply and clear commands reload the list with the current Keyword.
        /// </summary>
        public DateFilterModel DateFilter
        {
            get => _dateFilter;
            set => SetProperty(ref _dateFilter, value);
        }


        public ICommand DeleteWSRowCommand { get; set; }
        public ICommand SaveWorkScopeCommand { get; private set; }
        public ICommand AddWSRowCommand { get; set; }
        public ICommand ApplyDateFilterCommand { get; private set; }

        public ICommand ClearDateFilterCommand { get; private set; }

        private WorkScopeModel _dailyWorkScopeTotals;

        /// <summary>
        /// Synthetic TOTAL row built by UpdateWorkScopeTotals. It is null when there are no work
        /// scope rows.
        /// </summary>
        public WorkScopeModel DailyWorkScopeTotals
        {
            get => _dailyWorkScopeTotals;
            set => SetProperty(ref _dailyWorkScopeTotals, value);
        }

        public DailyMeetingModel CurrentModel
        {
            get { return _currentModel; }
            set
            {
                // Assigning a meeting recomputes the totals. That step also overwrites the
                // meeting's Activity with one line per work scope row, so an Activity value read
                // from the store is replaced as soon as the row is opened.
                SetProperty(ref _currentModel, value);
                UpdateWorkScopeTotals();
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised by the back command and, after a save, by DetailViewModel_OnCompleted. Both pass
        /// null for the sender and the arguments.
        /// </summary>
        public event EventHandler OnBackPressed;

        /// <summary>
        /// Raised by the add and edit commands after CurrentModel and the photo slots are prepared,
        /// so the view opens the form on a ready model.
        /// </summary>
        public event EventHandler OnAddEditPressed;

        /// <summary>
        /// Raised after a local write or delete succeeds, from inside the background task, so
        /// handlers run off the UI thread. The sender is the view model for a meeting save and the
        /// copied model for deletes.
        /// </summary>
        public event EventHandler OnItemSaved;

        /// <summary>
        /// Raised when a server sync or sync-delete call reports success. The sender is the synced
        /// model, or the picture row when a picture is removed.
        /// </summary>
        public event EventHandler OnItemSynced;

        /// <summary>
        /// The constructor subscribes DetailViewModel_OnCompleted to this event. The save path
        /// raises it on the UI thread after it has reloaded the list.
        /// </summary>
        public event EventHandler OnCompleted;

        public event Action FocusFirstError;

        #endregion

        #region Properties
        private DailyMeetingModel _currentModel;
        private DailyMeetingDataModel _dailyMeetingDataModel;
        private DailyMeetingPhotosDataModel _dailyMeetingPhotos;
        private ObservableCollection<DailyMeetingPicturesModel> _dailyMeetingPictures;
        /// <summary>
        /// Holds the eight bitmap slots, Pic1 to Pic8, shown on the form. The add and edit commands
        /// replace it with an empty instance, so images from the previous form do not carry over.
        /// </summary>
        public DailyMeetingPhotosDataModel DailyMeetingPhotos
        {
            get { return _dailyMeetingPhotos; }
            set { SetProperty(ref _dailyMeetingPhotos, value); }
        }

        public ObservableCollection<DailyMeetingPicturesModel> DailyMeetingPictures
        {
            get { return _dailyMeetingPictures; }
            set { SetProperty(ref _dailyMeetingPictures, value); }
        }

        private int _inspectorId;

        public int InspectorId
        {
            get { return _inspectorId; }
            set
            {
                // Every assignment reloads the IRATA grid from the store, even one that keeps the
                // same value, and any unsaved rows are dropped. A zero clears the grid, which
                // requires IRATAItemsCollection to exist already.
                SetProperty(ref _inspectorId, value);
                LoadIRATAHours(value);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The title of the form.
        /// </summary>
        private string _formTitle;

        private bool _showLoader;
        private int _firstIndex;
        private int _lastIndex;
        private int _totalRecords;
        private int _pageIndex;
        private int _totalPages;
        private PagedData _currentPage;
        private string _keyword;
        /// <summary>
        /// Each LoadData call increments this counter and keeps its own number. A load publishes
        /// its rows only if the counter still equals that number when the query returns.
        /// </summary>
        private int _loadCount;

        public string Message { get; set; }

        public PagedData CurrentPage
        {
            get
            {
                return _currentPage;
            }
            set
            {
                SetProperty(ref _currentPage, value);
            }
        }

        public int FirstIndex
        {
            get { return _firstIndex; }
            set { SetProperty(ref _firstIndex, value); }
        }

        public int LastIndex
        {
            get { return _lastIndex; }
            set { SetProperty(ref _lastIndex, value); }
        }

        public int TotalRecords
        {
            get { return _totalRecords; }
            set { SetProperty(ref _totalRecords, value); }
        }

        public int PageIndex
        {
            get { return _pageIndex; }
            set { SetProperty(ref _pageIndex, value); }
        }

        public int TotalPages
        {
            get { return _totalPages; }
            set { SetProperty(ref _totalPages, value); }
        }

        public bool ShowLoader
        {
            get
            {
                return _showLoader;
            }
            set
            {
                SetProperty(ref _showLoader, value);
            }
        }


        public DailyMeetingDataModel DailyMeetingDataModel
        {
            get
            {
                return _dailyMeetingDataModel;
            }
            set
            {
                _dailyMeetingDataModel = value;
                OnPropertyChanged("DailyMeetingDataModel");
            }
        }

        public string Keyword
        {
            get
            {
                return _keyword;
            }
            set
            {
                SetProperty(ref _keyword, value);
                // Each assignment starts a new LoadData without awaiting it. When fast typing
                // causes overlapping loads, the load counter makes only the last keyword's rows
                // appear.
                LoadData(value);
            }
        }

        // ================================
        // TOTAL PERCENT COMPLETED (Scope of Work)
        // ================================
        public decimal TotalWSPctCompleted
        {
            get
            {
                // Reads the work scope rows attached to the current meeting (DailyWorkScope), not
                // WSItemsCollection. With no meeting or no rows the result is 0. Null day values
                // count as 0. Example: rows with 3 and 2 days on task and 1 and 4 days remaining
                // give 5 / 10 × 100 = 50.
                var items = CurrentModel?.DailyWorkScope;
                if (items == null || items.Count == 0)
                    return 0;

                // Sum all DaysOnTask and DaysRemaining
                decimal totalOnTask = items.Sum(x => x.DaysOnTask ?? 0);
                decimal totalRemaining = items.Sum(x => x.DaysRemaining ?? 0);

                decimal totalDays = totalOnTask + totalRemaining;
                // When every row has zero or null days the total is zero. Returning 0 here avoids
                // a division by zero.
                if (totalDays == 0)
                    return 0;

                // ✅ Proper percentage
                return Math.Round((totalOnTask / totalDays) * 100, 2);
            }
        }



        /// <summary>
        /// Gets or sets the form title.
        /// </summary>
        public string FormTitle
        {
            get
            {
                return _formTitle;
            }
            set
            {
                SetProperty(ref _formTitle, value);
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// The add / edit form.
        /// </summary>
        frmAddEditDailyMeeting AddEditForm = new frmAddEditDailyMeeting();

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes the view with the details.
        /// </summary>
        public DailyMeetingsViewModel()
        {
            // Set the model
            DailyMeetingDataModel = new DailyMeetingDataModel();
            // Initialize the IsEditing property
            IsEditing = false;

            // The save button starts enabled. Only the save paths below switch it off, and only
            // while their background task runs.
            CanSave = true;

            // Initialize the photos
            DailyMeetingPhotos = new DailyMeetingPhotosDataModel();

            // Initiate the inspectors property
            Inspectors = new List<InspectorModel>();

            // Initialize the commands

            AddCommand = new RelayCommand(ExecuteAddCommand);
            EditCommand = new RelayCommand(ExecuteEditCommand);
            SaveCommand = new RelayCommand(ExecuteSaveCommand);
            DeleteCommand = new RelayCommand(ExecuteDeleteCommand);
            BackCommand = new RelayCommand(ExecuteBackCommand);
            RemovePicCommand = new RelayCommand(ExecuteRemovePicCommand);
            AddIRATARowCommand = new RelayCommand(ExecuteAddIRATARowCommand);
            DeleteIRATARowCommand = new RelayCommand(ExecuteDeleteIRATARowCommand);
            DeleteWSRowCommand = new RelayCommand(ExecuteDeleteWSRowCommand);
            SaveIRATAGridCommand = new RelayCommand(ExecuteSaveIRATACommand);

            SaveWorkScopeCommand = new RelayCommand(ExecuteSaveWorkScope);



            ApplyDateFilterCommand = new RelayCommand(ExecuteApplyDateFilter);
            ClearDateFilterCommand = new RelayCommand(ExecuteClearDateFilter);

            AddWSRowCommand = new RelayCommand(ExecuteAddWSRowCommand);

            AddDailyMeetingRegister = new RelayCommand(ExecuteAddDailyMeetingRegister);


            FormTitle = "Daily Report".ToUpper();

            // Wired before any command can run. A finished save therefore reloads the list, then
            // raises OnBackPressed through DetailViewModel_OnCompleted.
            OnCompleted += DetailViewModel_OnCompleted;

            // The filter and the collections must exist before LoadData and LoadJobWorkScope
            // below. Those calls read DateFilter, refill ItemsCollection and hook
            // WSItemsCollection.
            DateFilter = new DateFilterModel();
            ItemsCollection = new ObservableCollection<DailyMeetingModel>();
            IRATAItemsCollection = new ObservableCollection<IRATAHoursModel>();
            WSItemsCollection = new ObservableCollection<WorkScopeModel>();

            // Not awaited. The constructor returns while the list loads, and the rows arrive later
            // through the dispatcher.
            LoadData("");
            // Keeps only the inspectors assigned to the job number in FetchDataParam. Example:
            // inspectors with ids 1, 3, 5 and 7 and job assignments 7 and 3 leave ids 3 and 7.
            // They stay in InspectorName order because Where keeps the sorted order.
            Inspectors = new Inspector().Get(null).OrderBy(x => x.InspectorName).ToList();
            List<JobInspectorModel> jobIns = new JobInspector().Get(new JobInspectorModel { JobNo = FetchDataParam.jobNo });
            var jins = jobIns.Select(x => x.InspectorId).ToList();
            Inspectors = Inspectors.Where(i => jins.Contains(i.InspectorId)).ToList();

            // Loads the job's work scope rows and computes the totals. CurrentModel is still null
            // at this point, so no Activity text is written yet.
            LoadJobWorkScope();

        }

        #endregion

        #region Command Execute Methods






        private void ExecuteEditCommand(object obj)
        {
            // obj is the grid row itself, not a copy. Edits made in the form therefore change the
            // listed row object directly; the save path copies it before writing.
            if (obj == null) { return; }
            IsEditing = true;

            // Setting CurrentModel recomputes the work scope totals and rewrites this row's
            // Activity before the form opens.
            CurrentModel = (DailyMeetingModel)obj;
            DailyMeetingPhotos = new DailyMeetingPhotosDataModel();
            OnAddEditPressed?.Invoke(this, null);
        }


        public async Task LoadData(string keyword = "")
        {
            // Runs three steps: it fetches every non-deleted meeting newest first on a worker
            // thread, filters the rows in memory and attaches their pictures, then publishes them
            // on the UI thread. The collections are replaced before the load number is taken, so a
            // newer call empties the list at once while an older load may still be running.
            ItemsCollection = new ObservableCollection<DailyMeetingModel>();
            ItemsList = new List<DailyMeetingModel>();
            ShowLoader = true;
            Message = "Loading Daily Meetings...";
            // Only the latest load shows its rows, so a slower earlier one (typing quickly in the
            // search box) cannot overwrite them.
            int load = ++_loadCount;

            try
            {
                var list = await Task.Run(() =>
                {
                    string query = @"
                SELECT *
                FROM DailyMeeting
                WHERE ISDELETED = 0
                ORDER BY CreatedOn DESC";

                    // The whole table is read and then filtered in memory. Neither the keyword nor
                    // the date filter is part of the SQL.
                    var items = SQLiteManager.SQLite.GetAll<DailyMeetingModel>("", query);

                    // Keyword filter
                    if (!string.IsNullOrWhiteSpace(keyword))
                    {
                        // Lowercases the captured keyword once, then matches it as a substring of
                        // the project name, the activity or the work scope. Null fields count as
                        // empty. Example: the keyword 'Rig' matches a ProjectName of 'North
                        // rigging'.
                        keyword = keyword.ToLower();
                        items = items
                            .Where(x =>
                                (x.ProjectName ?? "").ToLower().Contains(keyword) ||
                                (x.Activity ?? "").ToLower().Contains(keyword) ||
                                (x.WorkScope ?? "").ToLower().Contains(keyword)
                            )
                            .ToList();
                    }

                    // DATE FILTER
                    if (DateFilter != null && DateFilter.IsFilterActive)
                    {
                        // DateFilter is read on the worker thread. The meeting date is passed in
                        // its default string form, or as null when the date is missing, and
                        // Matches decides what either value means.
                        items = items
                            .Where(x => DateFilter.Matches(x.MeetingDate?.ToString()))
                            .ToList();
                    }

                    // Assign pictures
                    foreach (var item in items)
                    {
                        var picDal = new DailyMeetingPictures();
                        // Pictures are looked up by the server id when the meeting has one
                        // (DailyMeetingId > 0), otherwise by its local id, so rows not yet synced
                        // still find their photos. A null result becomes an empty collection, so
                        // later code never sees a null picture list.
                        var pics = picDal.Get(item.DailyMeetingId > 0
                            ? new DailyMeetingPicturesModel { DailyMeetingId = item.DailyMeetingId }
                            : new DailyMeetingPicturesModel { LocalDailyMeetingId = item.LocalDailyMeetingId });

                        item.DailyMeetingPictures = pics != null
                            ? new ObservableCollection<DailyMeetingPicturesModel>(pics)
                            : new ObservableCollection<DailyMeetingPicturesModel>();
                    }

                    return items;
                });
                // A later LoadData has started, so these rows are dropped. Example: two calls get
                // numbers 1 and 2. When call 1 finishes, _loadCount is 2, so it returns here and
                // call 2 turns the loader off.
                if (load != _loadCount)
                    return;
                ItemsList = list;

                // Dispatcher update — handle refreshing same items correctly
                await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    // This runs on the UI thread, so the bound collection and the thumbnail images
                    // are created on the thread that owns the view. Each row uses the thumbnail
                    // path of its first picture; a meeting without pictures passes null.
                    ItemsCollection.Clear();
                    foreach (var item in list)
                    {
                        item.ThumbnailPicture =
                            CommonMethods.GetBitmapImage_New(item.DailyMeetingPictures?.FirstOrDefault()?.ThumbnailPath, true);
                        ItemsCollection.Add(item);
                    }

                    ShowLoader = false;
                });
            }
            catch (Exception ex)
            {
                // Any failure in the query, the filters or the dispatcher step hides the loader
                // and is logged. If the failure came before the rows were published, the list
                // stays as the empty collection created at the start.
                ShowLoader = false;
                CommonMethods.LogError(ex.ToString(), "DailyMeeting.LoadData()");
            }
        }



        public static BitmapImage LoadBitmapSafe(string pathOrUrl)
        {
            try
            {
                // OnLoad reads the whole file during EndInit, so the file is not kept open and can
                // be replaced. IgnoreImageCache makes a replaced file load again from disk. Freeze
                // lets the image be used from other threads.
                var bi = new BitmapImage();
                bi.BeginInit();
                bi.CacheOption = BitmapCacheOption.OnLoad;        // lets you replace file later
                bi.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                // A blank path loads Assets\notfound.png under the current directory.
                // UriKind.Absolute makes a relative path throw, which lands in the catch and
                // returns the same not-found image.
                bi.UriSource = new Uri(
                    string.IsNullOrWhiteSpace(pathOrUrl)
                        ? Path.Combine(Environment.CurrentDirectory, "Assets", "notfound.png")
                        : pathOrUrl,
                    UriKind.Absolute
                );
                bi.EndInit();
                bi.Freeze();
                return bi;
            }
            catch
            {
                // Fallback if invalid path
                return new BitmapImage(new Uri(
                    Path.Combine(Environment.CurrentDirectory, "Assets", "notfound.png"),
                    UriKind.Absolute));
            }
        }


        private async void DetailViewModel_OnCompleted(object sender, EventArgs e)
        {
            // Runs after a save: the list is reloaded first and only then is OnBackPressed raised,
            // so the view returns to a list that already holds the saved row.
            await LoadData("");
            OnBackPressed?.Invoke(null, null);
        }


        /// <summary>
        /// Leaving with modified IRATA rows asks first: Save saves them and leaves, while Discard
        /// (or closing the box) reloads the stored rows, dropping the edits, and leaves.
        /// </summary>
        private async void ExecuteBackCommand(object obj)
        {
            // Only rows with IsModified trigger the prompt. Choosing Save starts the IRATA save,
            // which runs in the background, and the view leaves without waiting for it. Any other
            // outcome reloads the stored rows for the current inspector.
            if (IRATAItemsCollection != null && IRATAItemsCollection.Any(x => x.IsModified))
            {
                // Ask what to do with the unsaved IRATA hours
                frmMessageBox msgbox = new frmMessageBox
                {
                    Message = $"You have unsaved IRATA hours. What would you like to do?",
                    BoxTitle = "Inspection Management System - UNSAVED CHANGES",
                    SubmitText = "Save",
                    CancelText = "Discard"
                };
                msgbox.ShowDialog();

                if (msgbox.OkClicked)
                {
                    ExecuteSaveIRATACommand(null);
                }
                else { LoadIRATAHours(InspectorId); }
            }

            OnBackPressed?.Invoke(null, null);
            // The reload starts after OnBackPressed, so the view switches first and the rows
            // arrive when the load finishes.
            await LoadData();
        }



        private void ExecuteAddCommand(object obj)
        {
            // Starts a blank meeting with an empty picture list, so AddPhoto and the save loop
            // always have a collection to work on.
            IsEditing = false;
            DailyMeetingPhotos = new DailyMeetingPhotosDataModel();

            // Initialize a new model for the add case
            CurrentModel = new DailyMeetingModel
            {
                DailyMeetingPictures = new ObservableCollection<DailyMeetingPicturesModel>()

            };

            // Prefil Job Number if blank
            if (CurrentModel != null && string.IsNullOrWhiteSpace(CurrentModel.ProjectName))
            {
                // GetJobContextInfo never returns null. If no Job row matches, JobNumber is null
                // and ProjectName stays null.
                var info = GetJobContextInfo();
                if (info != null)
                {
                    CurrentModel.ProjectName = info.JobNumber;
                }
            }

            //Prefil InspectorID
            if (InspectorId == 0)
            {

                // Runs only when no inspector is selected yet: the logged-in user's InspectorId is
                // used, or 0 when the user has none. Assigning it also loads that inspector's
                // IRATA hours.
                InspectorId = GetLoginParameter.SystemUser.InspectorId == null ? 0 : (Int32)GetLoginParameter.SystemUser.InspectorId;
            }

            OnAddEditPressed?.Invoke(this, null);
        }


        private void ExecuteRemovePicCommand(object obj)
        {
            // obj is the picture path, used to look up a stored picture row. An unstored picture
            // is only taken off the form. A stored one is deleted through DeleteSync, and all
            // eight slots are redrawn from the picture list. A null lookup result, or a DeleteSync
            // result of 0, leaves the form unchanged.
            string picturePath = obj.ToString();

            var model = new DailyMeetingPicturesModel();
            var dm = new DailyMeetingModel();
            model.PicturePath = picturePath;
            var list = new DailyMeetingPictures().Get(model);
            if (list != null)
            {
                model = list.FirstOrDefault();
                // A picture added and not yet saved has no stored row, so it is only taken off
                // the form.
                if (model == null)
                {
                    CurrentModel.DailyMeetingPictures.Remove(CurrentModel.DailyMeetingPictures.FirstOrDefault(x => x.PicturePath == picturePath));
                    return;
                }
                int Status = new DailyMeetingPictures().DeleteSync(new List<DailyMeetingPicturesModel>() { model });
                if (Status > 0)
                {
                    OnItemSynced?.Invoke(model, null);
                    // All slots are reset first because the remaining pictures move down one slot,
                    // so the last filled slot must end up empty. Example: with five pictures and
                    // the second removed, slots 1 to 4 are refilled and slot 5 keeps the empty
                    // image.
                    DailyMeetingPhotos.Pic1 = CommonMethods.GetBitmapImage("", false);
                    DailyMeetingPhotos.Pic2 = CommonMethods.GetBitmapImage("", false);
                    DailyMeetingPhotos.Pic3 = CommonMethods.GetBitmapImage("", false);
                    DailyMeetingPhotos.Pic4 = CommonMethods.GetBitmapImage("", false);
                    DailyMeetingPhotos.Pic5 = CommonMethods.GetBitmapImage("", false);
                    DailyMeetingPhotos.Pic6 = CommonMethods.GetBitmapImage("", false);
                    DailyMeetingPhotos.Pic7 = CommonMethods.GetBitmapImage("", false);
                    DailyMeetingPhotos.Pic8 = CommonMethods.GetBitmapImage("", false);

                    // GetPictures is called with CurrentModel before the slots are refilled from
                    // CurrentModel.DailyMeetingPictures in list order, first entry in Pic1.
                    dm.GetPictures(CurrentModel);
                    var images = CurrentModel.DailyMeetingPictures;
                    if (images.Count > 0) DailyMeetingPhotos.Pic1 = CommonMethods.GetBitmapImage(images[0].PicturePath, false);
                    if (images.Count > 1) DailyMeetingPhotos.Pic2 = CommonMethods.GetBitmapImage(images[1].PicturePath, false);
                    if (images.Count > 2) DailyMeetingPhotos.Pic3 = CommonMethods.GetBitmapImage(images[2].PicturePath, false);
                    if (images.Count > 3) DailyMeetingPhotos.Pic4 = CommonMethods.GetBitmapImage(images[3].PicturePath, false);
                    if (images.Count > 4) DailyMeetingPhotos.Pic5 = CommonMethods.GetBitmapImage(images[4].PicturePath, false);
                    if (images.Count > 5) DailyMeetingPhotos.Pic6 = CommonMethods.GetBitmapImage(images[5].PicturePath, false);
                    if (images.Count > 6) DailyMeetingPhotos.Pic7 = CommonMethods.GetBitmapImage(images[6].PicturePath, false);
                    if (images.Count > 7) DailyMeetingPhotos.Pic8 = CommonMethods.GetBitmapImage(images[7].PicturePath, false);
                }
            }
        }

        public void SelectPicture(int index)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "Image Only(*.jpg; *.jpeg; *.gif; *.bmp; *.png)|*.jpg; *.jpeg; *.gif; *.bmp; *.png";

            // A cancelled dialog leaves FileName empty, so nothing is added.
            dlg.ShowDialog();

            if (!string.IsNullOrEmpty(dlg.FileName))
            {
                AddPhoto(index, dlg.FileName);
            }
        }

        public void DropPictures(int index, string[] files)
        {
            // Dropped files fill consecutive slots starting at the slot they were dropped on,
            // stopping at slot 8; files beyond that are ignored. Example: four files dropped on
            // slot 6 go to slots 6, 7 and 8, and the fourth file is skipped. files must hold at
            // least one entry because files[0] is read directly. An index outside 1 to 8 adds
            // nothing.
            if (index == 1)
            {
                AddPhoto(1, files[0]);
                if (files.Length > 1) { AddPhoto(2, files[1]); }
                if (files.Length > 2) { AddPhoto(3, files[2]); }
                if (files.Length > 3) { AddPhoto(4, files[3]); }
                if (files.Length > 4) { AddPhoto(5, files[4]); }
                if (files.Length > 5) { AddPhoto(6, files[5]); }
                if (files.Length > 6) { AddPhoto(7, files[6]); }
                if (files.Length > 7) { AddPhoto(8, files[7]); }
            }
            else if (index == 2)
            {
                AddPhoto(2, files[0]);
                if (files.Length > 1) { AddPhoto(3, files[1]); }
                if (files.Length > 2) { AddPhoto(4, files[2]); }
                if (files.Length > 3) { AddPhoto(5, files[3]); }
                if (files.Length > 4) { AddPhoto(6, files[4]); }
                if (files.Length > 5) { AddPhoto(7, files[5]); }
                if (files.Length > 6) { AddPhoto(8, files[6]); }
            }
            else if (index == 3)
            {
                AddPhoto(3, files[0]);
                if (files.Length > 1) { AddPhoto(4, files[1]); }
                if (files.Length > 2) { AddPhoto(5, files[2]); }
                if (files.Length > 3) { AddPhoto(6, files[3]); }
                if (files.Length > 4) { AddPhoto(7, files[4]); }
                if (files.Length > 5) { AddPhoto(8, files[5]); }
            }
            else if (index == 4)
            {
                AddPhoto(4, files[0]);
                if (files.Length > 1) { AddPhoto(5, files[1]); }
                if (files.Length > 2) { AddPhoto(6, files[2]); }
                if (files.Length > 3) { AddPhoto(7, files[3]); }
                if (files.Length > 4) { AddPhoto(8, files[4]); }
            }
            else if (index == 5)
            {
                AddPhoto(5, files[0]);
                if (files.Length > 1) { AddPhoto(6, files[1]); }
                if (files.Length > 2) { AddPhoto(7, files[2]); }
                if (files.Length > 3) { AddPhoto(8, files[3]); }
            }
            else if (index == 6)
            {
                AddPhoto(6, files[0]);
                if (files.Length > 1) { AddPhoto(7, files[1]); }
                if (files.Length > 2) { AddPhoto(8, files[2]); }
            }
            else if (index == 7)
            {
                AddPhoto(7, files[0]);
                if (files.Length > 1) { AddPhoto(8, files[1]); }
            }
            else if (index == 8)
            {
                AddPhoto(8, files[0]);
            }
        }

        private void AddPhoto(int index, string filePath)
        {
            // Builds a 200 by 200 PNG thumbnail in Photos\thumbs under BASE_DIR, named after the
            // file without its extension. An existing thumbnail with that name is reused, so two
            // source files with the same base name share one thumbnail. Example: C:\site\deck.jpg
            // gives deck_thumb.png.
            var image = CommonMethods.GetBitmapImage(filePath, false);

            //generate thumb
            string IMAGE_THUMBS_DIR = Globals.BASE_DIR + "Photos\\thumbs\\";

            // The folder is created on first use, so the thumbnail save below has somewhere to
            // write.
            if (!Directory.Exists(IMAGE_THUMBS_DIR))
                Directory.CreateDirectory(IMAGE_THUMBS_DIR);

            var fileName = Path.GetFileNameWithoutExtension(filePath);
            var thumb = IMAGE_THUMBS_DIR + fileName + "_thumb.png";
            if (!File.Exists(thumb))
            {
                var img = CommonMethods.resizeImage(new System.Drawing.Bitmap(filePath), new System.Windows.Size(200, 200));
                img.Save(thumb, System.Drawing.Imaging.ImageFormat.Png);
            }

            AddPhoto(index, filePath, thumb, image);
        }

        private void AddPhoto(int index, string filePath, string thumb, BitmapImage img)
        {
            // Slot numbers start at 1. If the list already has an entry at index - 1, that entry
            // is overwritten in place; otherwise the picture is appended, so its list position can
            // be lower than its slot. Example: with two pictures, a drop on slot 5 appends a third
            // entry while the image shows in Pic5.
            if (CurrentModel.DailyMeetingPictures == null) CurrentModel.DailyMeetingPictures = new ObservableCollection<DailyMeetingPicturesModel>();
            if (CurrentModel.DailyMeetingPictures.Count > index - 1)
            {
                var selectedModel = CurrentModel.DailyMeetingPictures[index - 1];
                selectedModel.PicturePath = filePath;
                selectedModel.ThumbnailPath = thumb;
                selectedModel.Comments = Path.GetFileNameWithoutExtension(filePath);
                // IsUpdated = 1 makes the save loop write this picture even though it already has
                // a local id.
                selectedModel.IsUpdated = 1;
            }
            else
            {
                var comments = Path.GetFileNameWithoutExtension(filePath);
                // DailyMeetingId is copied from the current meeting and is 0 for a meeting that
                // has no server id yet. The save loop later links the picture to the meeting
                // through LocalDailyMeetingId.
                CurrentModel.DailyMeetingPictures.Add(new DailyMeetingPicturesModel() { PicturePath = filePath, DailyMeetingId = CurrentModel.DailyMeetingId, ThumbnailPath = thumb, Comments = comments, IsUpdated = 1 });
            }

            if (index == 1) DailyMeetingPhotos.Pic1 = img;
            else if (index == 2) DailyMeetingPhotos.Pic2 = img;
            else if (index == 3) DailyMeetingPhotos.Pic3 = img;
            else if (index == 4) DailyMeetingPhotos.Pic4 = img;
            else if (index == 5) DailyMeetingPhotos.Pic5 = img;
            else if (index == 6) DailyMeetingPhotos.Pic6 = img;
            else if (index == 7) DailyMeetingPhotos.Pic7 = img;
            else if (index == 8) DailyMeetingPhotos.Pic8 = img;
        }

        /// <summary>
        /// Validates the form.
        /// </summary>
        /// <returns>true if all required fields are valid.</returns>
        public bool Validate()
        {
            // Create a list of the property names to validate.
            var validateProperties = new List<string>();
            // A property passes when the model's indexer returns null for it, meaning no error
            // message. The form is valid only when both ProjectName and MeetingDate pass.
            // ExecuteSaveCommand relies on the model's own Validate(true) and IsValidForm, not on
            // this method.
            validateProperties.Add("ProjectName");
            validateProperties.Add("MeetingDate");

            // Validate each of the properties.
            bool valid = validateProperties.All(property => CurrentModel[property] == null);

            return valid;
        }

        private void ExecuteSaveCommand(object obj)
        {
            // Validate(true) fills IsValidForm on the model. A valid form disables saving, shows a
            // progress bar and hands a copy of the model to a background task. An invalid form
            // raises FocusFirstError and shows a message.
            CurrentModel.Validate(true);
            if (CurrentModel.IsValidForm)
            {
                var fetchDataDetails = new FetchDataDetailsSession().GetDetail();
                CanSave = false;
                var progressBar = new frmProgressBar();
                progressBar.Progress = 0;
                progressBar.Show();

                progressBar.Start();

                // The request is a copy, so the background task writes ids and SyncId to it rather
                // than to the model bound to the form. SyncId starts as the edited meeting's local
                // id.
                var request = Classes.CommonMethods.CopyTo<DailyMeetingModel>(CurrentModel);
                request.SyncId = CurrentModel.LocalDailyMeetingId.ToString();

                // JobId comes from the current fetch session, not from the model.
                request.JobId = fetchDataDetails.JobId;

                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // The local write comes first. A positive result means the row is stored;
                        // from here on the record counts as saved even if the sync fails.
                        var status_local = new DailyMeetingDAL().InsertUpdate(request);
                        if (status_local > 0)
                        {
                            // A meeting without a SyncId (empty or "0") is written a second time,
                            // with SyncId set to request's LocalDailyMeetingId.
                            if (String.IsNullOrEmpty(CurrentModel.SyncId) || CurrentModel.SyncId == "0")
                            {

                                request.SyncId = request.LocalDailyMeetingId.ToString();
                                new DailyMeetingDAL().InsertUpdate(request);
                            }
                            request.SyncId = request.LocalDailyMeetingId.ToString();

                            if (CurrentModel.DailyMeetingPictures != null) // Update fot the photos against the daily meeting 
                            {
                                foreach (var item in CurrentModel.DailyMeetingPictures)
                                {
                                    // Three conditions together make a picture skip: it is already
                                    // stored, it is not flagged IsUpdated, and it has no comments.
                                    // Every other picture is tied to the saved meeting's local id
                                    // and written. Pictures placed through AddPhoto carry
                                    // IsUpdated = 1, so they are always written.
                                    if ((item.LocalDMPId != 0 && item.IsUpdated <= 0) && string.IsNullOrWhiteSpace(item.Comments))
                                    { continue; }
                                    item.LocalDailyMeetingId = request.LocalDailyMeetingId;
                                    item.IsUpdated = 1;
                                    var dmResult = new DailyMeetingPictures().InsertUpdate(item);
                                }
                            }

                            // Raised from the worker thread, not the UI thread.
                            OnItemSaved?.Invoke(this, null);

                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Progress = 50;

                            });

                            //Sync Code from here
                            status_local += new DailyMeetingDAL().Sync(new List<DailyMeetingModel>() { request });

                            if (status_local >= 2)
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    progressBar.Progress = 100;

                                });

                                // Unsynced picture rows from the whole table are narrowed to this
                                // meeting's local id. Each gets its local id as SyncId, and they
                                // are synced in one call. The result does not change the message
                                // shown.
                                var m_pics = SQLiteManager.SQLite.GetUnsync<DailyMeetingPicturesModel>("Daily_Meeting_Pictures");
                                var sync_photos_status = 0;
                                if (m_pics.Count > 0)
                                {
                                    m_pics = m_pics.Where(x => x.LocalDailyMeetingId == request.LocalDailyMeetingId).ToList();
                                    foreach (var item in m_pics)
                                    {
                                        item.SyncId = item.LocalDMPId.ToString();
                                    }

                                    sync_photos_status = new DailyMeetingPictures().Sync(m_pics);
                                }
                                Thread.Sleep(1000);
                                OnItemSynced?.Invoke(request, null);
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    progressBar.Close();

                                    frmMessageBox msgbox = new frmMessageBox
                                    {
                                        Message = $"Daily Meeting Saved and Synced Successfully",
                                        BoxTitle = "Inspection Management System",
                                        SubmitText = "Ok",
                                        CancelText = "Cancel"
                                    };
                                    msgbox.ShowDialog();
                                    // AddEditForm is the form instance created with this view
                                    // model. It closes only after the user dismisses the message
                                    // box.
                                    AddEditForm.Close();
                                });
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    progressBar.Close();

                                    frmMessageBox msgbox = new frmMessageBox
                                    {
                                        Message = $"The Record saved offline. Internet is not available now, it will sync only once there is active internet connection.",
                                        BoxTitle = "Inspection Management System",
                                        SubmitText = "Ok, Got It",
                                        CancelText = "Cancel"
                                    };
                                    msgbox.ShowDialog();
                                    AddEditForm.Close();
                                });
                            }

                            // Dispatcher.Invoke with an async lambda returns at the first await,
                            // so the worker does not wait for the reload. OnCompleted is raised on
                            // the UI thread after the reload, and its handler then raises
                            // OnBackPressed.
                            Application.Current.Dispatcher.Invoke(async () =>
                            {
                                await LoadData();

                                OnCompleted?.Invoke(request, null);
                            });
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Close();

                                frmMessageBox msgbox = new frmMessageBox
                                {
                                    Message = $"Daily Meeting Not Saved Properly. Try Again Later",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok",
                                    CancelText = "Cancel"
                                };
                                msgbox.ShowDialog();
                                AddEditForm.Close();
                            });
                        }
                    }
                    finally
                    {
                        // ✅ Always engage btn on UI thread
                        Application.Current.Dispatcher.Invoke(() => CanSave = true);
                    }
                });
            }
            else
            {
                // Raised before the message box, so the view can move focus to the first invalid
                // field, for example with FindFirstError.
                OnFocusFirstError();
                // Show what's wrong
                Application.Current.Dispatcher.Invoke(() =>
                {

                    frmMessageBox msgbox = new frmMessageBox
                    {
                        Message = $"Please fill in the required fields first.",
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok, Got It",
                        CancelText = "Cancel"
                    };
                    msgbox.ShowDialog();
                });
            }

        }

        /// <summary>
        /// Traverses the visual tree to find the first control with an error.
        /// </summary>
        /// <param name="parent">Parent dependency object.</param>
        /// <returns>Control that has an error.</returns>
        public static System.Windows.Controls.Control FindFirstError(DependencyObject parent)
        {
            // Walks the logical tree depth first. Each child Control is checked for
            // Validation.HasError before its own children are searched, so a parent with an error
            // wins over its children and earlier siblings win over later ones. Children that are
            // not DependencyObjects, such as plain strings, are skipped. Returns null when no
            // control has an error.
            foreach (var child in LogicalTreeHelper.GetChildren(parent))
            {
                if (child is System.Windows.Controls.Control control)
                {
                    if (System.Windows.Controls.Validation.GetHasError(control))
                    {
                        return control;
                    }
                }

                if (child is DependencyObject dependencyObject)
                {
                    var childControl = FindFirstError(dependencyObject);
                    if (childControl != null)
                        return childControl;
                }
            }

            return null;
        }


        private void ExecuteDeleteCommand(object obj)
        {
            // Nothing happens until the user confirms. The row then becomes CurrentModel, and a
            // copy goes to the worker. The worker deletes by the local id, then sends the server
            // DailyMeetingId to SyncDelete.
            if (obj == null) return;
            frmMessageBox confirmBox = new frmMessageBox
            {
                Message = $"Are you sure you want to delete this record?",
                BoxTitle = "Inspection Management System - CONFIRMATION",
                SubmitText = "Yes, Delete This",
                CancelText = "No, Keep This"
            };
            confirmBox.ShowDialog();

            if (!confirmBox.OkClicked)
            {
                return;
            }
            CurrentModel = (DailyMeetingModel)obj;
            var model = Classes.CommonMethods.CopyTo<DailyMeetingModel>(CurrentModel);
            //Delete the record
            var progressBar = new frmProgressBar();
            progressBar.IsIndeterminate = true;
            progressBar.Progress = 0;
            progressBar.Show();

            progressBar.Start();

            Task.Factory.StartNew(() =>
            {

                // A positive result means the local delete succeeded. The row leaves the list
                // whether or not the server delete then succeeds; only the message differs.
                if (new DailyMeetingDAL().Delete(model.LocalDailyMeetingId) > 0)
                {
                    OnItemSaved?.Invoke(model, null);
                    // The server delete is keyed by DailyMeetingId, not by the local id used for
                    // the delete above.
                    var item = new DeletedItem { Id = model.DailyMeetingId };
                    var Status_Result = new DailyMeetingDAL().SyncDelete(new List<DeletedItem>() { item });
                    if (Status_Result > 0)
                    {
                        OnItemSynced?.Invoke(model, null);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();

                            frmMessageBox msgbox = new frmMessageBox
                            {
                                Message = $"Item Deleted and Synced Successfully.",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok",
                                CancelText = ""
                            };
                            msgbox.ShowDialog();
                        });
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();

                            frmMessageBox msgbox = new frmMessageBox
                            {
                                Message = $"Record deleted locally.\n Please sync changes to the server when an internet connection is available.",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok",
                                CancelText = "Cancel"
                            };
                            msgbox.ShowDialog();
                        });
                    }
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Removes CurrentModel, which is the row object passed in as obj. This
                        // runs on the UI thread because the dispatcher's thread owns the
                        // collection.
                        ItemsCollection.Remove(CurrentModel);
                    });
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();

                        frmMessageBox msgbox = new frmMessageBox
                        {
                            Message = $"Process Failed. Try Again Later",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok, Got It",
                            CancelText = "Cancel"
                        };
                        msgbox.ShowDialog();
                    });
                }
            });
        }




        private void OnFocusFirstError()
        {
            // Raise the event to focus the first error.
            FocusFirstError?.Invoke();
        }

        /// <summary>
        /// A row passed as the parameter is exported alone, with the pictures it already carries.
        /// With no row, every meeting in ItemsList is exported, which is the last filtered load.
        /// Their pictures are first read again from the store on the UI thread.
        /// </summary>
        private async void ExecuteAddDailyMeetingRegister(object obj)
        {
            // A single selected meeting is exported on its own
            if (obj is DailyMeetingModel selected)
            {
                await GenerateRegisterPdf(new List<DailyMeetingModel> { selected });
                return;
            }

            var items = ItemsList;
            if (items == null || items.Count == 0)
            {
                MessageBox.Show("No Daily Meeting data found.");
                return;
            }

            // Assign pictures
            foreach (var item in items)
            {
                var picDal = new DailyMeetingPictures();
                var pics = picDal.Get(item.DailyMeetingId > 0
                    ? new DailyMeetingPicturesModel { DailyMeetingId = item.DailyMeetingId }
                    : new DailyMeetingPicturesModel { LocalDailyMeetingId = item.LocalDailyMeetingId });

                item.DailyMeetingPictures = pics != null
                    ? new ObservableCollection<DailyMeetingPicturesModel>(pics)
                    : new ObservableCollection<DailyMeetingPicturesModel>();
            }

            await GenerateRegisterPdf(items);
        }

        private async Task GenerateRegisterPdf(List<DailyMeetingModel> items)
        {
            // Builds one A4 page per meeting. The team table comes from the first meeting's JobId
            // and the scope table from the job-level WSItemsCollection, so both are the same on
            // every page. The date, weather, delays, photos and description come from each
            // meeting.
            string LogedinName = "";
            string LogedinRole = "";

            if (items == null || items.Count == 0)
            {
                MessageBox.Show("No Daily Meeting data found.");
                return;
            }

            // report is a reference into items, so the team list built below is stored on the
            // first meeting itself.
            var report = items.First();

            // Team members of the job, gathered afresh so an earlier export's rows are not kept
            report.Inspectors = new List<InspectorInfo>();
            // Inspector ids are read from JobInspector where the JobNo column equals the first
            // meeting's JobId. Ids with no matching Inspector row are skipped.
            List<int> inspectorIds = GetInspectorIdsByJobId(report.JobId);
            foreach (int inspectorId in inspectorIds)
            {
                var inspector = GetInspectorInfoById(inspectorId);
                if (inspector != null)
                    report.Inspectors.Add(inspector);
            }

            // Logged in user details
            int logedinUserId = 0;
            // A user linked to an inspector is shown by inspector name, with the user role or
            // "Inspector". Any other user is shown by user name, with the role or an empty string.
            // With no logged-in user both values stay empty.
            if (GetLoginParameter.SystemUser != null)
            {
                logedinUserId = GetLoginParameter.SystemUser.InspectorId ?? 0;
                if (logedinUserId > 0)
                {
                    var lginspector = GetInspectorInfoById(logedinUserId);
                    if (lginspector != null)
                    {
                        LogedinName = lginspector.InspectorName;
                        LogedinRole = !string.IsNullOrWhiteSpace(GetLoginParameter.UserRole) ? GetLoginParameter.UserRole : "Inspector";
                    }
                }
                else
                {
                    LogedinName = GetLoginParameter.SystemUser.UserName;
                    LogedinRole = !string.IsNullOrWhiteSpace(GetLoginParameter.UserRole) ? GetLoginParameter.UserRole : "";
                }
            }

            // The default file name is stamped down to the millisecond, so two exports suggest
            // different names.
            var dlg = new Microsoft.Win32.SaveFileDialog
            {
                Filter = "PDF (*.pdf)|*.pdf",
                FileName = "Daily_Progress_Report" + DateTime.Now.ToString("yyyy-MM-dd_HHmmssfff") + ".pdf"
            };

            // Cancelling the dialog ends the export before any file is created.
            if (dlg.ShowDialog() != true)
                return;

            string filePath = dlg.FileName;

            var titleFont = FontFactory.GetFont("Helvetica-Bold", 16f);
            var headerFont = FontFactory.GetFont("Helvetica-Bold", 9f);
            var normalFont = FontFactory.GetFont("Helvetica", 9f);

            // Uses A4 with 20-point margins on every side. Each table below is set to the full
            // width between the margins.
            var doc = new Document(PageSize.A4, 20f, 20f, 20f, 20f);
            // FileMode.Create creates the file or truncates an existing one at this point; the
            // pages are written into it as they are added.
            PdfWriter.GetInstance(doc, new FileStream(filePath, FileMode.Create));
            doc.Open();

            // The job details are read once and printed on every page. They come from the
            // FetchDataParam context, not from the meeting.
            var Jobinfo = GetJobContextInfo();

            var progressBar = new frmProgressBar();
            progressBar.Progress = 0;
            progressBar.Show();

            int totalItems = items.Count;
            int currentItem = 0;

            // The pages are composed on a worker thread, and only the progress value goes back
            // through the dispatcher. Progress is the share of meetings done in whole percent;
            // with 3 meetings it reads 33, 66, then 100.
            await Task.Run(() =>
            {
                foreach (var meeting in items)
                {
                    // Every meeting except the first starts on a new page.
                    if (items.IndexOf(meeting) > 0)
                    {
                        doc.NewPage();
                    }

                    // Header with logo and title
                    var headerTable = new PdfPTable(2);
                    headerTable.WidthPercentage = 100f;
                    headerTable.SetWidths(new float[] { 30f, 70f });

                    var logoCell = new PdfPCell
                    {
                        HorizontalAlignment = Element.ALIGN_CENTER,
                        VerticalAlignment = Element.ALIGN_MIDDLE,
                        MinimumHeight = 60f,
                        Border = Rectangle.BOX
                    };

                    // The organisation logo is scaled to fit 100 by 40 points. An empty logo or
                    // any load error falls back to placeholder text, so the header cell always has
                    // content.
                    try
                    {
                        byte[] logoBytes = OrganizationHelper.GetOrganizationLogoBytes();
                        if (logoBytes != null && logoBytes.Length != 0)
                        {
                            var logo = Image.GetInstance(logoBytes);
                            logo.ScaleToFit(100f, 40f);
                            logo.Alignment = Image.ALIGN_CENTER;
                            logoCell.AddElement(logo);
                        }
                        else
                        {
                            logoCell.AddElement(new Phrase("EXAMPLE\nCOMPANY", headerFont));
                        }
                    }
                    catch (Exception ex)
                    {
                        CommonMethods.LogError(ex.Message, "PDF Logo Load");
                        logoCell.AddElement(new Phrase("EXAMPLE\nCOMPANY", headerFont));
                    }

                    headerTable.AddCell(logoCell);
                    headerTable.AddCell(Cell("Daily Progress Report", titleFont, Element.ALIGN_CENTER));
                    doc.Add(headerTable);
                    doc.Add(new Paragraph("\n"));

                    // Job details
                    var infoTable = new PdfPTable(4);
                    infoTable.WidthPercentage = 100f;
                    infoTable.AddCell(Cell("DATE:", headerFont, Element.ALIGN_LEFT, 1, 20f, BaseColor.LIGHT_GRAY));
                    infoTable.AddCell(Cell(meeting.MeetingDate?.ToString("MM/dd/yyyy"), normalFont));
                    infoTable.AddCell(Cell("CLIENT AND SITE:", headerFont, Element.ALIGN_LEFT, 1, 20f, BaseColor.LIGHT_GRAY));
                    infoTable.AddCell(Cell(Jobinfo.ClientName + "/" + Jobinfo.RigName, normalFont));
                    infoTable.AddCell(Cell("SUPERVISOR:", headerFont, Element.ALIGN_LEFT, 1, 20f, BaseColor.LIGHT_GRAY));
                    infoTable.AddCell(Cell(Jobinfo.ManagerName ?? "NA", normalFont));
                    infoTable.AddCell(Cell("JOB NUMBER:", headerFont, Element.ALIGN_LEFT, 1, 20f, BaseColor.LIGHT_GRAY));
                    infoTable.AddCell(Cell(Jobinfo.JobNumber.ToString(), normalFont));
                    doc.Add(infoTable);
                    doc.Add(new Paragraph("\n"));

                    // Team members
                    var teamTable = new PdfPTable(7);
                    teamTable.WidthPercentage = 100f;
                    teamTable.SetWidths(new float[] { 20f, 15f, 12f, 10f, 10f, 10f, 10f });
                    teamTable.AddCell(Cell("TEAM MEMBERS", headerFont, Element.ALIGN_LEFT, 1, 20f, BaseColor.LIGHT_GRAY));
                    teamTable.AddCell(Cell("POSITION", headerFont, Element.ALIGN_LEFT, 1, 20f, BaseColor.LIGHT_GRAY));
                    teamTable.AddCell(Cell("WORKING HOURS", headerFont, Element.ALIGN_LEFT, 1, 20f, BaseColor.LIGHT_GRAY));
                    teamTable.AddCell(Cell("PERMIT No’s", headerFont, Element.ALIGN_LEFT, 1, 20f, BaseColor.LIGHT_GRAY));
                    teamTable.AddCell(Cell("On Rope", headerFont, Element.ALIGN_LEFT, 1, 20f, BaseColor.LIGHT_GRAY));
                    teamTable.AddCell(Cell("Off Rope", headerFont, Element.ALIGN_LEFT, 1, 20f, BaseColor.LIGHT_GRAY));
                    teamTable.AddCell(Cell("Other", headerFont, Element.ALIGN_LEFT, 1, 20f, BaseColor.LIGHT_GRAY));

                    // report.Inspectors, built above for the first meeting, fills this table on
                    // every page. The hour columns are the inspector's IRATA totals from
                    // GetInspectorInfoById.
                    foreach (var member in report.Inspectors)
                    {
                        teamTable.AddCell(Cell(member.InspectorName ?? "", normalFont));
                        teamTable.AddCell(Cell(member.Qualification ?? "", normalFont));
                        teamTable.AddCell(Cell(member.WorkingHours.ToString(), normalFont));
                        teamTable.AddCell(Cell(member.PermitNo, normalFont));
                        teamTable.AddCell(Cell(member.OnRope.ToString(), normalFont, Element.ALIGN_CENTER));
                        teamTable.AddCell(Cell(member.OffRope.ToString(), normalFont, Element.ALIGN_CENTER));
                        teamTable.AddCell(Cell(member.Other.ToString(), normalFont));
                    }
                    doc.Add(teamTable);

                    // Scope of work
                    var scopeTable = new PdfPTable(5);
                    scopeTable.WidthPercentage = 100f;
                    scopeTable.SetWidths(new float[] { 40f, 10f, 10f, 10f, 15f });
                    scopeTable.AddCell(Cell("SCOPE OF WORK", headerFont, Element.ALIGN_LEFT, 1, 20f, BaseColor.LIGHT_GRAY));
                    scopeTable.AddCell(Cell("ESTIMATED DAYS ON TASK", headerFont, Element.ALIGN_LEFT, 1, 20f, BaseColor.LIGHT_GRAY));
                    scopeTable.AddCell(Cell("DAYS ON TASK", headerFont, Element.ALIGN_LEFT, 1, 20f, BaseColor.LIGHT_GRAY));
                    scopeTable.AddCell(Cell("DAYS REMAINING", headerFont, Element.ALIGN_LEFT, 1, 20f, BaseColor.LIGHT_GRAY));
                    scopeTable.AddCell(Cell("PERCENTAGE COMPLETED", headerFont, Element.ALIGN_LEFT, 1, 20f, BaseColor.LIGHT_GRAY));

                    decimal totalEstDays = 0;
                    decimal totalDaysOnTask = 0;
                    decimal totalDaysRemaining = 0;

                    // Rows with null day values print as 0 and count as 0 in the totals. Example:
                    // rows with 3 and 2 days on task and 1 and 4 days remaining give a TOTAL of 5
                    // on task, 5 remaining and 50 percent.
                    var workScopes = WSItemsCollection ?? new ObservableCollection<WorkScopeModel>();
                    foreach (var ws in workScopes)
                    {
                        scopeTable.AddCell(Cell(ws.WorkScope ?? "", normalFont));
                        scopeTable.AddCell(Cell(ws.EstDaysOnTask?.ToString() ?? "0", normalFont));
                        scopeTable.AddCell(Cell(ws.DaysOnTask?.ToString() ?? "0", normalFont));
                        scopeTable.AddCell(Cell(ws.DaysRemaining?.ToString() ?? "0", normalFont));
                        // A null PctCompleted prints as " %" alone, because the null-conditional
                        // call yields null and concatenation treats it as empty.
                        scopeTable.AddCell(Cell(ws.PctCompleted?.ToString("0.##") + " %", normalFont, Element.ALIGN_CENTER));

                        totalEstDays += ws.EstDaysOnTask ?? 0;
                        totalDaysOnTask += ws.DaysOnTask ?? 0;
                        totalDaysRemaining += ws.DaysRemaining ?? 0;
                    }

                    decimal totalDays = totalDaysOnTask + totalDaysRemaining;
                    decimal totalPct = totalDays > 0 ? Math.Round(totalDaysOnTask / totalDays * 100, 2) : 0;

                    scopeTable.AddCell(Cell("TOTAL", headerFont, Element.ALIGN_RIGHT));
                    scopeTable.AddCell(Cell(totalEstDays.ToString(), headerFont));
                    scopeTable.AddCell(Cell(totalDaysOnTask.ToString(), headerFont));
                    scopeTable.AddCell(Cell(totalDaysRemaining.ToString(), headerFont));
                    scopeTable.AddCell(Cell(totalPct.ToString() + " %", headerFont, Element.ALIGN_CENTER));
                    doc.Add(scopeTable);

                    // Environmental factors
                    var envTable = new PdfPTable(4);
                    envTable.WidthPercentage = 100f;
                    envTable.SetWidths(new float[] { 18f, 12f, 13f, 57f });
                    envTable.AddCell(Cell("ENVIRONMENTAL FACTORS", headerFont, Element.ALIGN_LEFT, 4, 20f, BaseColor.LIGHT_GRAY));
                    envTable.AddCell(Cell("", headerFont));
                    envTable.AddCell(Cell("MORNING", headerFont));
                    envTable.AddCell(Cell("AFTERNOON", headerFont));
                    envTable.AddCell(Cell("REASONS FOR DELAYED WORK / IF ANY:", headerFont));

                    // Five factor rows, each with a morning and an afternoon value. The last row's
                    // label reads Delta-T Value while its values come from the Precipitataion
                    // fields.
                    var factors = new[]
                    {
                        new { Factor = "WIND STRENGTH", M = meeting.WindStrength_M, A = meeting.WindStrength_A },
                        new { Factor = "TEMPERATURE", M = meeting.Temperature_M, A = meeting.Temperature_A },
                        new { Factor = "RELATIVE HUMIDITY", M = meeting.RelHumidity_M, A = meeting.RelHumidity_A },
                        new { Factor = "CLOUD COVER", M = meeting.CloudCover_M, A = meeting.CloudCover_A },
                        new { Factor = "Delta-T Value", M = meeting.Precipitataion_M, A = meeting.Precipitataion_A }
                    };

                    bool delaysAdded = false;
                    foreach (var factor in factors)
                    {
                        envTable.AddCell(Cell(factor.Factor, normalFont));
                        envTable.AddCell(Cell(factor.M, normalFont));
                        envTable.AddCell(Cell(factor.A, normalFont));

                        // The delays cell is added only with the first row and spans all five
                        // rows, so it fills the fourth column beside every factor. Later rows
                        // therefore add only three cells each.
                        if (!delaysAdded)
                        {
                            var delaysCell = Cell(meeting.Delays ?? "", normalFont);
                            delaysCell.Rowspan = factors.Length;
                            delaysCell.VerticalAlignment = Element.ALIGN_TOP;
                            envTable.AddCell(delaysCell);
                            delaysAdded = true;
                        }
                    }
                    doc.Add(envTable);

                    // Photographic report
                    var photoTable = new PdfPTable(2);
                    photoTable.WidthPercentage = 100f;
                    photoTable.AddCell(Cell("PHOTOGRAPHIC REPORT OF DAY’S ACTIVITIES", headerFont, Element.ALIGN_LEFT, 2, 20f, BaseColor.LIGHT_GRAY));

                    var pictures = meeting.DailyMeetingPictures ?? new ObservableCollection<DailyMeetingPicturesModel>();
                    if (pictures.Count == 0)
                    {
                        photoTable.AddCell(ImageCell(null));
                        photoTable.AddCell(ImageCell(null));
                        photoTable.AddCell(ImageCell(null));
                        photoTable.AddCell(Cell("", normalFont, Element.ALIGN_CENTER));
                        photoTable.AddCell(Cell("", normalFont, Element.ALIGN_CENTER));
                    }
                    else
                    {
                        // Pictures print two per row, each pair followed by a caption row with
                        // their comments. An odd count pads the last pair with a "No Image" cell
                        // and an empty caption.
                        for (int p = 0; p < pictures.Count; p += 2)
                        {
                            photoTable.AddCell(ImageCell(pictures[p].PicturePath));
                            if (p + 1 < pictures.Count)
                                photoTable.AddCell(ImageCell(pictures[p + 1].PicturePath));
                            else
                                photoTable.AddCell(ImageCell(null));

                            photoTable.AddCell(Cell(pictures[p].Comments ?? "", normalFont, Element.ALIGN_CENTER));
                            if (p + 1 < pictures.Count)
                                photoTable.AddCell(Cell(pictures[p + 1].Comments ?? "", normalFont, Element.ALIGN_CENTER));
                            else
                                photoTable.AddCell(Cell("", normalFont, Element.ALIGN_CENTER));
                        }
                    }
                    doc.Add(photoTable);

                    // Additional information and sign off
                    var additionalTable = new PdfPTable(2);
                    additionalTable.WidthPercentage = 100f;
                    additionalTable.AddCell(Cell("ADDITIONAL INFORMATION", headerFont, Element.ALIGN_LEFT, 2, 20f, BaseColor.LIGHT_GRAY));
                    additionalTable.AddCell(Cell(meeting.Description, normalFont, Element.ALIGN_LEFT, 2, 40f));

                    var receivedFrom = new Phrase();
                    receivedFrom.Add(new Chunk("RECEIVED FROM: ", headerFont));
                    receivedFrom.Add(new Chunk(LogedinName ?? "", normalFont));
                    additionalTable.AddCell(new PdfPCell(receivedFrom));

                    var position = new Phrase();
                    position.Add(new Chunk("POSITION: ", headerFont));
                    position.Add(new Chunk(LogedinRole ?? "", normalFont));
                    additionalTable.AddCell(new PdfPCell(position));
                    doc.Add(additionalTable);

                    currentItem++;
                    int progressValue = (int)(currentItem * 100d / totalItems);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Progress = progressValue;
                    });
                }
            });

            // Closing the document finishes writing the file. The file is then opened with the
            // default PDF handler through the shell.
            doc.Close();
            progressBar.Progress = 100;
            progressBar.Close();

            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(filePath) { UseShellExecute = true });
        }

        private PdfPCell Cell(string text, Font font, int align = Element.ALIGN_LEFT, int colspan = 1, float height = 20f, BaseColor bg = null)
        {
            // Shared text cell: it is centred vertically, has 5-point padding and a minimum height
            // of 20 unless another is given. It gets a background only when bg is passed.
            var cell = new PdfPCell(new Phrase(text, font))
            {
                HorizontalAlignment = align,
                VerticalAlignment = Element.ALIGN_MIDDLE,
                Colspan = colspan,
                MinimumHeight = height,
                Padding = 5f
            };

            if (bg != null)
                cell.BackgroundColor = bg;

            return cell;
        }

        private PdfPCell ImageCell(string imagePath, float maxHeight = 120f)
        {
            var cell = new PdfPCell
            {
                Border = Rectangle.BOX,
                HorizontalAlignment = Element.ALIGN_CENTER,
                VerticalAlignment = Element.ALIGN_MIDDLE,
                MinimumHeight = maxHeight
            };

            try
            {
                // Images are drawn only when a network is reported available. Otherwise a
                // non-blank path shows the offline notice, even when the path is a local file.
                // Images are scaled to fit 250 points wide and maxHeight tall, and any load error
                // shows "Invalid Image".
                bool isOnline = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();

                if (isOnline && !string.IsNullOrWhiteSpace(imagePath))
                {
                    var img = Image.GetInstance(imagePath);
                    img.ScaleToFit(250f, maxHeight);
                    img.Alignment = Image.ALIGN_CENTER;
                    cell.AddElement(img);
                }
                else if (!isOnline && !string.IsNullOrWhiteSpace(imagePath))
                {
                    cell.AddElement(new Phrase("Images cannot be displayed while offline.", FontFactory.GetFont("Helvetica", 8f)));
                }
                else
                {
                    cell.AddElement(new Phrase("No Image", FontFactory.GetFont("Helvetica", 8f)));
                }
            }
            catch
            {
                cell.AddElement(new Phrase("Invalid Image", FontFactory.GetFont("Helvetica", 8f)));
            }

            return cell;
        }

        public async Task<List<DailyMeetingModel>> GetAllItemsAsync()
        {
            // Reads every DailyMeeting row with a fixed column list, newest first, on a worker
            // thread. Unlike LoadData, the query has no ISDELETED condition, and the columns are
            // mapped by hand. A NULL text column becomes an empty string because DBNull's ToString
            // returns one; NULL dates become null and NULL ids become 0.
            return await Task.Run(() =>
            {
                var result = new List<DailyMeetingModel>();

                string query = @"
            SELECT           
                LocalDailyMeetingId,
                DailyMeetingId,
                MeetingDate,
                PrjStartDate,
                ProjectName,
                Activity,
                WorkScope,             
                Weather,
                ConReport,
                AddWork,
                Delays,
                PctWorkscope,
                AlloctDays,
                OnSiteDays,
                EstTime,                
                Toolbox,
                TimeKeep,
                PerformSwp,
                WindStrength_M,
                WindStrength_A,
                Temperature_M,
                Temperature_A,
                RelHumidity_M,
                RelHumidity_A,
                CloudCover_M,
                CloudCover_A,
                Precipitataion_M,
                Precipitataion_A,
                Description,

                JobId               
            FROM DailyMeeting
            ORDER BY CreatedOn DESC;
        ";

                using (var conn = new SQLiteConnection(Connections.GetSqliteConnection()))
                using (var cmd = new SQLiteCommand(query, conn))
                {
                    conn.Open();
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var item = new DailyMeetingModel();
                            item.MeetingDate = reader["MeetingDate"] == DBNull.Value ? null : Convert.ToDateTime(reader["MeetingDate"]);
                            item.PrjStartDate = reader["PrjStartDate"] == DBNull.Value ? null : Convert.ToDateTime(reader["PrjStartDate"]);
                            item.ProjectName = reader["ProjectName"]?.ToString();
                            item.Activity = reader["Activity"]?.ToString();
                            item.WorkScope = reader["WorkScope"]?.ToString();
                            item.Weather = reader["Weather"]?.ToString();
                            item.ConReport = reader["ConReport"]?.ToString();
                            item.AddWork = reader["AddWork"]?.ToString();
                            item.Delays = reader["Delays"]?.ToString();
                            item.PctWorkscope = reader["PctWorkscope"]?.ToString();
                            item.AlloctDays = reader["AlloctDays"]?.ToString();
                            item.OnSiteDays = reader["OnSiteDays"]?.ToString();
                            item.EstTime = reader["EstTime"]?.ToString();
                            item.Toolbox = reader["Toolbox"]?.ToString();
                            item.TimeKeep = reader["TimeKeep"]?.ToString();
                            item.PerformSwp = reader["PerformSwp"]?.ToString();
                            item.WindStrength_M = reader["WindStrength_M"]?.ToString();
                            item.WindStrength_A = reader["WindStrength_A"]?.ToString();
                            item.Temperature_M = reader["Temperature_M"]?.ToString();
                            item.Temperature_A = reader["Temperature_A"]?.ToString();
                            item.RelHumidity_M = reader["RelHumidity_M"]?.ToString();
                            item.RelHumidity_A = reader["RelHumidity_A"]?.ToString();
                            item.CloudCover_M = reader["CloudCover_M"]?.ToString();
                            item.CloudCover_A = reader["CloudCover_A"]?.ToString();
                            item.Precipitataion_M = reader["Precipitataion_M"]?.ToString();
                            item.Precipitataion_A = reader["Precipitataion_A"]?.ToString();
                            item.Description = reader["Description"]?.ToString();
                            item.LocalDailyMeetingId = reader["LocalDailyMeetingId"] != DBNull.Value ? Convert.ToInt32(reader["LocalDailyMeetingId"]) : 0;
                            item.DailyMeetingId = reader["DailyMeetingId"] != DBNull.Value ? Convert.ToInt32(reader["DailyMeetingId"]) : 0;
                            item.JobId = reader["JobId"] != DBNull.Value ? Convert.ToInt32(reader["JobId"]) : 0;
                            result.Add(item);
                        }
                    }
                }

                return result;
            });
        }

        public InspectorInfo GetInspectorInfoById(int inspectorId)
        {
            // Returns one inspector with hour totals summed over all of that inspector's
            // IRATAHours rows, or null when no Inspector row matches. Missing hours become 0
            // through the LEFT JOIN and IFNULL. Example: OS rope 4, OF rope 2, OS other 1, OF
            // other 1 and training 3 give OnRope 4, OffRope 2, Other 2 and WorkingHours 11.
            InspectorInfo info = null;

            using (var conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();

                string query = @"
                        SELECT 
                                ins.InspectorId,
                                ins.InspectorName,
                                ins.Qualification,
                                ins.EmailAddress,
                                ins.SignatureUrl,
                                ins.SingImageBinary,
                                ins.PermitNo,
                                IFNULL(irata.WorkingHours, 0) AS WorkingHours,
                                IFNULL(irata.OnRope, 0)       AS OnRope,
                                IFNULL(irata.OffRope, 0)      AS OffRope,
                                IFNULL(irata.Other, 0)        AS Other
                            FROM Inspector ins
                            LEFT JOIN
                            (
                                SELECT 
                                    InspectorId,
                                    SUM(IFNULL(OS_RopeHrs,0)) AS OnRope,
                                    SUM(IFNULL(OF_RopeHrs,0)) AS OffRope,
                                    SUM(IFNULL(OS_OtherHrs,0) + IFNULL(OF_OtherHrs,0)) AS Other,
                                    SUM(
                                        IFNULL(OS_RopeHrs,0) +
                                        IFNULL(OF_RopeHrs,0) +
                                        IFNULL(OS_OtherHrs,0) +
                                        IFNULL(OF_OtherHrs,0) +
                                        IFNULL(TrainingHrs,0)
                                    ) AS WorkingHours
                                FROM IRATAHours
                                GROUP BY InspectorId
                            ) irata 
                            ON irata.InspectorId = ins.InspectorId
                            WHERE ins.InspectorId = @InspectorId
                            LIMIT 1;
                             ";

                using (var cmd = new SQLiteCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@InspectorId", inspectorId);

                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            info = new InspectorInfo
                            {
                                InspectorName = reader["InspectorName"]?.ToString(),
                                Qualification = reader["Qualification"]?.ToString(),
                                SignatureUrl = reader["SignatureUrl"]?.ToString(),
                                SingImageBinary = reader["SingImageBinary"] != DBNull.Value ? (byte[])reader["SingImageBinary"] : null,
                                WorkingHours = reader["WorkingHours"] == DBNull.Value ? 0 : Convert.ToDecimal(reader["WorkingHours"]),
                                PermitNo = reader["PermitNo"].ToString(),
                                OnRope = reader["OnRope"] == DBNull.Value ? 0 : Convert.ToDecimal(reader["OnRope"]),
                                OffRope = reader["OffRope"] == DBNull.Value ? 0 : Convert.ToDecimal(reader["OffRope"]),
                                Other = reader["Other"] == DBNull.Value ? 0 : Convert.ToDecimal(reader["Other"])
                            };
                        }
                    }
                }
            }

            return info;
        }

        private void ExecuteAddIRATARowCommand(object obj)
        {
            // Requires a selected inspector. The new row goes in at the top, flagged IsModified so
            // the save and back commands pick it up. All hour columns start at 0, and Details
            // starts empty, which validation rejects until it is filled in.
            if (InspectorId == 0)
            {
                frmMessageBox msgbox = new frmMessageBox
                {
                    Message = "Please select Inspector first.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok"
                };
                msgbox.ShowDialog();
                return;
            }

            var row = new IRATAHoursModel
            {
                InspectorId = InspectorId,
                Details = "",
                OS_RopeHrs = 0,
                OS_OtherHrs = 0,
                OF_RopeHrs = 0,
                OF_OtherHrs = 0,
                TrainingHrs = 0,
                CreatedOn = DateTime.Now,
                CreatedBy = GetLoginParameter.UserId,
                IsModified = true
            };

            IRATAItemsCollection.Insert(0, row);
        }

        private void ExecuteDeleteIRATARowCommand(object obj)
        {
            if (obj == null) return;

            frmMessageBox confirmBox = new frmMessageBox
            {
                Message = "Are you sure you want to delete this IRATA record?",
                BoxTitle = "Inspection Management System - CONFIRMATION",
                SubmitText = "Yes, Delete This",
                CancelText = "No, Keep This"
            };
            confirmBox.ShowDialog();

            if (!confirmBox.OkClicked) return;

            // After confirmation, a row with no local id is only removed from the grid. A stored
            // row is deleted locally on a worker thread, then its server IRATAExpId is sent to
            // SyncDelete. The row leaves the grid whenever the local delete succeeds, and
            // OnItemSynced follows only a successful sync.
            var currentModel = (IRATAHoursModel)obj;

            // Unsaved row, just remove it from the grid
            if (currentModel.LocalIRATAExpId == 0)
            {
                IRATAItemsCollection.Remove(currentModel);
                return;
            }

            // The worker uses this copy. currentModel itself is kept so the exact grid row can be
            // removed afterwards.
            var model = Classes.CommonMethods.CopyTo<IRATAHoursModel>(currentModel);
            var progressBar = new frmProgressBar { IsIndeterminate = true, Progress = 0 };
            progressBar.Show();
            progressBar.Start();

            Task.Factory.StartNew(() =>
            {
                var dal = new IRATAHoursDAL();
                if (dal.Delete(model.LocalIRATAExpId) > 0)
                {
                    OnItemSaved?.Invoke(model, null);
                    var deleted = new DeletedItem { Id = model.IRATAExpId };
                    int syncResult = dal.SyncDelete(new List<DeletedItem>() { deleted });

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();
                        if (syncResult > 0)
                            OnItemSynced?.Invoke(model, null);
                        IRATAItemsCollection.Remove(currentModel);
                    });
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();

                        frmMessageBox msgbox = new frmMessageBox
                        {
                            Message = "Process Failed. Try Again Later",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok, Got It",
                            CancelText = "Cancel"
                        };
                        msgbox.ShowDialog();
                    });
                }
            });
        }

        private void ExecuteAddWSRowCommand(object obj)
        {
            // Appends a blank row for the current job, flagged IsModified. The append raises
            // CollectionChanged, which recomputes the totals and the Activity text.
            var row = new WorkScopeModel
            {
                JobNo = FetchDataParam.jobNo,
                WorkScope = "",
                EstDaysOnTask = 0,
                DaysOnTask = 0,
                DaysRemaining = 0,
                CreatedOn = DateTime.Now,
                CreatedBy = GetLoginParameter.UserId,
                IsModified = true
            };

            WSItemsCollection.Add(row);
        }

        private List<int> GetInspectorIdsByJobId(int jobId)
        {
            // Matches the JobNo column of JobInspector against the given value. The list is empty
            // when nothing matches.
            var ids = new List<int>();

            using (var conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();

                string query = @"
            SELECT InspectorId
            FROM JobInspector
            WHERE JobNo = @JobId;
        ";

                using (var cmd = new SQLiteCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@JobId", jobId);

                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            ids.Add(Convert.ToInt32(reader["InspectorId"]));
                        }
                    }
                }
            }

            return ids;
        }

        public JobContextInfo GetJobContextInfo()
        {
            // Always returns an object, whose fields stay null when no Job row matches the current
            // job number. Clients and Rigs are joined on the client and rig ids held in
            // FetchDataParam, not on columns of the job row, so a missing client or rig only
            // leaves ClientName or RigName null.
            var info = new JobContextInfo();

            using (var conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();

                string query = @"
SELECT 
    c.ClientName,
    r.RigName,
    j.JobNumber,
    j.WONumber,
    j.PoNumber,
    j.CertifiedEquipmentColor,
    j.ReportIssueDate,
    j.CompanyAddress,
    j.RigLocation,
    j.ClientRepName,
    j.ClientRepSignatureUrl,
    j.JobDescription,
    j.ManagerName,
    j.ManagerSignatureUrl
    
FROM Job j
LEFT JOIN Clients c ON c.ClientId = @ClientId
LEFT JOIN Rigs r ON r.RigId = @RigId
WHERE j.JobNo = @JobNo
";

                using (var cmd = new SQLiteCommand(query, conn))
                {
                    cmd.Parameters.AddWithValue("@ClientId", FetchDataParam.clientId);
                    cmd.Parameters.AddWithValue("@RigId", FetchDataParam.rigId);
                    cmd.Parameters.AddWithValue("@JobNo", FetchDataParam.jobNo);

                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            info.ClientName = reader["ClientName"]?.ToString();
                            info.RigName = reader["RigName"]?.ToString();
                            info.JobNumber = reader["JobNumber"]?.ToString();
                            info.WONumber = reader["WONumber"]?.ToString();
                            info.PoNumber = reader["PoNumber"]?.ToString();
                            info.CertifiedEquipmentColor = reader["CertifiedEquipmentColor"]?.ToString();
                            info.ReportIssueDate = reader["ReportIssueDate"]?.ToString();
                            info.CompanyAddress = reader["CompanyAddress"]?.ToString();
                            info.RigLocation = reader["RigLocation"]?.ToString();
                            info.ClientRepSignatureUrl = reader["ClientRepSignatureUrl"]?.ToString();
                            info.ClientRepName = reader["ClientRepName"]?.ToString();
                            info.JobDescription = reader["JobDescription"]?.ToString();
                            info.ManagerName = reader["ManagerName"]?.ToString();
                            info.ManagerSignatureUrl = reader["ManagerSignatureUrl"]?.ToString();
                        }
                    }
                }
            }

            return info;
        }

        private void LoadIRATAHours(int inspectorId)
        {
            // A zero id clears the existing grid in place. Any other id loads that inspector's
            // rows, drops those marked deleted, and clears IsModified so only later edits count as
            // unsaved. It then replaces the collection, which raises the property change.
            if (inspectorId == 0)
            {
                IRATAItemsCollection.Clear();
                return;
            }

            var dal = new IRATAHoursDAL();
            var rows = dal.Get(new IRATAHoursModel { InspectorId = inspectorId });
            rows = rows.Where(x => x.IsDeleted == 0).ToList();

            foreach (var row in rows)
                row.IsModified = false;

            IRATAItemsCollection = new ObservableCollection<IRATAHoursModel>(rows);
        }

        private bool ValidateIRATARows(List<IRATAHoursModel> rows, out string errorMessage)
        {
            // Stops at the first failing row and reports that row's message. Only the rows passed
            // in are checked, which are the modified ones.
            errorMessage = null;

            foreach (var row in rows)
            {
                if (string.IsNullOrWhiteSpace(row.Details))
                {
                    errorMessage = "Details cannot be empty.";
                    return false;
                }

                if (row.OS_RopeHrs < 0 || row.OS_OtherHrs < 0 || row.OF_RopeHrs < 0 || row.OF_OtherHrs < 0 || row.TrainingHrs < 0)
                {
                    errorMessage = "Hours cannot be negative.";
                    return false;
                }
            }

            return true;
        }

        private void ExecuteSaveIRATACommand(object obj)
        {
            // The checks run in this order: an inspector is selected, the grid is not empty, at
            // least one row is modified, and the rows pass validation. Only modified rows are
            // written, on a worker thread, each stamped with the selected InspectorId.
            if (InspectorId == 0)
            {
                frmMessageBox msgbox = new frmMessageBox
                {
                    Message = "Please select Inspector.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok"
                };
                msgbox.ShowDialog();
                return;
            }

            if (IRATAItemsCollection == null || IRATAItemsCollection.Count == 0)
            {
                frmMessageBox msgbox = new frmMessageBox
                {
                    Message = "No IRATA data to save.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok"
                };
                msgbox.ShowDialog();
                return;
            }

            // Only rows flagged IsModified go further. The count check above only catches an empty
            // grid.
            var modifiedRows = IRATAItemsCollection.Where(x => x.IsModified).ToList();
            if (!modifiedRows.Any())
            {
                frmMessageBox msgbox = new frmMessageBox
                {
                    Message = "No changes detected.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok"
                };
                msgbox.ShowDialog();
                return;
            }

            if (!ValidateIRATARows(modifiedRows, out string errorMessage))
            {
                frmMessageBox msgbox = new frmMessageBox
                {
                    Message = errorMessage,
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok"
                };
                msgbox.ShowDialog();
                return;
            }

            CanSave = false;
            var progressBar = new frmProgressBar();
            progressBar.Progress = 0;
            progressBar.Show();
            progressBar.Start();

            Task.Factory.StartNew(() =>
            {
                try
                {
                    int savedCount = 0;
                    int syncCount = 0;
                    var dal = new IRATAHoursDAL();

                    foreach (var row in modifiedRows)
                    {
                        row.InspectorId = InspectorId;
                        savedCount += dal.InsertUpdate(row);

                        // A row without a SyncId is written again with SyncId set to its local id.
                        // That second write also counts toward savedCount.
                        if (string.IsNullOrEmpty(row.SyncId) || row.SyncId == "0")
                        {
                            row.SyncId = row.LocalIRATAExpId.ToString();
                            savedCount += dal.InsertUpdate(row);
                        }
                    }

                    if (savedCount > 0)
                    {
                        // IsModified is cleared as soon as the local write succeeds, so after a
                        // failed sync the back command no longer treats these rows as unsaved. The
                        // same rows are still passed to Sync below.
                        foreach (var row in modifiedRows)
                            row.IsModified = false;

                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Progress = 50;
                        });

                        // Sync receives only this batch of modified rows. A positive count gives
                        // the synced message and zero gives the offline one.
                        syncCount = dal.Sync(modifiedRows);

                        if (syncCount > 0)
                        {
                            foreach (var row in modifiedRows)
                                row.IsModified = false;

                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Progress = 100;
                            });

                            Thread.Sleep(800);

                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Close();

                                frmMessageBox msgbox = new frmMessageBox
                                {
                                    Message = "IRATA Hours Saved and Synced Successfully",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok"
                                };
                                msgbox.ShowDialog();
                            });
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Close();

                                frmMessageBox msgbox = new frmMessageBox
                                {
                                    Message = "IRATA Hours saved offline. It will sync when internet is available.",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok"
                                };
                                msgbox.ShowDialog();
                            });
                        }
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();

                            frmMessageBox msgbox = new frmMessageBox
                            {
                                Message = "IRATA Hours not saved properly.",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok"
                            };
                            msgbox.ShowDialog();
                        });
                    }
                }
                finally
                {
                    Application.Current.Dispatcher.Invoke(() => CanSave = true);
                }
            });
        }

        private void ExecuteSaveWorkScope(object obj)
        {
            // Follows the same flow as the IRATA save: it checks for rows, for changes and for
            // empty scope names, then writes only the modified rows on a worker thread. Each row
            // is stamped with the current job number.
            if (WSItemsCollection == null || WSItemsCollection.Count == 0)
            {
                frmMessageBox msgbox = new frmMessageBox
                {
                    Message = "No work scope data to save.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok"
                };
                msgbox.ShowDialog();
                return;
            }

            var modifiedRows = WSItemsCollection.Where(x => x.IsModified).ToList();
            if (!modifiedRows.Any())
            {
                frmMessageBox msgbox = new frmMessageBox
                {
                    Message = "No changes detected.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok"
                };
                msgbox.ShowDialog();
                return;
            }

            if (!ValidateWorkScopeRows(modifiedRows, out string errorMessage))
            {
                frmMessageBox msgbox = new frmMessageBox
                {
                    Message = errorMessage,
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok"
                };
                msgbox.ShowDialog();
                return;
            }

            CanSave = false;
            var progressBar = new frmProgressBar { Progress = 0 };
            progressBar.Show();
            progressBar.Start();

            Task.Factory.StartNew(() =>
            {
                try
                {
                    int savedCount = 0;
                    var dal = new WorkScopeDAL();

                    foreach (var row in modifiedRows)
                    {
                        row.JobNo = FetchDataParam.jobNo;
                        savedCount += dal.InsertUpdate(row);

                        if (string.IsNullOrEmpty(row.SyncId) || row.SyncId == "0")
                        {
                            row.SyncId = row.LocalWorkScopeId.ToString();
                            savedCount += dal.InsertUpdate(row);
                        }
                    }

                    if (savedCount > 0)
                    {
                        // Clearing IsModified does not raise CollectionChanged, so the totals are
                        // not recomputed here.
                        foreach (var row in modifiedRows)
                            row.IsModified = false;

                        Application.Current.Dispatcher.Invoke(() => progressBar.Progress = 50);

                        int syncCount = dal.Sync(modifiedRows);

                        if (syncCount > 0)
                        {
                            Application.Current.Dispatcher.Invoke(() => progressBar.Progress = 100);
                            Thread.Sleep(800);

                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Close();

                                frmMessageBox msgbox = new frmMessageBox
                                {
                                    Message = "Work Scope Saved and Synced Successfully",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok"
                                };
                                msgbox.ShowDialog();
                            });
                        }
                        else
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Close();

                                frmMessageBox msgbox = new frmMessageBox
                                {
                                    Message = "Work Scope saved offline. It will sync when internet is available.",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok"
                                };
                                msgbox.ShowDialog();
                            });
                        }
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();

                            frmMessageBox msgbox = new frmMessageBox
                            {
                                Message = "Work Scope not saved properly.",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok"
                            };
                            msgbox.ShowDialog();
                        });
                    }
                }
                finally
                {
                    Application.Current.Dispatcher.Invoke(() => CanSave = true);
                }
            });
        }

        private void ExecuteDeleteWSRowCommand(object obj)
        {
            if (obj == null) return;

            // Follows the same flow as the IRATA row delete, using LocalWorkScopeId for the local
            // delete and WorkScopeId for the server delete. Removing the row from
            // WSItemsCollection raises CollectionChanged, so the totals and the Activity text are
            // rebuilt.
            var item = (WorkScopeModel)obj;

            frmMessageBox confirmBox = new frmMessageBox
            {
                Message = "Are you sure you want to delete this work scope item?",
                BoxTitle = "Inspection Management System - CONFIRMATION",
                SubmitText = "Yes, Delete",
                CancelText = "No, Keep"
            };
            confirmBox.ShowDialog();

            if (!confirmBox.OkClicked) return;

            // Unsaved row, just remove it from the grid
            if (item.LocalWorkScopeId == 0)
            {
                WSItemsCollection.Remove(item);
                return;
            }

            var model = Classes.CommonMethods.CopyTo<WorkScopeModel>(item);
            var progressBar = new frmProgressBar { IsIndeterminate = true };
            progressBar.Show();
            progressBar.Start();

            Task.Factory.StartNew(() =>
            {
                var dal = new WorkScopeDAL();
                if (dal.Delete(model.LocalWorkScopeId) > 0)
                {
                    OnItemSaved?.Invoke(model, null);
                    var deleted = new DeletedItem { Id = model.WorkScopeId };
                    int syncResult = dal.SyncDelete(new List<DeletedItem>() { deleted });

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();
                        if (syncResult > 0)
                            OnItemSynced?.Invoke(model, null);
                        WSItemsCollection.Remove(item);
                    });
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();

                        frmMessageBox msgbox = new frmMessageBox
                        {
                            Message = "Delete failed.",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok"
                        };
                        msgbox.ShowDialog();
                    });
                }
            });
        }

        private void UpdateWorkScopeTotals()
        {
            // Rebuilds the TOTAL row from WSItemsCollection. It runs when CurrentModel is set,
            // when rows are added or removed, and through RefreshWorkScopeTotals. With no rows,
            // the totals row is cleared and Activity is left as it is.
            if (WSItemsCollection == null || WSItemsCollection.Count == 0)
            {
                DailyWorkScopeTotals = null;
                return;
            }

            var totals = new WorkScopeModel
            {
                WorkScope = "TOTAL",
                EstDaysOnTask = WSItemsCollection.Sum(x => x.EstDaysOnTask ?? 0),
                DaysOnTask = WSItemsCollection.Sum(x => x.DaysOnTask ?? 0),
                DaysRemaining = WSItemsCollection.Sum(x => x.DaysRemaining ?? 0)
            };

            decimal daysOnTask = totals.DaysOnTask ?? 0;
            decimal daysRemaining = totals.DaysRemaining ?? 0;
            decimal totalDays = daysOnTask + daysRemaining;

            // Example: rows with 3 and 2 days on task and 1 and 4 days remaining give 5 on task
            // and 5 remaining, so 5 / 10 × 100 = 50. With zero total days the percentage is 0.
            totals.PctCompleted = totalDays > 0 ? Math.Round(daysOnTask / totalDays * 100, 2) : 0;

            // Summarize the progress of each scope into the activity text
            var sb = new StringBuilder();
            foreach (var ws in WSItemsCollection)
            {
                // Writes one line per row using that row's own PctCompleted; a null percentage
                // prints as 0. Example: a scope named Deck at 40 gives "Deck is 40% completed".
                // The trailing line break is trimmed before the text replaces
                // CurrentModel.Activity.
                sb.AppendLine(string.Format("{0} is {1:0.##}% completed", ws.WorkScope, ws.PctCompleted ?? 0));
            }

            if (CurrentModel != null)
            {
                CurrentModel.Activity = sb.ToString().TrimEnd();
            }

            // CurrentModel is announced as changed, so bindings to its members, such as Activity,
            // read the new text.
            OnPropertyChanged("CurrentModel");
            DailyWorkScopeTotals = totals;
        }

        public void RefreshWorkScopeTotals()
        {
            // Public entry point for recomputing. Editing values inside an existing row does not
            // raise CollectionChanged, so callers use this method after such edits.
            UpdateWorkScopeTotals();
        }

        private bool ValidateWorkScopeRows(List<WorkScopeModel> rows, out string errorMessage)
        {
            errorMessage = null;

            foreach (var row in rows)
            {
                if (string.IsNullOrWhiteSpace(row.WorkScope))
                {
                    errorMessage = "Scope of Work cannot be empty.";
                    return false;
                }
            }

            return true;
        }

        private void LoadJobWorkScope()
        {
            // Loads the current job's scope rows and marks them unmodified. CollectionChanged is
            // hooked on the new collection before the first totals are computed.
            int jobNo = FetchDataParam.jobNo;

            var dal = new WorkScopeDAL();
            var rows = dal.Get(new WorkScopeModel { JobNo = jobNo });

            foreach (var row in rows)
                row.IsModified = false;

            WSItemsCollection = new ObservableCollection<WorkScopeModel>(rows);
            WSItemsCollection.CollectionChanged += (s, e) => UpdateWorkScopeTotals();

            UpdateWorkScopeTotals();
        }

        private void ExecuteApplyDateFilter(object obj)
        {
            // Only the date parts are compared, so a From and To on the same day with different
            // times pass. When both ends are set and From is later, a message is shown and nothing
            // reloads; otherwise LoadData runs unawaited with the current keyword.
            bool invalidRange = DateFilter.DateFrom.HasValue && DateFilter.DateTo.HasValue
                && DateFilter.DateFrom.Value.Date > DateFilter.DateTo.Value.Date;

            if (invalidRange)
            {
                frmMessageBox msgbox = new frmMessageBox
                {
                    BoxTitle = "Inspection Management System",
                    Message = "\"Date From\" cannot be later than \"Date To\".\nPlease adjust the range.",
                    SubmitText = "OK",
                    CancelText = ""
                };
                msgbox.ShowDialog();
                return;
            }

            LoadData(Keyword);
        }

        private void ExecuteClearDateFilter(object obj)
        {
            // Clears the filter, then reloads the list with the current keyword.
            DateFilter.Clear();
            LoadData(Keyword);
        }

        #endregion




    }
}
