/*
 * Drives a time sheet screen for the current job. It loads non-deleted TimeSheet rows from the
 * local SQLite store, fills in inspector names, and filters the rows by keyword and date range
 * before exposing them through ItemsCollection. Add and Edit prepare CurrentModel and the job's
 * asset list, then raise OnAddEditPressed so a form can open. Save validates the form, rejects
 * days that clash with existing rows, and then, on a worker task, writes one time sheet per chosen
 * day, rewrites its asset links and tries to sync both with the server. A save that stores at
 * least one row reloads the list, while a delete removes its row from ItemsCollection directly.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Zentanor.RennoVo;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.ViewModels
{
    public class TimeSheetViewModel : BaseViewModel
    {
        /// <summary>
        /// True only while an existing row is open through Edit. Save then keeps to that row's own
        /// date, ignores ToDate and leaves the row out of its duplicate check.
        /// </summary>
        public bool IsEditing { get; set; }
        private ObservableCollection<TimeSheetModel> _itemsCollection;
        private TimeSheetModel _currentModel;
        private List<TimeSheetModel> TimeSheetsList { get; set; }
        /// <summary>
        /// The job's inspectors for the dropdown, as left by LoadInspectors. LoadData also reads
        /// this list on its worker to build the name lookup.
        /// </summary>
        private List<InspectorModel> _inspectors;
        public List<InspectorModel> Inspectors
        {
            get { return _inspectors; }
            set { SetProperty(ref _inspectors, value, "Inspectors"); }
        }

        /// <summary>
        /// Assets of the current job shown as a tick list. Each item's IsSelectedForGrid is what
        /// Save reads to decide which asset links the time sheets get.
        /// </summary>
        private ObservableCollection<AssetInventoryModel> _jobAssetInventories;
        public ObservableCollection<AssetInventoryModel> JobAssetInventories
        {
            get { return _jobAssetInventories; }
            set { SetProperty(ref _jobAssetInventories, value, "JobAssetInventories"); }
        }
        /// <summary>
        /// The full filtered result of the latest load that passed its version check, in the same
        /// order as ItemsCollection.
        /// </summary>
        public List<TimeSheetModel> ItemsList { get; set; }

        /// <summary>
        /// Cleared for as long as a save worker runs and set back in that worker's finally block on
        /// the dispatcher thread.
        /// </summary>
        private bool _canSave;
        public bool CanSave
        {
            get { return _canSave; }
            set { SetProperty(ref _canSave, value, "CanSave"); }
        }

        /// <summary>
        /// The rows shown in the list. LoadData replaces this with a new empty collection and then
        /// fills it, so bindings see a new instance for each load.
        /// </summary>
        public ObservableCollection<TimeSheetModel> ItemsCollection
        {
            get { return _itemsCollection; }
            set { SetProperty(ref _itemsCollection, value, "ItemsCollection"); }
        }

        /// <summary>
        /// Date range that LoadData applies only while IsFilterActive is true. Apply checks the
        /// range order first, Clear resets it, and both reload with the current Keyword.
        /// </summary>
        private DateFilterModel _dateFilter;
        public DateFilterModel DateFilter
        {
            get { return _dateFilter; }
            set { SetProperty(ref _dateFilter, value, "DateFilter"); }
        }

        /// <summary>
        /// The model bound to the add/edit form. Add makes a new one, Edit and Delete set it to the
        /// chosen row, and Save reads it for every day it writes.
        /// </summary>
        public TimeSheetModel CurrentModel
        {
            get { return _currentModel; }
            set { SetProperty(ref _currentModel, value, "CurrentModel"); }
        }

        /// <summary>
        /// Optional last day of a multi-day add. Add sets it to the From Date so that one day is
        /// the default, Edit sets it to null, and Save reads it only when not editing.
        /// </summary>
        private string _toDate;
        public string ToDate
        {
            get { return _toDate; }
            set { SetProperty(ref _toDate, value, "ToDate"); }
        }

        /// <summary>
        /// Starts true; Add sets it to true and Edit to false.
        /// </summary>
        private bool _isAddMode = true;
        public bool IsAddMode
        {
            get { return _isAddMode; }
            set { SetProperty(ref _isAddMode, value, "IsAddMode"); }
        }

        /// <summary>
        /// Asset ids linked to the row opened by Edit, used to tick JobAssetInventories. Add resets
        /// it to an empty list.
        /// </summary>
        public List<int> SelectedAssetIds { get; set; } = new List<int>();

        #region Events

        /// <summary>
        /// Raised for the view. OnBackPressed follows Back and a completed save, OnAddEditPressed
        /// follows Add or Edit, OnItemSaved and OnItemSynced follow each write and sync, and
        /// OnCompleted follows a save that stored at least one row.
        /// </summary>
        public event EventHandler OnBackPressed;
        public event EventHandler OnAddEditPressed;
        public event EventHandler OnItemSaved;
        public event EventHandler OnItemSynced;
        public event EventHandler OnCompleted;

        #endregion Events

        #region Commands
        public ICommand AddCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        public ICommand EditCommand { get; private set; }
        public ICommand DeleteCommand { get; set; }
        public ICommand BackCommand { get; private set; }
        public ICommand RefreshCommand { get; private set; }
        public ICommand ApplyDateFilterCommand { get; private set; }
        public ICommand ClearDateFilterCommand { get; private set; }
        public ICommand FirstPageCommand { get; private set; }
        public ICommand PreviousPageCommand { get; private set; }
        public ICommand NextPageCommand { get; private set; }
        public ICommand LastPageCommand { get; private set; }
        public ICommand SelectAllAssetsCommand { get; private set; }
        public ICommand DeselectAllAssetsCommand { get; private set; }
        #endregion Commands

        /// <summary>
        /// One form instance is created with the view model and closed after each save's summary
        /// message.
        /// </summary>
        private frmAddEditDailyMeeting AddEditForm = new frmAddEditDailyMeeting();
        public string Message { get; set; }

        #region Pagination
        /// <summary>
        /// LoadData always describes a single page: FirstIndex is 1 and LastIndex is the row count,
        /// or both are 0 when nothing matches, so twelve rows read as 1 to 12 of 12.
        /// </summary>
        private int _firstIndex;
        public int FirstIndex
        {
            get { return _firstIndex; }
            set { SetProperty(ref _firstIndex, value, "FirstIndex"); }
        }

        private int _lastIndex;
        public int LastIndex
        {
            get { return _lastIndex; }
            set { SetProperty(ref _lastIndex, value, "LastIndex"); }
        }

        private int _totalRecords;
        public int TotalRecords
        {
            get { return _totalRecords; }
            set { SetProperty(ref _totalRecords, value, "TotalRecords"); }
        }

        private int _pageIndex;
        public int PageIndex
        {
            get { return _pageIndex; }
            set { SetProperty(ref _pageIndex, value, "PageIndex"); }
        }

        private int _totalPages;
        public int TotalPages
        {
            get { return _totalPages; }
            set { SetProperty(ref _totalPages, value, "TotalPages"); }
        }

        /// <summary>
        /// True from the start of LoadData until its results are applied or it fails. A load that
        /// loses the version check leaves the loader for the newer load to clear.
        /// </summary>
        private bool _showLoader;
        public bool ShowLoader
        {
            get { return _showLoader; }
            set { SetProperty(ref _showLoader, value, "ShowLoader"); }
        }

        private string _formTitle;
        public string FormTitle
        {
            get { return _formTitle; }
            set { SetProperty(ref _formTitle, value, "FormTitle"); }
        }
        #endregion Pagination

        private string _keyword;

        /// <summary>
        /// Each change starts a new LoadData without waiting for it. Fast typing therefore starts
        /// several loads, and the version counter keeps only the last one's results.
        /// </summary>
        public string Keyword
        {
            get { return _keyword; }
            set
            {
                SetProperty(ref _keyword, value, "Keyword");
                LoadData(value);
            }
        }

        /// <summary>
        /// Builds the commands and subscribes to its own OnCompleted, then loads. LoadData starts
        /// before LoadInspectors runs, so its worker may still see the empty Inspectors list set
        /// here and fall back to fetching every inspector.
        /// </summary>
        public TimeSheetViewModel()
        {
            IsEditing = false;
            CanSave = true;
            Inspectors = new List<InspectorModel>();
            AddCommand = new RelayCommand(ExecuteAddCommand);
            EditCommand = new RelayCommand(ExecuteEditCommand);
            SaveCommand = new RelayCommand(ExecuteSaveCommand);
            DeleteCommand = new RelayCommand(ExecuteDeleteCommand);
            BackCommand = new RelayCommand(ExecuteBackCommand);
            RefreshCommand = new RelayCommand(ExecuteRefreshCommand);
            ApplyDateFilterCommand = new RelayCommand(ExecuteApplyDateFilter);
            ClearDateFilterCommand = new RelayCommand(ExecuteClearDateFilter);
            SelectAllAssetsCommand = new RelayCommand(ExecuteSelectAllAssetsCommand);
            DeselectAllAssetsCommand = new RelayCommand(ExecuteDeselectAllAssetsCommand);
            FirstPageCommand = new RelayCommand(ExecuteFirstPageCommand);
            PreviousPageCommand = new RelayCommand(ExecutePreviousPageCommand);
            NextPageCommand = new RelayCommand(ExecuteNextPageCommand);
            LastPageCommand = new RelayCommand(ExecuteLastPageCommand);
            FormTitle = "Time Sheet".ToUpper();
            OnCompleted += DetailViewModel_OnCompleted;
            DateFilter = new DateFilterModel();
            ItemsCollection = new ObservableCollection<TimeSheetModel>();
            LoadData();
            LoadAssetInventories();
            LoadInspectors();
        }

        /// <summary>
        /// Incremented once per LoadData call. Each load remembers its own number and applies its
        /// results only if no later load has started.
        /// </summary>
        private int _loadVersion;

        /// <summary>
        /// Fills Inspectors in two steps on the calling thread. First it takes all inspectors
        /// sorted by name, then keeps only those whose id appears among the current job's
        /// JobInspector rows, preserving the name order.
        /// </summary>
        private void LoadInspectors()
        {
            // Load all inspectors first for the dropdown
            Inspectors = new DAL.Inspector().Get().OrderBy(x => x.InspectorName).ToList();

            // Load only inspectors assigned to the current job
            var jins =  new DAL.JobInspector().Get(new JobInspectorModel { JobNo = FetchDataParam.jobNo }).Select(x=>x.InspectorId).ToList();
            // A job with no assigned inspectors leaves this list empty, and Add then preselects no
            // inspector.
            Inspectors = Inspectors?.Where(i => jins.Contains(i.InspectorId)).ToList();
        }
        /// <summary>
        /// Clears the visible collection at once, runs the query and filtering on a worker, and
        /// applies the result on the dispatcher. Keyword matching is a case-insensitive substring
        /// search over inspector name, shift, from time and to time, and the date filter is applied
        /// after it.
        /// </summary>
        private async Task LoadData(string keyword = "")
        {
            // Incremented before any await, so a call that starts later always holds a higher
            // number than one still running.
            int version = ++_loadVersion;
            // The collection is replaced rather than cleared, so the list empties before the
            // worker finishes.
            ItemsCollection = new ObservableCollection<TimeSheetModel>();
            ItemsList = new List<TimeSheetModel>();
            ShowLoader = true;
            Message = "Loading Time Sheets...";

            try
            {
                var result = await Task.Run(() =>
                {
                    // Rows come newest first by CreatedOn, and soft-deleted rows never reach the
                    // list.
                    var query = @"
                SELECT *
                FROM TimeSheet
                WHERE IsDeleted = 0
                ORDER BY CreatedOn DESC";

                    var list = SQLiteManager.SQLite.GetAll<TimeSheetModel>(string.Empty, query);

                    // Build a quick lookup for inspector names so even offline time sheets
                    // (which have InspectorName empty) display the correct name.
                    var inspectorsForLookup = Inspectors?.ToList();
                    if (inspectorsForLookup == null || inspectorsForLookup.Count == 0)
                    {
                        // Inspectors list may not be loaded yet - fetch them directly
                        inspectorsForLookup = new DAL.Inspector().Get() ?? new List<InspectorModel>();
                    }

                    // Ids of 0 or less are dropped, and a repeated id keeps its first name, since
                    // ToDictionary throws on a duplicate key.
                    var inspectorLookup = inspectorsForLookup
                        .Where(x => x.InspectorId > 0)
                        .GroupBy(x => x.InspectorId)
                        .ToDictionary(g => g.Key, g => g.First().InspectorName);

                    foreach (var item in list)
                    {
                        string inspectorName;

                        // A name is replaced only when the row has a positive InspectorId found in
                        // the lookup. Otherwise the stored InspectorName stays, and it still takes
                        // part in the keyword search below.
                        if (item.InspectorId.HasValue && item.InspectorId.Value > 0
                            && inspectorLookup.TryGetValue(item.InspectorId.Value, out inspectorName))
                        {
                            item.InspectorName = inspectorName;
                        }
                    }

                    if (!string.IsNullOrWhiteSpace(keyword))
                    {
                        // Both sides are lowercased, so 'night' matches a Shift of 'Night Shift'.
                        // Null fields count as empty text and never match a non-blank keyword.
                        keyword = keyword.ToLower();
                        list = list.Where(x =>
                            (x.InspectorName ?? "").ToLower().Contains(keyword) ||
                            (x.Shift ?? "").ToLower().Contains(keyword) ||
                            (x.FromTime ?? "").ToLower().Contains(keyword) ||
                            (x.ToTime ?? "").ToLower().Contains(keyword)
                        ).ToList();
                    }

                    // Date filtering runs after the keyword filter and only while the filter
                    // reports itself active.
                    if (DateFilter != null && DateFilter.IsFilterActive)
                    {
                        list = list
                            .Where(x => DateFilter.Matches(x.Date))
                            .ToList();
                    }

                    return list;
                });

                var data = result;

                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    // Only the most recently started load updates the list.
                    if (version != _loadVersion) return;
                    ItemsList = data;
                    ItemsCollection.Clear();
                    foreach (var item in data)
                    {
                        ItemsCollection.Add(item);
                    }

                    TotalRecords = data.Count;
                    // The whole result is one page, so PageIndex and TotalPages are reset to 1
                    // whichever page command started the load.
                    PageIndex = 1;
                    TotalPages = 1;
                    FirstIndex = data.Count > 0 ? 1 : 0;
                    LastIndex = data.Count;

                    ShowLoader = false;
                });
            }
            catch (Exception ex)
            {
                // Failures are logged without a message. The list stays empty because it was
                // replaced before the query ran.
                ShowLoader = false;
                CommonMethods.LogError(ex.ToString(), "TimeSheet.LoadData()", false);
            }
        }

        /// <summary>
        /// Handler for this view model's own OnCompleted. It reloads with no keyword and then
        /// raises OnBackPressed, so the list is fresh before the view switches.
        /// </summary>
        private async void DetailViewModel_OnCompleted(object sender, EventArgs e)
        {
            await LoadData("");
            OnBackPressed?.Invoke(null, null);
        }

        /// <summary>
        /// Raises OnBackPressed first and then reloads with an empty keyword. Keyword itself is
        /// left unchanged while the list shows all rows.
        /// </summary>
        private async void ExecuteBackCommand(object obj)
        {
            OnBackPressed?.Invoke(null, null);
            await LoadData("");
        }

        /// <summary>
        /// Reloads with the current Keyword and date filter.
        /// </summary>
        private void ExecuteRefreshCommand(object obj)
        {
            LoadData(Keyword);
        }

        /// <summary>
        /// Prepares a fresh model for the add form. It reloads the job's assets and sets JobId,
        /// today's date as both From and To Date, a day shift and the first listed inspector. It
        /// then clears every asset tick and raises OnAddEditPressed.
        /// </summary>
        private void ExecuteAddCommand(object obj)
        {
            IsEditing = false;
            LoadAssetInventories();
            CurrentModel = new TimeSheetModel();

            // GetJobContextInfo returns a new object even when no job row matches, so JobId is set
            // here unless the query throws.
            var jobCtx = GetJobContextInfo();
            if (jobCtx != null)
            {

                CurrentModel.JobId = FetchDataParam.jobNo;
            }

            // The date is stored as yyyy-MM-dd text, the same layout Save writes for each day.
            CurrentModel.Date = DateTime.Now.ToString("yyyy-MM-dd");
            CurrentModel.Shift = "Day Shift";
            ToDate = CurrentModel.Date;
            IsAddMode = true;

            // Auto-select the first inspector in the dropdown
            if (Inspectors != null && Inspectors.Count > 0)
            {
                CurrentModel.InspectorId = Inspectors.First().InspectorId;
            }

            // Reset asset selection for add mode
            SelectedAssetIds = new List<int>();
            if (JobAssetInventories != null)
            {
                foreach (var asset in JobAssetInventories)
                    asset.IsSelectedForGrid = false;
            }

            OnAddEditPressed?.Invoke(this, null);
        }

        /// <summary>
        /// obj is the row to edit, and a null row does nothing. The row's asset links are loaded
        /// and ticked before the form is asked to open.
        /// </summary>
        private void ExecuteEditCommand(object obj)
        {
            if (obj == null) return;
            {
                IsEditing = true;
                IsAddMode = false;
                ToDate = null;
                CurrentModel = (TimeSheetModel)obj;
                LoadAssetInventories();

                // A link belongs to this row when its LocalTimeSheetId matches or, once the row
                // has a server id, its TimeSheetId does. Deleted links are skipped, and Distinct
                // removes asset ids matched twice.
                SelectedAssetIds = new TimeSheetAssetInventoryDAL()
                    .Get()
                    ?.Where(x => x.IsDeleted != 1
                              && (x.LocalTimeSheetId == CurrentModel.LocalId
                                  || (CurrentModel.TimeSheetId > 0 && x.TimeSheetId == CurrentModel.TimeSheetId)))
                    .Select(x => x.AssetInventoryId)
                    .Distinct()
                    .ToList()
                    ?? new List<int>();

                // Ensure assets linked to this time sheet are present in JobAssetInventories.
                if (JobAssetInventories != null)
                {
                    var assetDAL = new AssetInventoryDAL();
                    // Linked assets no longer in the job's list are fetched one by one and
                    // appended. A saved link therefore still shows as ticked and is kept when Save
                    // reads the ticks.
                    var missingIds = SelectedAssetIds
                        .Where(id => id > 0 && !JobAssetInventories.Any(a => a.AssetInventoryId == id))
                        .ToList();

                    foreach (var id in missingIds)
                    {
                        var asset = assetDAL.GetById(id);
                        if (asset != null)
                            JobAssetInventories.Add(asset);
                    }

                    // Every listed asset is ticked exactly when it is linked, which undoes ticks
                    // left from an earlier add or edit.
                    foreach (var asset in JobAssetInventories)
                        asset.IsSelectedForGrid = SelectedAssetIds.Contains(asset.AssetInventoryId);
                }

                OnAddEditPressed?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Validates the form, checks for clashes and then saves on a worker task. Every rejection
        /// shows a message box and returns before CanSave changes, so nothing is written. The day
        /// list runs from CurrentModel.Date to ToDate when adding, or holds only CurrentModel.Date
        /// when editing.
        /// </summary>
        private void ExecuteSaveCommand(object obj)
        {
            Action<string> ShowMessage = (msg) =>
            {
                var msgBox = new frmMessageBox()
                {
                    Message = msg,
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok, Got It",
                    CancelText = ""
                };
                msgBox.ShowDialog();
            };

            // Validate sets IsValidForm, which is read right after it, so these two calls must
            // stay in this order.
            CurrentModel.Validate();
            if (!CurrentModel.IsValidForm)
            {
                ShowMessage("Please fill in the required fields first.");
                return;
            }

            // IsTimeRangeValid shows its own message, so none is shown here.
            if (!IsTimeRangeValid())
                return;

            if (!DateTime.TryParse(CurrentModel.Date, out DateTime fromDate))
            {
                ShowMessage("Please select a valid \"From Date\".");
                return;
            }
            // When editing, or when ToDate is blank, toDate stays equal to fromDate and exactly
            // one day is saved.
            DateTime toDate = fromDate;

            if (!IsEditing && !string.IsNullOrWhiteSpace(ToDate))
            {
                if (!DateTime.TryParse(ToDate, out toDate))
                {
                    ShowMessage("Please select a valid \"To Date\".");
                    return;
                }
                if (toDate.Date < fromDate.Date)
                {
                    ShowMessage("\"To Date\" cannot be earlier than \"From Date\".");
                    return;
                }
                // The limit is a 30-day difference, which allows 31 days counting both ends. A To
                // Date 30 days after the From Date passes, and one 31 days after fails.
                if ((toDate.Date - fromDate.Date).TotalDays > 30)
                {
                    ShowMessage("You can create time sheets for a maximum of 31 days at once.");
                    return;
                }
            }

            // Both ends are included, so a To Date ten days after the From Date gives eleven
            // entries.
            var saveDates = new List<DateTime>();
            for (var d = fromDate.Date; d <= toDate.Date; d = d.AddDays(1))
                saveDates.Add(d);

            // Each saved row takes its JobId from this session detail, which replaces the JobId
            // that Add put on CurrentModel.
            var JobInfo = new DAL.FetchDataDetailsSession().GetDetail();

            // Save reads the IsSelectedForGrid ticks on JobAssetInventories, not SelectedAssetIds. A
            // null inventory list means no links at all.
            var selectedAssetIds = JobAssetInventories?
                .Where(x => x.IsSelectedForGrid)
                .Select(x => x.AssetInventoryId)
                .ToList() ?? new List<int>();

            // Duplicate check against the local database
            var existing = SQLiteManager.SQLite.GetAll<TimeSheetModel>(string.Empty,
                "SELECT * FROM TimeSheet WHERE IsDeleted = 0") ?? new List<TimeSheetModel>();

            // In edit mode the current record is being replaced, so exclude it from the check
            if (IsEditing)
                existing = existing.Where(x => x.LocalId != CurrentModel.LocalId).ToList();

            // --- Duplicate check -------------------------------------------------
            // A time sheet is a duplicate only when ALL of the following match an
            // existing (non-deleted) record for the same inspector:
            //   1) Date  (handles the many SQLite date storage formats)
            //   2) JobId (ignored if the existing record has no Job)
            //   3) Shift
            //   4) From Time
            //   5) To Time
            // ---------------------------------------------------------------------
            string[] dateFormats = {
                "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-dd HH:mm:ss",
                "dd/MM/yyyy", "MM/dd/yyyy", "dd-MM-yyyy", "yyyy/MM/dd", "dd MMM yyyy"
            };

            // Formats are tried in the listed order with the invariant culture, so text that fits
            // both day-first and month-first layouts is read day-first. Other text falls back to a
            // parse with the current culture. Only the date part is kept, and blank or unreadable
            // text gives null, which never equals a chosen day.
            Func<string, DateTime?> parseDate = (string s) =>
            {
                if (string.IsNullOrWhiteSpace(s)) return null;
                if (DateTime.TryParseExact(s.Trim(), dateFormats,
                        System.Globalization.CultureInfo.InvariantCulture,
                        System.Globalization.DateTimeStyles.None, out DateTime pd))
                    return pd.Date;
                if (DateTime.TryParse(s, out DateTime plain))
                    return plain.Date;
                return null;
            };

            // When both times parse they are compared by hour and minute only, so '09:00' and
            // '09:00:30' match. Otherwise the trimmed texts are compared ignoring case.
            Func<string, string, bool> sameTime = (a, b) =>
            {
                if (DateTime.TryParse(a, out DateTime ta) && DateTime.TryParse(b, out DateTime tb))
                    return ta.Hour == tb.Hour && ta.Minute == tb.Minute;
                return string.Equals((a ?? "").Trim(), (b ?? "").Trim(), StringComparison.OrdinalIgnoreCase);
            };

            // Trimmed text of the session JobId, compared with each existing row's JobId as text.
            // An existing row whose JobId is blank or '0' counts as the same job.
            var jobIdText = (Convert.ToString(JobInfo.JobId) ?? "").Trim();

            // Pass 1 - same Job AND Shift AND both times ALL matching
            var fullDuplicateDates = saveDates
                .Where(day => existing.Any(x =>
                    x.InspectorId == CurrentModel.InspectorId &&
                    (string.IsNullOrWhiteSpace(Convert.ToString(x.JobId))
                        || Convert.ToString(x.JobId) == "0"
                        || (Convert.ToString(x.JobId) ?? "").Trim() == jobIdText) &&
                    parseDate(x.Date) == day.Date &&
                    string.Equals((x.Shift ?? "").Trim(), (CurrentModel.Shift ?? "").Trim(),
                                  StringComparison.OrdinalIgnoreCase) &&
                    sameTime(x.FromTime, CurrentModel.FromTime) &&
                    sameTime(x.ToTime, CurrentModel.ToTime)))
                .Select(day => day.ToString("dd MMM yyyy"))
                .ToList();

            // Only the first seven clashing days are listed, followed by ' ...' when there are
            // more.
            if (fullDuplicateDates.Count > 0)
            {
                ShowMessage("Time sheets already exist for this inspector with the same shift and time on:\n"
                            + string.Join(", ", fullDuplicateDates.Take(7))
                            + (fullDuplicateDates.Count > 7 ? " ..." : "")
                            + "\n\nPlease choose dates that are not already saved.");
                return;
            }

            // Pass 2 - record exists for that inspector/date but with a different shift or time
            //          (ambiguous - the request is rejected)
            var ambiguousDates = saveDates
                .Where(day => existing.Any(x =>
                    x.InspectorId == CurrentModel.InspectorId &&
                    parseDate(x.Date) == day.Date))
                .Select(day => day.ToString("dd MMM yyyy"))
                .Distinct()
                .ToList();

            // This pass ignores job, shift and times, so any remaining row for the inspector on a
            // chosen day blocks the whole save. It also covers every day the first pass could
            // find, which only gives a more specific message.
            if (ambiguousDates.Count > 0)
            {
                ShowMessage("A time sheet already exists for this inspector on the following date(s):\n\n"
                            + string.Join(", ", ambiguousDates.Take(7))
                            + (ambiguousDates.Count > 7 ? " ..." : "")
                            + "\n\nPlease select dates that have not already been saved for this inspector.");
                return;
            }
            // ---------------------------------------------------------------------

            bool fixSyncId = string.IsNullOrEmpty(CurrentModel.SyncId) || CurrentModel.SyncId == "0";

            // From here the save is committed: CanSave is cleared and a progress window is shown
            // before the worker starts.
            CanSave = false;
            frmProgressBar progressBar = new frmProgressBar();
            progressBar.Progress = 0;
            progressBar.Show();
            progressBar.Start();

            // One record is saved per picked day.
            Task.Factory.StartNew(() =>
            {
                // Counts of rows written and of rows that also reached the server, used to pick
                // the summary message.
                int savedCount = 0;
                int syncedCount = 0;
                try
                {
                    for (int i = 0; i < saveDates.Count; i++)
                    {
                        // The request starts from CurrentModel and then gets this day's date and
                        // the session JobId.
                        var request = CommonMethods.CopyTo<TimeSheetModel>(CurrentModel);
                        request.Date = saveDates[i].ToString("yyyy-MM-dd");
                        request.JobId = JobInfo.JobId;

                        request.SyncId = request.LocalId.ToString();

                        // A positive status counts the day as saved. A day that fails is skipped
                        // with no message, no asset links and no progress update.
                        var DBStatus = new TimeSheetDAL().InsertUpdate(request);

                        if (DBStatus > 0)
                        {
                            savedCount++;

                            // When CurrentModel had no SyncId, or '0', the row is written a second
                            // time so that its SyncId is taken from LocalId as read after the
                            // first write.
                            if (fixSyncId)
                            {
                                request.SyncId = request.LocalId.ToString();
                                new TimeSheetDAL().InsertUpdate(request);
                            }

                            request.SyncId = request.LocalId.ToString();

                            // Save asset inventory associations for this time sheet
                            var assetLinkDAL = new TimeSheetAssetInventoryDAL();
                            // Uses the same link matching as Edit, by local or server time sheet
                            // id, to find the links this row already has.
                            var existingLinks = assetLinkDAL.Get()?
                                .Where(x => x.IsDeleted != 1 &&
                                    (x.LocalTimeSheetId == request.LocalId
                                     || (request.TimeSheetId > 0 && x.TimeSheetId == request.TimeSheetId)))
                                .ToList() ?? new List<TimeSheetAssetInventoryModel>();

                            // Add new links
                            foreach (var assetId in selectedAssetIds)
                            {
                                // Only assets without a link are inserted, so saving the same
                                // ticks again adds no duplicate rows. New links carry the row's
                                // current TimeSheetId, which may still be 0 before a sync.
                                if (!existingLinks.Any(e => e.AssetInventoryId == assetId))
                                {
                                    assetLinkDAL.InsertUpdate(new TimeSheetAssetInventoryModel
                                    {
                                        AssetInventoryId = assetId,
                                        TimeSheetId = request.TimeSheetId,
                                        LocalTimeSheetId = request.LocalId
                                    });
                                }
                            }

                            // Delete links no longer checked in the UI
                            foreach (var link in existingLinks)
                            {
                                // Links to unticked assets are deleted by their local link id. A
                                // null asset list at save time leaves no ticks, so every link of
                                // the row is deleted.
                                if (!selectedAssetIds.Contains(link.AssetInventoryId))
                                    assetLinkDAL.Delete(link.LocalTimeSheetAssetInventoryId);
                            }

                            // Mark kept links as updated so they sync with the time sheet
                            SQLiteHelper.ExecuteQuery($"UPDATE TimeSheetAssetInventory SET IsUpdated = 1 WHERE LocalTimeSheetId = {request.LocalId} AND IsDeleted = 0");

                            // Raised on the worker thread once per saved day, before the sync
                            // attempt.
                            OnItemSaved?.Invoke(this, null);

                            // The sync result is added to the write status. With a write status of
                            // 1, a sync result of at least 1 is needed for the day to count as
                            // synced.
                            DBStatus += new TimeSheetDAL().Sync(new List<TimeSheetModel>() { request });

                            if (DBStatus >= 2)
                            {
                                syncedCount++;

                                // Capture the server-assigned TimeSheetId so that the
                                // asset-inventory sync below can push rows that were
                                // already deleted/updated locally (stored as pending).
                                var syncedSheet = SQLite.GetAll<TimeSheetModel>(string.Empty,
                                    "SELECT * FROM TimeSheet WHERE LocalId = " + request.LocalId).FirstOrDefault();
                                // The row is read back by LocalId to get the TimeSheetId the sync
                                // stored. Without one, the link backfill and link sync are
                                // skipped, but the day still counts as synced.
                                if (syncedSheet != null && syncedSheet.TimeSheetId > 0)
                                {
                                    request.TimeSheetId = syncedSheet.TimeSheetId;
                                    // Backfill any pending asset links made offline
                                    // (they were stored with TimeSheetId = 0 while disconnected)
                                    SQLiteHelper.ExecuteQuery($"UPDATE TimeSheetAssetInventory SET TimeSheetId = {syncedSheet.TimeSheetId} WHERE LocalTimeSheetId = {request.LocalId} AND (TimeSheetId IS NULL OR TimeSheetId = 0)");

                                    // Only rows marked deleted that already have a server link id
                                    // are sent as deletions; the IsUpdated rows this query also
                                    // returns are not used here.
                                    var pendingDeleted = SQLite.GetAll<TimeSheetAssetInventoryModel>(string.Empty,
                                        $"SELECT * FROM TimeSheetAssetInventory WHERE LocalTimeSheetId = {request.LocalId} AND (IsUpdated = 1 OR IsDeleted = 1)");

                                    var deletedOnServer = pendingDeleted
                                        .Where(x => x.IsDeleted == 1 && x.TimeSheetAssetInventoryId > 0).ToList();

                                    if (deletedOnServer.Any())
                                        assetLinkDAL.SyncDelete(deletedOnServer);

                                    // Every remaining non-deleted link of the row is sent,
                                    // including those marked IsUpdated above.
                                    var updatedOnServer = SQLite.GetAll<TimeSheetAssetInventoryModel>(string.Empty,
                                        $"SELECT * FROM TimeSheetAssetInventory WHERE LocalTimeSheetId = {request.LocalId} AND IsDeleted = 0");

                                    if (updatedOnServer.Any())
                                        assetLinkDAL.Sync(updatedOnServer);

                                    // Remove queued deletions that never received a server id
                                    SQLiteHelper.ExecuteQuery("DELETE FROM TimeSheetAssetInventory WHERE IsDeleted = 1 " +
                                        "AND (TimeSheetAssetInventoryId IS NULL OR TimeSheetAssetInventoryId = 0)");
                                }

                                // Raised on the worker thread with the request as sender, after
                                // the link steps.
                                OnItemSynced?.Invoke(request, null);
                            }

                            // Integer percent of days handled, so with three days the bar reads
                            // 33, 66 and 100.
                            int pct = (((i + 1) * 100) / saveDates.Count);
                            Application.Current.Dispatcher.Invoke(() => progressBar.Progress = pct);
                        }
                    }

                    // Pauses half a second on the worker before the summary replaces the progress
                    // window.
                    System.Threading.Thread.Sleep(500);

                    string message;
                    // There are three outcomes: nothing saved; everything saved also synced, with
                    // a single-row or counted wording; or a split such as '5 saved, 3 synced',
                    // where the remaining rows wait for a later sync.
                    if (savedCount == 0)
                        message = "Time Sheet Not Saved Properly. Try Again Later";
                    else if (syncedCount == savedCount)
                        message = savedCount == 1 ? "Time Sheet Saved and Synced Successfully" : savedCount + " Time Sheets Saved and Synced Successfully";
                    else
                        message = savedCount + " saved, " + syncedCount + " synced. The rest saved offline and will sync once there is an active internet connection.";

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();
                        var msgBox = new frmMessageBox()
                        {
                            Message = message,
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok",
                            CancelText = "Cancel"
                        };
                        msgBox.ShowDialog();
                        // The add/edit form closes only after the summary is dismissed, because
                        // ShowDialog blocks until then, and it closes whatever the outcome.
                        AddEditForm.Close();
                    });

                    // The reload and OnCompleted follow only when at least one day was saved. The
                    // OnCompleted handler wired in the constructor reloads once more and raises
                    // OnBackPressed.
                    if (savedCount > 0)
                    {
                        Application.Current.Dispatcher.Invoke(async () =>
                        {
                            await LoadData("");
                            OnCompleted?.Invoke(CurrentModel, null);
                        });
                    }
                }
                catch (Exception ex)
                {
                    // A failing database write still closes the progress window and says so.
                    CommonMethods.LogError(ex.Message, "TimeSheetViewModel.ExecuteSaveCommand", false);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();
                        ShowMessage("Time Sheet Not Saved Properly. Try Again Later\n" + ex.Message);
                    });
                }
                finally
                {
                    // Runs after both the summary path and the error path, so CanSave is restored
                    // even when a write throws.
                    Application.Current.Dispatcher.Invoke(() => CanSave = true);
                }
            });
        }

        /// <summary>
        /// Replaces JobAssetInventories with the assets of FetchDataParam.jobNo, which drops all
        /// ticks. A failing query is logged and leaves an empty list instead of a null one.
        /// </summary>
        private void LoadAssetInventories()
        {
            try
            {
                var assets = new AssetInventoryDAL().GetByJobNo(FetchDataParam.jobNo);
                JobAssetInventories = new ObservableCollection<AssetInventoryModel>(assets);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "TimeSheetViewModel.LoadAssetInventories", false);
                JobAssetInventories = new ObservableCollection<AssetInventoryModel>();
            }
        }

        /// <summary>
        /// obj is the row to delete, and nothing happens for null or when the confirmation is
        /// declined. The row is deleted locally by LocalId on a worker, and then a server delete is
        /// requested by its TimeSheetId.
        /// </summary>
        private void ExecuteDeleteCommand(object obj)
        {
            if (obj == null) return;

            var msg = new frmMessageBox()
            {
                Message = "Are you sure you want to delete this record?",
                BoxTitle = "Inspection Management System - CONFIRMATION",
                SubmitText = "Yes, Delete This",
                CancelText = "No, Keep This"
            };
            msg.ShowDialog();
            if (!msg.OkClicked)
                return;

            CurrentModel = (TimeSheetModel)obj;
            var model = CommonMethods.CopyTo<TimeSheetModel>(CurrentModel);
            frmProgressBar progressBar = new frmProgressBar();
            progressBar.IsIndeterminate = true;
            progressBar.Progress = 0;
            progressBar.Show();
            progressBar.Start();

            Task.Factory.StartNew(() =>
            {
                // A status of 0 or less means the local delete did not happen, and nothing is sent
                // to the server.
                var status = new TimeSheetDAL().Delete(model.LocalId);

                if (status > 0)
                {
                    // Raised on the worker thread with the deleted model as sender.
                    OnItemSaved?.Invoke(model, null);
                    var deletedItem = new DeletedItem()
                    {
                        Id = model.TimeSheetId
                    };
                    var result = new TimeSheetDAL()
                                    .SyncDelete(new List<DeletedItem>() { deletedItem });
                    // A positive result means the server accepted the delete. Otherwise the local
                    // delete stands and the message asks for a later sync.
                    if (result > 0)
                    {
                        OnItemSynced?.Invoke(model, null);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();
                            var msgBox = new frmMessageBox()
                            {
                                Message = "Time Sheet Deleted and Synced Successfully.",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok",
                                CancelText = ""
                            };
                            msgBox.ShowDialog();
                        });
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();
                            var msgBox = new frmMessageBox()
                            {
                                Message = "Record deleted locally.\n Please sync changes to the server when an internet connection is available.",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok",
                                CancelText = "Cancel"
                            };
                            msgBox.ShowDialog();
                        });
                    }

                    Application.Current.Dispatcher.Invoke(() =>
                   {
                       // Removes whatever CurrentModel refers to at the moment this runs on the
                       // dispatcher, after either message.
                       ItemsCollection.Remove(CurrentModel);
                   });
                }

                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();
                        var msgBox = new frmMessageBox()
                        {
                            Message = "Process Failed. Try Again Later",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok, Got It",
                            CancelText = "Cancel"
                        };
                        msgBox.ShowDialog();
                    });
                }
            }).ContinueWith(t => Application.Current.Dispatcher.Invoke(() =>
            {
                // A failing local delete still closes the progress window and says so.
                CommonMethods.LogError(t.Exception.InnerException.Message, "TimeSheetViewModel.ExecuteDeleteCommand", false);
                // This continuation runs only when the worker faulted; the normal paths above
                // close their own progress window.
                progressBar.Close();
                new frmMessageBox()
                {
                    Message = "Process Failed. Try Again Later\n" + t.Exception.InnerException.Message,
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok, Got It",
                    CancelText = "Cancel"
                }.ShowDialog();
            }), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Rejects a range whose From day falls after its To day. When either end is missing the
        /// check is skipped, and LoadData leaves the decision to DateFilter.
        /// </summary>
        private void ExecuteApplyDateFilter(object obj)
        {
            if (DateFilter.DateFrom.HasValue && DateFilter.DateTo.HasValue &&
                DateFilter.DateFrom.Value.Date > DateFilter.DateTo.Value.Date)
            {
                new frmMessageBox()
                {
                    BoxTitle = "Inspection Management System",
                    Message = "\"Date From\" cannot be later than \"Date To\".\nPlease adjust the range.",
                    SubmitText = "OK",
                    CancelText = ""
                }.ShowDialog();
                return;
            }
            LoadData(Keyword);
        }

        /// <summary>
        /// Clears the date range but keeps the keyword.
        /// </summary>
        private void ExecuteClearDateFilter(object obj)
        {
            DateFilter.Clear();
            LoadData(Keyword);
        }

        #region Pagination Commands

        /// <summary>
        /// Each paging command changes PageIndex and reloads. LoadData then sets PageIndex and
        /// TotalPages back to 1 when its results arrive, so the list shows every matching row.
        /// </summary>
        private void ExecuteFirstPageCommand(object obj)
        {
            PageIndex = 1;
            LoadData(Keyword);
        }

        private void ExecutePreviousPageCommand(object obj)
        {
            if (PageIndex > 1)
            {
                PageIndex--;
                LoadData(Keyword);
            }
        }

        /// <summary>
        /// With TotalPages at 1 after any load, this guard keeps Next from moving.
        /// </summary>
        private void ExecuteNextPageCommand(object obj)
        {
            if (PageIndex < TotalPages)
            {
                PageIndex++;
                LoadData(Keyword);
            }
        }

        private void ExecuteLastPageCommand(object obj)
        {
            PageIndex = TotalPages;
            LoadData(Keyword);
        }

        #endregion Pagination Commands

        /// <summary>
        /// Reads one row of job details for FetchDataParam.jobNo on its own connection. Client and
        /// rig names come from joins on FetchDataParam.clientId and rigId rather than on the job's
        /// columns. With no matching row every field keeps its default, and a NULL column reads as
        /// empty text because DBNull turns into an empty string.
        /// </summary>
        public JobContextInfo GetJobContextInfo()
        {
            var ctx = new JobContextInfo();

            using (var conn = new SQLiteConnection(Connections.GetSqliteConnection()))
            {
                conn.Open();

                string sql = @"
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

                using (var cmd = new SQLiteCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("@ClientId", FetchDataParam.clientId);
                    cmd.Parameters.AddWithValue("@RigId", FetchDataParam.rigId);
                    cmd.Parameters.AddWithValue("@JobNo", FetchDataParam.jobNo);

                    using (var reader = cmd.ExecuteReader())
                    {
                        // Only the first row is read.
                        if (reader.Read())
                        {
                            ctx.ClientName = reader["ClientName"]?.ToString();
                            ctx.RigName = reader["RigName"]?.ToString();
                            ctx.JobNumber = reader["JobNumber"]?.ToString();
                            ctx.WONumber = reader["WONumber"]?.ToString();
                            ctx.PoNumber = reader["PoNumber"]?.ToString();
                            ctx.CertifiedEquipmentColor = reader["CertifiedEquipmentColor"]?.ToString();
                            ctx.ReportIssueDate = reader["ReportIssueDate"]?.ToString();
                            ctx.CompanyAddress = reader["CompanyAddress"]?.ToString();
                            ctx.RigLocation = reader["RigLocation"]?.ToString();
                            ctx.ClientRepSignatureUrl = reader["ClientRepSignatureUrl"]?.ToString();
                            ctx.ClientRepName = reader["ClientRepName"]?.ToString();
                            ctx.JobDescription = reader["JobDescription"]?.ToString();
                            ctx.ManagerName = reader["ManagerName"]?.ToString();
                            ctx.ManagerSignatureUrl = reader["ManagerSignatureUrl"]?.ToString();
                        }
                    }
                }
            }

            return ctx;
        }

        /// <summary>
        /// Checks the From Time / To Time pair. For a day shift the To Time must be
        /// later than the From Time; for a night shift the two times must differ.
        /// </summary>
        private bool IsTimeRangeValid()
        {
            // If either time fails to parse, the save goes on without this check.
            if (!DateTime.TryParse(CurrentModel.FromTime, out var from) ||
                !DateTime.TryParse(CurrentModel.ToTime, out var to))
            {
                // Times are unparseable - the check is skipped
                return true;
            }

            var fromSpan = from.TimeOfDay;
            var toSpan = to.TimeOfDay;
            bool isNightShift = string.Equals(CurrentModel.Shift, "Night Shift",
                                              StringComparison.OrdinalIgnoreCase);

            // A time sheet cannot end at the same moment it begins.
            // Day shift  : progresses forward, so To Time must be later than From Time.
            // Night shift : runs overnight, so an end time is earlier in the day than
            //               the start - but it can never equal the start time.
            bool isInvalid = isNightShift ? (toSpan == fromSpan)
                                          : (toSpan <= fromSpan);

            // A day shift from 08:00 to 08:00, or to 07:00, fails, while a night shift from 20:00
            // to 06:00 passes and only 20:00 to 20:00 fails. Any shift text other than 'Night
            // Shift', ignoring case, follows the day rule.
            if (isInvalid)
            {
                new frmMessageBox()
                {
                    Message = isNightShift
                        ? "\"To Time\" cannot be the same as \"From Time\"."
                        : "\"To Time\" must be later than \"From Time\".",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok, Got It",
                    CancelText = ""
                }.ShowDialog();
            }

            return !isInvalid;
        }

        /// <summary>
        /// Ticks every listed asset, so the next Save links all of them. It does nothing when the
        /// list is null or empty.
        /// </summary>
        private void ExecuteSelectAllAssetsCommand(object obj)
        {
            if (JobAssetInventories == null || JobAssetInventories.Count == 0) return;
            foreach (var asset in JobAssetInventories)
                asset.IsSelectedForGrid = true;
        }

        /// <summary>
        /// Clears every tick, so the next Save removes all of that row's links.
        /// </summary>
        private void ExecuteDeselectAllAssetsCommand(object obj)
        {
            if (JobAssetInventories == null || JobAssetInventories.Count == 0) return;
            foreach (var asset in JobAssetInventories)
                asset.IsSelectedForGrid = false;
        }
    }
}
