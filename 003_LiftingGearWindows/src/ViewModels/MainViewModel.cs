/*
 * Backs the main window: it shows how much local data is still unsynced, offers fetch and sync
 * commands, and runs an automatic sync on a timer. The constructor wires DataProcessor events,
 * loads version info, and then either creates a login session and loads default data or restores
 * the stored sync counts and job details. Manual and automatic sync both call
 * DataHandler.SyncData. Its OnSynced event refreshes the counts, and its OnCompleted event
 * re-enables controls and reports the result. The static flags in SyncDataParam tell which kind of
 * sync just ended, and the in-progress flags in FetchDataParam and SyncDataParam keep fetch,
 * manual sync and auto sync from overlapping.
 */
using De.TorstenMandelkow.MetroChart;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace LiftingGear_Windows.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        #region FIELDS
        private string _selectedMenuTitle;
        private bool _disableControls;
        private FetchDataDetails _jobInfo;
        private SyncDetail _syncInfo;
        /// <summary>
        /// Time the last automatic sync was started. MinValue means none yet, so the first pending
        /// sync is not held back by the retry gap.
        /// </summary>
        private DateTime _lastAutoSyncAttempt = DateTime.MinValue;
        /// <summary>
        /// Moment connectivity was first seen after being absent. Together with
        /// _wasInternetAvailable it is reset whenever a connectivity check fails.
        /// </summary>
        private DateTime _internetAvailableSince = DateTime.MinValue;
        private bool _wasInternetAvailable;
        private DispatcherTimer _autoSyncTimer;
        /// <summary>
        /// Tick period of the auto sync timer. With a 15-second start delay, a tick at second 0
        /// that first sees internet only records the time, and the tick at second 30 passes the
        /// delay check, because 30 is not below 15.
        /// </summary>
        private const int AutoSyncCheckIntervalSeconds = 30;
        private const int AutoSyncStartDelaySeconds = 15;
        /// <summary>
        /// Minimum gap between automatic attempts, whatever their outcome. After an attempt at
        /// second 0, ticks at 30, 60 and 90 are skipped, and the tick at 120 may start another,
        /// since 120 is not below 120.
        /// </summary>
        private const int AutoSyncRetryDelaySeconds = 120;
        private SolidColorBrush _inspectionItemStatusForeground;
        private SolidColorBrush _inspectionItemPicturesForeground;
        private SolidColorBrush _containerEqpForeground;
        private SolidColorBrush _corrActionStatusForeground;
        private SolidColorBrush _corrActionPicturesForeground;
        private string _versionWarningMessage;
        private bool _isVersionWarningVisible;

        /// <summary>
        /// Used only in the constructor, to check for an existing login session or create one.
        /// </summary>
        private Login _login = new Login();
        #endregion

        #region EVENTS
        /// <summary>
        /// Raised after a fetch has reloaded JobInfo and SyncInfo. This event and the two below are
        /// raised with a null sender and null args, inside Dispatcher.Invoke.
        /// </summary>
        public event EventHandler OnDataFetched;
        /// <summary>
        /// Raised after every sync completion, manual or automatic, once the result has been shown.
        /// </summary>
        public event EventHandler OnDataInitialized;
        /// <summary>
        /// Raised after a refresh, and only when a rig id, job number or client id is set.
        /// </summary>
        public event EventHandler OnDataRefresh;
        #endregion

        #region PROPERTIES
        #region GENERIC
        public FetchDataDetails JobInfo { get => _jobInfo; set => SetProperty(ref _jobInfo, value); }

        public SolidColorBrush InspectionItemStatusForeground { get => _inspectionItemStatusForeground; set => SetProperty(ref _inspectionItemStatusForeground, value); }
        public SolidColorBrush InspectionItemPicturesForeground { get => _inspectionItemPicturesForeground; set => SetProperty(ref _inspectionItemPicturesForeground, value); }
        public SolidColorBrush ContainerEqpForeground { get => _containerEqpForeground; set => SetProperty(ref _containerEqpForeground, value); }
        public SolidColorBrush CorrActionStatusForeground { get => _corrActionStatusForeground; set => SetProperty(ref _corrActionStatusForeground, value); }
        public SolidColorBrush CorrActionPicturesForeground { get => _corrActionPicturesForeground; set => SetProperty(ref _corrActionPicturesForeground, value); }
        /// <summary>
        /// The value must not be null, because the setter reads its counts to set five brushes.
        /// Each brush is red when its total differs from its synced count and green when they
        /// match. For example, 10 items with 8 synced gives red, and 10 with 10 gives green.
        /// </summary>
        public SyncDetail SyncInfo
        {
            get => _syncInfo;
            set
            {
                SetProperty(ref _syncInfo, value);
                InspectionItemStatusForeground = _syncInfo.TotalItems != _syncInfo.SyncedItems ? Brushes.Red : Brushes.Green;
                InspectionItemPicturesForeground = _syncInfo.TotalItemPictures != _syncInfo.SyncedItemPictures ? Brushes.Red : Brushes.Green;
                ContainerEqpForeground = _syncInfo.TotalContainerEquip != _syncInfo.SyncedContainerEquip ? Brushes.Red : Brushes.Green;
                CorrActionStatusForeground = _syncInfo.TotalCorrectiveActions != _syncInfo.SyncedCorrectiveActions ? Brushes.Red : Brushes.Green;
                CorrActionPicturesForeground = _syncInfo.TotalCorrectiveActionPictures != _syncInfo.SyncedCorrectiveActionPictures ? Brushes.Red : Brushes.Green;
            }
        }

        public string SelectedMenuTitle { get => _selectedMenuTitle; set => SetProperty(ref _selectedMenuTitle, value); }

        /// <summary>
        /// True while a manual sync or the default data load runs. It also makes auto sync ticks
        /// return early. Only OnProcessCompleted sets it back to false.
        /// </summary>
        public bool DisableControls { get => _disableControls; set => SetProperty(ref _disableControls, value); }
        #endregion

        #region PUBLIC REGION
        public ICommand FetchCommand { get; set; }

        public ICommand SyncCommand { get; set; }

        public DataProcessor DataHandler { get; set; }
        public string VersionWarningMessage { get => _versionWarningMessage; set => SetProperty(ref _versionWarningMessage, value); }
        public bool IsVersionWarningVisible { get => _isVersionWarningVisible; set => SetProperty(ref _isVersionWarningVisible, value); }
        #endregion
        #endregion

        #region CONSTRUCTORS
        public MainViewModel()
        {
            DisableControls = false;
            DataHandler = new DataProcessor();
            JobInfo = new FetchDataDetails();
            SyncInfo = new SyncDetail();

            // These handlers are attached before GetDefaultData can start work below, so events
            // raised by that work are handled.
            DataHandler.OnSynced += OnSynced;
            DataHandler.OnCompleted += OnProcessCompleted;

            FetchCommand = new RelayCommand(ExecuteFetchCommand);
            SyncCommand = new RelayCommand(ExecuteSyncCommand);

            CommonMethods.LoadVersionInfo();
            // The warning shows only when the version is not the latest and a message exists. An
            // outdated version with an empty message keeps the banner hidden.
            if (!VersionCheckInfo.IsLatest && !string.IsNullOrEmpty(VersionCheckInfo.ErrorMessage))
            {
                VersionWarningMessage = VersionCheckInfo.ErrorMessage;
                IsVersionWarningVisible = true;
            }
            else
            {
                IsVersionWarningVisible = false;
            }

            // Without a session, one is created for the system user and default data is loaded,
            // which disables controls. With a session, the saved sync counts are restored. Job
            // details are restored only if a rig id, job number or client id is positive.
            if (!_login.IsAvailableLoginSession())
            {
                _login.AddLoginSession(GetLoginParameter.SystemUser);
                GetDefaultData();
            }
            else
            {
                SyncInfo = CommonMethods.GetSyncInfo();
                if ((FetchDataParam.rigId > 0 || FetchDataParam.jobNo > 0) || FetchDataParam.clientId > 0)
                    JobInfo = new FetchDataDetailsSession().GetDetail();

            }

            // The timer is started last, after the initial state and any default data load have
            // been set up.
            StartAutoSyncMonitor();
        }
        #endregion

        #region EVENT HANDLERS
        /// <summary>
        /// Reads the automatic flag and status message before dispatching. An empty or blank
        /// message falls back to a generic success text. An automatic sync shows a non-modal
        /// notification and clears both flags. A manual sync shows a modal box instead. Counts are
        /// reloaded and OnDataInitialized is raised in both cases.
        /// </summary>
        private void OnProcessCompleted(object sender, EventArgs e)
        {
            var wasAutoSync = SyncDataParam.lastSyncWasAutomatic;
            var syncStatusMessage = string.IsNullOrWhiteSpace(SyncDataParam.lastSyncStatusMessage) ? "Auto sync completed successfully." : SyncDataParam.lastSyncStatusMessage;

            // Set outside the Dispatcher.Invoke call, on whatever thread raised OnCompleted.
            DisableControls = false;
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                SyncInfo = CommonMethods.GetSyncInfo();

                if (wasAutoSync)
                {
                    new Alerts().ShowNotification(syncStatusMessage, true);
                    // Cleared here so that the flag does not carry over to the next completion.
                    SyncDataParam.lastSyncWasAutomatic = false;
                    SyncDataParam.lastSyncStatusMessage = string.Empty;
                }
                else
                {
                    new frmMessageBox
                    {
                        Message = "Syncronization Completed ...",
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok",
                        CancelText = ""
                    }.ShowDialog();
                }

                OnDataInitialized?.Invoke(null, null);
            });
        }

        private void StartAutoSyncMonitor()
        {
            // DispatcherTimer raises Tick on the dispatcher of the thread that created it, so the
            // tick handler touches properties and windows without Dispatcher.Invoke.
            _autoSyncTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(AutoSyncCheckIntervalSeconds)
            };

            _autoSyncTimer.Tick += AutoSyncTimer_Tick;
            _autoSyncTimer.Start();
        }

        /// <summary>
        /// A chain of gates, each returning early: busy work, an open progress window, no internet,
        /// the reconnect delay, the retry gap, and nothing pending. Only when all pass does it
        /// record the attempt and start the sync. Exceptions are logged and swallowed, so a failing
        /// tick does not stop the timer.
        /// </summary>
        private void AutoSyncTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (FetchDataParam.isFetchInProgress || SyncDataParam.isSyncInProgress || DisableControls)
                    return;

                // Also skips while any progress window is visible, whether or not the busy flags
                // are set.
                if (IsAnyProgressWindowOpen())
                    return;

                var isInternetAvailable = InternetChecker.CheckForInternetConnection();

                if (!isInternetAvailable)
                {
                    // Reset state so the delay restarts when internet comes back
                    _wasInternetAvailable = false;
                    _internetAvailableSince = DateTime.MinValue;
                    return;
                }

                // First time internet is detected — record the reconnect timestamp
                if (!_wasInternetAvailable)
                {
                    _wasInternetAvailable = true;
                    _internetAvailableSince = DateTime.Now;
                    return;
                }

                // Wait at least AutoSyncStartDelaySeconds after internet reconnects before syncing
                if (_internetAvailableSince != DateTime.MinValue &&
                    DateTime.Now.Subtract(_internetAvailableSince).TotalSeconds < AutoSyncStartDelaySeconds)
                    return;

                if (_lastAutoSyncAttempt != DateTime.MinValue &&
                    DateTime.Now.Subtract(_lastAutoSyncAttempt).TotalSeconds < AutoSyncRetryDelaySeconds)
                    return;

                // This call also assigns SyncInfo, so the brushes update on every tick that
                // reaches it.
                if (!HasPendingSyncData())
                    return;

                // The timestamp is taken before SyncData starts, so the retry gap applies even
                // when the sync fails.
                _lastAutoSyncAttempt = DateTime.Now;
                // Read back by OnProcessCompleted to choose a notification over a modal box.
                SyncDataParam.lastSyncWasAutomatic = true;
                SyncDataParam.lastSyncStatusMessage = string.Empty;

                new Alerts().ShowNotification("Auto sync started...", true);
                DataHandler.SyncData(true);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "MainViewModel.AutoSyncTimer_Tick");
            }
        }

        /// <summary>
        /// Returns true if any of the five totals exceeds its synced count. For example, 5 item
        /// pictures with 3 synced is enough. A null result or any exception gives false, so errors
        /// never start a sync.
        /// </summary>
        private bool HasPendingSyncData()
        {
            try
            {
                var syncInfo = CommonMethods.GetSyncInfo();
                SyncInfo = syncInfo;

                if (syncInfo == null)
                    return false;

                return syncInfo.TotalItems > syncInfo.SyncedItems ||
                       syncInfo.TotalItemPictures > syncInfo.SyncedItemPictures ||
                       syncInfo.TotalContainerEquip > syncInfo.SyncedContainerEquip ||
                       syncInfo.TotalCorrectiveActions > syncInfo.SyncedCorrectiveActions ||
                       syncInfo.TotalCorrectiveActionPictures > syncInfo.SyncedCorrectiveActionPictures;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "MainViewModel.HasPendingSyncData");
                return false;
            }
        }

        /// <summary>
        /// Any exception while scanning the open windows counts as no progress window open.
        /// </summary>
        private bool IsAnyProgressWindowOpen()
        {
            try
            {
                return System.Windows.Application.Current.Windows.OfType<frmProgressBar>().Any(x => x.IsVisible);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true when connected. Otherwise it shows a modal explanation and returns false,
        /// which aborts the fetch.
        /// </summary>
        private bool EnsureInternetAvailableForFetch()
        {
            if (InternetChecker.CheckForInternetConnection())
                return true;

            var errorMessage = "Internet connection is not available. Fetch requires an active internet connection because it downloads the latest data from the server. " +
                "Please connect to the internet and try again. You can continue working offline with the data already available on this device.";

            new frmMessageBox
            {
                Message = errorMessage,
                BoxTitle = "Inspection Management System",
                SubmitText = "Ok",
                CancelText = ""
            }.ShowDialog();

            return false;
        }

        /// <summary>
        /// Checks run in order: an already running fetch, then internet. Only then is the fetch
        /// dialog opened. ShowDialog blocks until the dialog closes, and the completion handlers
        /// can run during that time.
        /// </summary>
        private void ExecuteFetchCommand(object obj)
        {
            if (FetchDataParam.isFetchInProgress)
            {
                new frmMessageBox
                {
                    Message = "Fetch is already running. Please wait for it to complete or use Cancel from the progress window.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok",
                    CancelText = ""
                }.ShowDialog();

                return;
            }

            if (!EnsureInternetAvailableForFetch())
                return;

            frmFetchData frm = new frmFetchData();

            FetchViewModel vm = new FetchViewModel();
            // A new FetchViewModel is created for each fetch, so these subscriptions do not pile
            // up on one object.
            vm.OnFetchCompleted += OnFetchCompleted;
            vm.OnRefreshCompleted += OnRefreshCompleted;

            frm.DataContext = vm;
            frm.ShowDialog();

            frm.Close();
        }

        /// <summary>
        /// Marshals to the UI thread, reloads job details and sync counts, and then raises
        /// OnDataFetched.
        /// </summary>
        private void OnFetchCompleted(object sender, EventArgs e)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                JobInfo = new FetchDataDetailsSession().GetDetail();
                SyncInfo = CommonMethods.GetSyncInfo();
                OnDataFetched?.Invoke(null, null);
            });
        }

        private void OnRefreshCompleted(object sender, EventArgs e)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // Without a rig id, job number or client id, a refresh changes nothing and raises
                // no event.
                if ((FetchDataParam.rigId > 0 || FetchDataParam.jobNo > 0) || FetchDataParam.clientId > 0)
                {
                    JobInfo = new FetchDataDetailsSession().GetDetail();
                    OnDataRefresh?.Invoke(null, null);
                }
            });
        }

        /// <summary>
        /// Refused while a fetch or sync runs. Otherwise it clears the automatic flags, so the
        /// completion shows the modal message. Controls stay disabled until OnProcessCompleted.
        /// </summary>
        private void ExecuteSyncCommand(object obj)
        {
            if (FetchDataParam.isFetchInProgress)
            {
                new frmMessageBox
                {
                    Message = "Fetch is currently running. Please wait for it to complete before starting sync.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok",
                    CancelText = ""
                }.ShowDialog();

                return;
            }

            if (SyncDataParam.isSyncInProgress)
            {
                new frmMessageBox
                {
                    Message = "Sync is already running. Please wait for it to complete before starting another sync.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok",
                    CancelText = ""
                }.ShowDialog();

                return;
            }

            SyncDataParam.lastSyncWasAutomatic = false;
            SyncDataParam.lastSyncStatusMessage = string.Empty;
            DisableControls = true;
            DataHandler.SyncData();
        }

        /// <summary>
        /// Reloads the counts on the UI thread each time the processor reports a sync step, so the
        /// brushes follow progress.
        /// </summary>
        private void OnSynced(object sender, EventArgs e)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                SyncInfo = CommonMethods.GetSyncInfo();
            });
        }

        public void OnMenuClick(object obj)
        {
            ListBoxItem menuItem = (ListBoxItem)obj;
        }

        /// <summary>
        /// Disabling controls here also pauses auto sync ticks until DisableControls is set back to
        /// false.
        /// </summary>
        public void GetDefaultData()
        {
            DisableControls = true;
            DataHandler.DefaultOrRefreshData();
        }
        #endregion
    }
}
