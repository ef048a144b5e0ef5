/*
 * Lists the current job's time sheets from the local SQLite store, filters them by keyword and
 * date, and runs add, edit, save and delete for the view through its events. LoadData runs the
 * query on a worker thread, fills in inspector names from the job's inspector list, applies the
 * filters, and publishes the rows on the UI thread. A version counter discards any load that a
 * newer one has replaced. Save and delete first write locally, then try to sync, show progress and
 * an outcome dialog, and reload. Inspectors must be loaded before the first LoadData so that rows
 * can be given names.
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
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using Zentanor.RennoVo;


namespace LiftingGear_Windows.ViewModels
{
    public class TimeSheetViewModel : BaseViewModel
    {
        /// <summary>
        /// Builds every command and then starts the first load, so the view model is usable at once
        /// while the rows arrive later.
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

            FirstPageCommand = new RelayCommand(ExecuteFirstPageCommand);
            PreviousPageCommand = new RelayCommand(ExecutePreviousPageCommand);
            NextPageCommand = new RelayCommand(ExecuteNextPageCommand);
            LastPageCommand = new RelayCommand(ExecuteLastPageCommand);

            FormTitle = "Time Sheet".ToUpper();
            // The view model handles its own OnCompleted event. When a save raises it,
            // DetailViewModel_OnCompleted reloads the list and then raises OnBackPressed.
            OnCompleted += DetailViewModel_OnCompleted;

            DateFilter = new DateFilterModel();
            ItemsCollection = new ObservableCollection<TimeSheetModel>();

            // Inspectors are loaded first so the rows from LoadData get their inspector names.
            LoadInspectors();
            // The discarded task lets the constructor return while the query is still running; any
            // exception is caught and logged inside LoadData.
            _ = LoadData();
        }

        public event EventHandler OnBackPressed;
        public event EventHandler OnAddEditPressed;
        /// <summary>
        /// Save and delete raise OnItemSaved and OnItemSynced from a worker thread, so handlers
        /// that touch UI objects must marshal to the dispatcher themselves.
        /// </summary>
        public event EventHandler OnItemSaved;
        public event EventHandler OnItemSynced;
        public event EventHandler OnCompleted;

        public bool IsEditing { get; set; }
        List<TimeSheetModel> TimeSheetsList { get; set; }

        private List<InspectorModel> _inspectors;
        public List<InspectorModel> Inspectors
        {
            get => _inspectors;
            set => SetProperty(ref _inspectors, value);
        }

        /// <summary>
        /// Holds the full filtered result of the last load that was applied; each load replaces it.
        /// </summary>
        public List<TimeSheetModel> ItemsList { get; set; }


        private bool _canSave;
        public bool CanSave
        {
            get => _canSave;
            set => SetProperty(ref _canSave, value);
        }


        private ObservableCollection<TimeSheetModel> _itemsCollection;
        public ObservableCollection<TimeSheetModel> ItemsCollection
        {
            get => _itemsCollection;
            set => SetProperty(ref _itemsCollection, value);
        }

        private DateFilterModel _dateFilter;
        public DateFilterModel DateFilter
        {
            get => _dateFilter;
            set => SetProperty(ref _dateFilter, value);
        }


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

        private TimeSheetModel _currentModel;
        public TimeSheetModel CurrentModel
        {
            get => _currentModel;
            set => SetProperty(ref _currentModel, value);
        }

        /// <summary>
        /// Set by LoadData without change notification, so a binding shows only the value present
        /// when the binding is read.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// The paging values are written only by LoadData, which treats the result as one page. For
        /// example, 25 rows give FirstIndex 1, LastIndex 25 and TotalRecords 25, and no rows give
        /// 0, 0 and 0.
        /// </summary>
        private int _firstIndex;
        public int FirstIndex
        {
            get => _firstIndex;
            set => SetProperty(ref _firstIndex, value);
        }

        private int _lastIndex;
        public int LastIndex
        {
            get => _lastIndex;
            set => SetProperty(ref _lastIndex, value);
        }

        private int _totalRecords;
        public int TotalRecords
        {
            get => _totalRecords;
            set => SetProperty(ref _totalRecords, value);
        }

        private int _pageIndex;
        public int PageIndex
        {
            get => _pageIndex;
            set => SetProperty(ref _pageIndex, value);
        }

        private int _totalPages;
        public int TotalPages
        {
            get => _totalPages;
            set => SetProperty(ref _totalPages, value);
        }

        private bool _showLoader;
        public bool ShowLoader
        {
            get => _showLoader;
            set => SetProperty(ref _showLoader, value);
        }

        private string _formTitle;

        public string FormTitle
        {
            get => _formTitle;
            set => SetProperty(ref _formTitle, value);
        }

        private string _keyword;

        public string Keyword
        {
            get => _keyword;
            set
            {
                SetProperty(ref _keyword, value);
                // Every keystroke starts a new, unawaited LoadData; loads can overlap, and only
                // the most recently started one updates the list.
                LoadData(value);
            }
        }

        /// <summary>
        /// A single form instance is created with the view model, and every save outcome closes
        /// this same instance.
        /// </summary>
        private readonly frmAddEditDailyMeeting AddEditForm = new frmAddEditDailyMeeting();

        /// <summary>
        /// Incremented at the start of each LoadData. A load applies its rows only if its captured
        /// value still matches. For example, if load 3 finishes after load 4 has started, load 3's
        /// rows are dropped.
        /// </summary>
        private int _loadVersion;

        /// <summary>
        /// Sorts all inspectors by name, then keeps only those linked to the current job number.
        /// The filter keeps the order, so the first entry is the alphabetically first inspector on
        /// the job, which add uses as the default. With no job links the list ends up empty.
        /// </summary>
        private void LoadInspectors()
        {
            Inspectors = new Inspector()
                .Get(null)
                .OrderBy(x => x.InspectorName)
                .ToList();

            var jobInspectors = new JobInspector()
                .Get(new JobInspectorModel { JobNo = FetchDataParam.jobNo });

            var jins = jobInspectors.Select(x => x.InspectorId).ToList();

            Inspectors = Inspectors.Where(i => jins.Contains(i.InspectorId)).ToList();
        }

        /// <summary>
        /// Must be called on the UI thread: it replaces the bound collections directly before the
        /// worker starts, so the view shows an empty list and the loader during the query.
        /// </summary>
        private async Task LoadData(string keyword = "")
        {
            int version = ++_loadVersion;
            ItemsCollection = new ObservableCollection<TimeSheetModel>();
            ItemsList = new List<TimeSheetModel>();
            ShowLoader = true;
            Message = "Loading Time Sheets...";

            try
            {
                // The query, name lookup and filtering run on a thread-pool thread and read
                // Inspectors, DateFilter and the keyword from there.
                var result = await Task.Run(() =>
                {
                    string query = @"
                        SELECT *
                        FROM TimeSheet
                        WHERE IsDeleted = 0
                        ORDER BY CreatedOn DESC";

                    var list = SQLiteManager.SQLite.GetAll<TimeSheetModel>("", query);

                    // Rows whose InspectorId is null, not positive, or not among the job's
                    // inspectors keep whatever InspectorName they were loaded with.
                    if (Inspectors != null && Inspectors.Count > 0)
                    {
                        foreach (var ts in list)
                        {
                            if (ts.InspectorId.HasValue && ts.InspectorId.Value > 0)
                            {
                                var insp = Inspectors.FirstOrDefault(i => i.InspectorId == ts.InspectorId.Value);
                                if (insp != null) ts.InspectorName = insp.InspectorName;
                            }
                        }
                    }

                    // The keyword match is a case-insensitive substring test over four fields.
                    // Null fields count as empty and never match. For example, "night" matches a
                    // Shift of "Night Shift". It runs after the name lookup, so inspector names
                    // can be searched.
                    if (!string.IsNullOrWhiteSpace(keyword))
                    {
                        keyword = keyword.ToLower();
                        list = list.Where(x =>
                                (x.InspectorName ?? "").ToLower().Contains(keyword) ||
                                (x.Shift ?? "").ToLower().Contains(keyword) ||
                                (x.FromTime ?? "").ToLower().Contains(keyword) ||
                                (x.ToTime ?? "").ToLower().Contains(keyword)
                            ).ToList();
                    }

                    // The date filter is applied after the keyword filter, on the row's Date text
                    // as stored.
                    if (DateFilter != null && DateFilter.IsFilterActive)
                    {
                        list = list
                            .Where(x => DateFilter.Matches(x.Date))
                            .ToList();
                    }

                    return list;
                });

                // Results are copied into the bound collection on the UI thread. A load whose
                // version is stale returns here and leaves the loader state to the newer load.
                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (version != _loadVersion) return;
                    ItemsList = result;
                    // Items are added one at a time into the existing collection instance, so each
                    // addition raises its own change notification.
                    ItemsCollection.Clear();
                    foreach (var item in result)
                    {
                        ItemsCollection.Add(item);
                    }

                    TotalRecords = result.Count;
                    PageIndex = 1;
                    TotalPages = 1;
                    FirstIndex = result.Count > 0 ? 1 : 0;
                    LastIndex = result.Count;
                    ShowLoader = false;
                });
            }
            catch (Exception ex)
            {
                // On failure the collection stays empty, as set at the start of the call, and the
                // error is only logged.
                ShowLoader = false;
                ex.ToString().LogError("TimeSheet.LoadData()");
            }
        }

        /// <summary>
        /// Runs after a save completes. It waits for the reload and then tells the view to go back,
        /// the reverse of the order used by Back.
        /// </summary>
        private async void DetailViewModel_OnCompleted(object sender, EventArgs e)
        {
            await LoadData();
            OnBackPressed?.Invoke(null, null);
        }

        /// <summary>
        /// Raises navigation first and reloads afterwards, so the list refreshes while the view is
        /// already switching.
        /// </summary>
        private async void ExecuteBackCommand(object obj)
        {
            OnBackPressed?.Invoke(null, null);
            await LoadData();
        }

        private void ExecuteRefreshCommand(object obj)
        {
            // Refresh keeps the current keyword and date filter. The call is not awaited.
            LoadData(Keyword);
        }

        /// <summary>
        /// Prepares a new time sheet with defaults and asks the view to open the form.
        /// </summary>
        private void ExecuteAddCommand(object obj)
        {
            IsEditing = false;
            CurrentModel = new TimeSheetModel();

            // GetJobContextInfo returns a new object even when no job row matches, so this branch
            // runs whenever the query does not throw. Save later overwrites the copied request's
            // JobId from the session details.
            var job = GetJobContextInfo();

            if (job != null)
            {
                CurrentModel.JobId = FetchDataParam.jobNo;
            }

            // defaults
            CurrentModel.Date = DateTime.Now.ToString("yyyy-MM-dd");
            // Any shift other than "Night Shift" is validated as a day shift by IsTimeRangeValid.
            CurrentModel.Shift = "Day Shift";

            if (Inspectors != null && Inspectors.Count > 0)
            {
                // Uses the alphabetically first inspector linked to the job.
                CurrentModel.InspectorId = Inspectors.First().InspectorId;
            }

            OnAddEditPressed?.Invoke(this, null);
        }

        private void ExecuteEditCommand(object obj)
        {
            if (obj == null) return;

            IsEditing = true;
            // The row object from the list itself becomes CurrentModel, so changes made in the
            // form show in the list before any save.
            CurrentModel = (TimeSheetModel)obj;

            OnAddEditPressed?.Invoke(this, null);
        }

        private void ExecuteSaveCommand(object obj)
        {
            // Validation runs first. IsValidForm is then read twice to choose between the time
            // check, the save, and the required-fields message.
            CurrentModel.Validate(true);

            // An invalid time range shows its own message inside IsTimeRangeValid and returns, so
            // the required-fields message is not shown as well.
            if (CurrentModel.IsValidForm && !IsTimeRangeValid())
                return;

            if (CurrentModel.IsValidForm)
            {
                // Session details are read on the UI thread before the worker starts.
                FetchDataDetails details = new FetchDataDetailsSession().GetDetail();
                // Disabled until the finally block on the worker sets it back, whatever path the
                // save takes.
                CanSave = false;

                frmProgressBar progressBar = new frmProgressBar();
                progressBar.Progress = 0;
                progressBar.Show();
                progressBar.Start();

                // The worker operates on a copy. For an edit, CurrentModel is the listed row, so
                // the list keeps the edited values even if saving fails.
                var request = CurrentModel.CopyTo();
                request.SyncId = CurrentModel.LocalId.ToString();
                request.JobId = details.JobId;

                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        int response = new TimeSheetDAL().InsertUpdate(request);

                        if (response > 0)
                        {
                            // For a record whose SyncId is empty or "0", the request is written a
                            // second time with SyncId set from its LocalId as read after the first
                            // write.
                            if (string.IsNullOrEmpty(CurrentModel.SyncId) || CurrentModel.SyncId == "0")
                            {
                                request.SyncId = request.LocalId.ToString();
                                new TimeSheetDAL().InsertUpdate(request);
                            }

                            request.SyncId = request.LocalId.ToString();
                            OnItemSaved?.Invoke(this, null);

                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Progress = 50;
                            });

                            // The sync count is added to the save count. For example, save 1 plus
                            // sync 1 gives 2 and the synced path, while save 1 plus sync 0 gives 1
                            // and the offline message.
                            response += new TimeSheetDAL().Sync(new List<TimeSheetModel>() { request });

                            if (response >= 2)
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    progressBar.Progress = 100;
                                });

                                // Blocks the worker thread, not the UI, so the full progress bar
                                // stays visible for one second before the dialog appears.
                                Thread.Sleep(1000);

                                OnItemSynced?.Invoke(request, null);

                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    progressBar.Close();

                                    new frmMessageBox
                                    {
                                        Message = "Time Sheet Saved and Synced Successfully",
                                        BoxTitle = "Inspection Management System",
                                        SubmitText = "Ok",
                                        CancelText = "Cancel"
                                    }.ShowDialog();

                                    AddEditForm.Close();
                                });
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    progressBar.Close();

                                    new frmMessageBox
                                    {
                                        Message = "The Record saved offline. Internet is not available now, it will sync only once there is active internet connection.",
                                        BoxTitle = "Inspection Management System",
                                        SubmitText = "Ok, Got It",
                                        CancelText = "Cancel"
                                    }.ShowDialog();

                                    AddEditForm.Close();
                                });
                            }

                            // Invoke with an async lambda returns at its first await, so the
                            // worker does not wait for the reload. The OnCompleted handler then
                            // calls LoadData again, and the version counter makes that second load
                            // the one that is applied.
                            Application.Current.Dispatcher.Invoke(async () =>
                            {
                                await LoadData();
                                OnCompleted?.Invoke(request, null);
                            });
                        }
                        else
                        {
                            // A save count of zero or less means the local write failed, and
                            // nothing is synced.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                progressBar.Close();

                                new frmMessageBox
                                {
                                    Message = "Time Sheet Not Saved Properly. Try Again Later",
                                    BoxTitle = "Inspection Management System",
                                    SubmitText = "Ok",
                                    CancelText = "Cancel"
                                }.ShowDialog();

                                AddEditForm.Close();
                            });
                        }
                    }
                    finally
                    {
                        Application.Current.Dispatcher.Invoke(() => CanSave = true);
                    }
                });
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    new frmMessageBox
                    {
                        Message = "Please fill in the required fields first.",
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok, Got It",
                        CancelText = "Cancel"
                    }.ShowDialog();
                });
            }
        }

        private void ExecuteDeleteCommand(object obj)
        {
            // Needs the row as the command parameter and a confirmed dialog before anything is
            // deleted.
            if (obj == null) return;

            var message = new frmMessageBox
            {
                Message = "Are you sure you want to delete this record?",
                BoxTitle = "Inspection Management System - CONFIRMATION",
                SubmitText = "Yes, Delete This",
                CancelText = "No, Keep This"
            };

            message.ShowDialog();

            if (!message.OkClicked) return;

            // Both the selected row and its copy are kept: the copy is used for the worker calls,
            // and the row itself is removed from the list afterwards.
            CurrentModel = (TimeSheetModel)obj;
            var model = CurrentModel.CopyTo();

            frmProgressBar progressBar = new frmProgressBar();
            // Indeterminate, because delete reports no intermediate steps.
            progressBar.IsIndeterminate = true;
            progressBar.Progress = 0;
            progressBar.Show();
            progressBar.Start();

            Task.Factory.StartNew(() =>
            {
                // DORVERIX local delete
                if (new TimeSheetDAL().Delete(model.LocalId) > 0)
                {
                    OnItemSaved?.Invoke(model, null);

                    // The server delete is keyed by TimeSheetId, while the local delete above uses
                    // LocalId.
                    var deletedItem = new DeletedItem { Id = model.TimeSheetId };
                    int response = new TimeSheetDAL().SyncDelete(new List<DeletedItem> { deletedItem });

                    if (response > 0)
                    {
                        OnItemSynced?.Invoke(model, null);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();

                            new frmMessageBox
                            {
                                Message = "Time Sheet Deleted and Synced Successfully.",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok",
                                CancelText = ""
                            }.ShowDialog();
                        });
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();

                            new frmMessageBox
                            {
                                Message = "Record deleted locally." +
                                          "\n Please sync changes to the server when an internet connection is available.",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok",
                                CancelText = "Cancel"
                            }.ShowDialog();
                        });
                    }

                    // Runs after whichever dialog was shown has closed, because Invoke waits for
                    // ShowDialog. It removes the row from ItemsCollection only, and ItemsList
                    // keeps it until the next load.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ItemsCollection.Remove(CurrentModel);
                    });
                }
                else
                {
                    // A local delete count of zero or less means nothing changed, and no sync is
                    // attempted.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();

                        new frmMessageBox
                        {
                            Message = "Process Failed. Try Again Later",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok, Got It",
                            CancelText = "Cancel"
                        }.ShowDialog();
                    });
                }
            });
        }

        /// <summary>
        /// Compares the date parts only, so a From and a To on the same day are accepted. Only a
        /// From on a later day than To is rejected.
        /// </summary>
        private void ExecuteApplyDateFilter(object obj)
        {
            if (DateFilter.DateFrom.HasValue && DateFilter.DateTo.HasValue &&
                DateFilter.DateFrom.Value.Date > DateFilter.DateTo.Value.Date)
            {
                new frmMessageBox
                {
                    BoxTitle = "Inspection Management System",
                    Message = "\"Date From\" cannot be later than \"Date To\".\nPlease adjust the range.",
                    SubmitText = "OK",
                    CancelText = ""
                }.ShowDialog();
                return;
            }

            // This reload keeps the current Keyword, like Clear and the page commands.
            _ = LoadData(Keyword);
        }

        private void ExecuteClearDateFilter(object obj)
        {
            // Clears the filter before the reload, so the reload sees it inactive and only the
            // keyword applies.
            DateFilter.Clear();
            _ = LoadData(Keyword);
        }

        /// <summary>
        /// Each applied load resets PageIndex and TotalPages to 1, so every page command ends with
        /// PageIndex back at 1 once its load finishes.
        /// </summary>
        private void ExecuteFirstPageCommand(object obj) { PageIndex = 1; LoadData(Keyword); }
        private void ExecutePreviousPageCommand(object obj) { if (PageIndex > 1) { PageIndex--; LoadData(Keyword); } }
        private void ExecuteNextPageCommand(object obj) { if (PageIndex < TotalPages) { PageIndex++; LoadData(Keyword); } }
        private void ExecuteLastPageCommand(object obj) { PageIndex = TotalPages; LoadData(Keyword); }

        /// <summary>
        /// Reads the job's header fields together with client and rig names. The client and rig are
        /// joined by the FetchDataParam ids, not by job columns. Only the first row is read. If no
        /// row matches, the returned object keeps all its fields null.
        /// </summary>
        public JobContextInfo GetJobContextInfo()
        {
            var info = new JobContextInfo();

            // A new connection is opened for each call and disposed when the call ends.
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
                            // A database NULL comes back as DBNull, whose ToString gives an empty
                            // string, so null columns become "" rather than null.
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

        /// <summary>
        /// Returns true when either time fails to parse, and leaves those cases to the model's own
        /// validation. Only the time of day is compared. For example, a day shift from 08:00 to
        /// 17:00 passes and from 17:00 to 08:00 fails, while a night shift from 20:00 to 06:00
        /// passes.
        /// </summary>
        private bool IsTimeRangeValid()
        {
            if (!DateTime.TryParse(CurrentModel.FromTime, out var from) ||
                !DateTime.TryParse(CurrentModel.ToTime, out var to))
                return true;

            var f = from.TimeOfDay;
            var t = to.TimeOfDay;

            // The shift name is compared case-insensitively, and a null or any other value counts
            // as a day shift.
            bool isNightShift = string.Equals(CurrentModel.Shift, "Night Shift", StringComparison.OrdinalIgnoreCase);

            // Day -> To > From
            // Night -> To != From (supports crossing midnight)
            bool valid = isNightShift ? t != f : t > f;

            // Shows the message itself, so the caller only has to return.
            if (!valid)
            {
                new frmMessageBox
                {
                    Message = isNightShift
                        ? "\"To Time\" cannot be the same as \"From Time\"."
                        : "\"To Time\" must be later than \"From Time\".",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok, Got It",
                    CancelText = ""
                }.ShowDialog();
            }

            return valid;
        }

    }
}
