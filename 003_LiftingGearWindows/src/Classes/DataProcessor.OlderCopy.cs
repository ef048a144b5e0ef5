/*
 * Supports a resumable, cancellable download of server data into local storage, with progress
 * shown in a shared progress window. Steps run through RunFetchStep, which skips steps before the
 * resume point, records each step in the fetch session store, clears that step's local tables,
 * runs the step and then marks it completed. API calls go through one of two wrappers:
 * ExecuteCriticalFetchStep throws on any failure, while ExecuteFetchStep logs a warning to
 * errlogs.txt and returns an empty response so the fetch can go on. A volatile cancellation flag,
 * set from the progress window, is checked before and after each call, and the active session id
 * and stage are mirrored in fields so the cancel handler can mark the right session.
 * ResetFetchErrorLog should run at the start of a fetch so that the warning count and the log file
 * cover only that run, and ShowFetchCompletionSummary reports that count at the end.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using ApiManager.Response;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.Views;
using MaterialDesignThemes.Wpf;

namespace LiftingGear_Windows.Classes
{
    #region DataProcessor

    /// <summary>
    /// Data Processor
    /// </summary>
    public partial class DataProcessor : BaseViewModel
    {
        #region Variables

        ObservableCollection<ItemTypeModel> _selectedItemTypes;
        List<MultipleChoiceItem> _selectedCategories;
        InspectionResults resultDAL;
        List<DataModel.ItemTypeDataModel> OriginalList = new List<DataModel.ItemTypeDataModel>();
        /// <summary>
        /// One progress window instance is shared by every progress helper. All access to it goes
        /// through the UI dispatcher, and CloseProgressBarSafely detaches the cancel handler from
        /// it before closing it.
        /// </summary>
        private frmProgressBar progressBar = new frmProgressBar();
        private DAL.Standards _standardModels = new DAL.Standards();
        private DAL.StandardType _standardType = new DAL.StandardType();
        /// <summary>
        /// Stores the session's stage, step and page progress, which is what makes an interrupted
        /// fetch resumable.
        /// </summary>
        private FetchSessionDAL _fetchSessionDAL = new FetchSessionDAL();
        /// <summary>
        /// Page size for Inspection Items fetches. With CalculateTotalPages, 1,234 records at this
        /// size give 3 pages.
        /// </summary>
        private const int InspectionItemsFetchPageSize = 500;
        private const int InspectionItemsSyncBatchSize = 25;
        private const int ImageSyncBatchSize = 5;
        private const int DetailSyncBatchSize = 25;
        private SyncSessionDAL _syncSessionDAL = new SyncSessionDAL();
        private int _activeSyncSessionId = 0;
        private string _activeSyncStage = string.Empty;
        private readonly object _syncWarningLock = new object();
        private int _syncWarningCount = 0;
        private int _syncWarningRecordCount = 0;
        /// <summary>
        /// Guards _fetchWarningCount and serializes the writes to errlogs.txt made by
        /// ResetFetchErrorLog and LogFetchWarning.
        /// </summary>
        private readonly object _fetchWarningLock = new object();
        private int _fetchWarningCount = 0;
        /// <summary>
        /// Volatile, so that a write from RequestFetchCancellation on the UI thread is seen by
        /// whichever thread runs ThrowIfFetchCancellationRequested.
        /// </summary>
        private volatile bool _isFetchCancellationRequested = false;
        /// <summary>
        /// Set by UpdateFetchSessionStage. The cancel handler reads it and skips the session update
        /// while it is 0.
        /// </summary>
        private int _activeFetchSessionId = 0;
        private string _activeFetchStage = string.Empty;
        bool _isDORVERIXTracks;

        #endregion

        #region Constructor

        public DataProcessor()
        {
            resultDAL = new InspectionResults();
        }

        #endregion

        #region Events

        /// <summary>
        /// Fired when all the process has been completed
        /// </summary>
        public event EventHandler OnCompleted;

        /// <summary>
        /// Fired when sync process has been completed
        /// </summary>
        public event EventHandler OnSynced;

        public event EventHandler OnCancelled;

        #endregion

        #region Properties

        /// <summary>
        /// The getter is evaluated from Globals.CurrentOrganization on every read, so it follows a
        /// change of organization without needing a notification.
        /// </summary>
        public bool IsDORVERIXTracks {
            get
            {
                // An organization with no name counts as DORVERIX Tracks. Only the name "solnolor" gives
                // false, and the comparison ignores case.
                if (string.IsNullOrEmpty(Globals.CurrentOrganization.Organization))
                    return true;
                return (Globals.CurrentOrganization.Organization.ToLower() != "solnolor");
            }
            set
            {
                SetProperty(ref _isDORVERIXTracks, value);
            }
        }

        public List<MultipleChoiceItem> SelectedCategories
        {
            get
            {
                return _selectedCategories;
            }
            set
            {
                SetProperty(ref _selectedCategories, value);
            }
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Informs result to the UI
        /// </summary>
        /// <param name="message">Message to be displayed</param>
        /// <param name="isSuccess">True if operation is succeeded</param>
        private void InformUI(string message, bool isSuccess)
        {
            // Dispatcher.Invoke runs the delegate synchronously on the UI thread, so a background
            // fetch can raise notifications, and the calling thread blocks until the notification
            // has been created.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Alerts alrt = new Alerts();
                alrt.ShowNotification(message, isSuccess);
            });
        }

        /// <summary>
        /// Set progress bar progress to given value
        /// </summary>
        /// <param name="progress">progress value</param>
        private void UpdateProgress(int progress)
        {
            // Passing null for the status text leaves the window's current status text unchanged.
            UpdateProgress(progress, null);
        }

        private void UpdateProgress(int progress, string statusText)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The value is clamped to 0..100 before it is assigned, so 130 shows as 100 and -5
                // shows as 0.
                if (progress > 100)
                    progress = 100;

                if (progress < 0)
                    progress = 0;

                progressBar.Progress = progress;

                // Blank status text keeps the previous message instead of clearing it.
                if (!string.IsNullOrWhiteSpace(statusText))
                    progressBar.StatusText = statusText;
            });
        }

        private void UpdateProgressStatus(string statusText)
        {
            // Blank text returns early, without a round trip to the dispatcher.
            if (string.IsNullOrWhiteSpace(statusText))
                return;

            Application.Current.Dispatcher.Invoke(() =>
            {
                progressBar.StatusText = statusText;
            });
        }

        /// <summary>
        /// Handler for the progress window's CancelRequested event. It only raises the flag and
        /// marks the session; the running fetch stops at its next ThrowIfFetchCancellationRequested
        /// check. Repeated clicks return at once.
        /// </summary>
        private void RequestFetchCancellation(object sender, EventArgs e)
        {
            if (_isFetchCancellationRequested)
                return;

            _isFetchCancellationRequested = true;
            UpdateProgressStatus("Cancel requested. Please wait while the current safe operation finishes...");

            try
            {
                if (_activeFetchSessionId > 0)
                {
                    // Falls back to a generic stage label when no stage has been recorded yet.
                    _fetchSessionDAL.CancelSession(
                        _activeFetchSessionId,
                        string.IsNullOrWhiteSpace(_activeFetchStage) ? "Fetch cancellation requested" : _activeFetchStage,
                        "Fetch cancellation was requested by the user.");
                }
            }
            catch (Exception ex)
            {
                // A DAL failure is logged and swallowed, so it does not escape this UI event
                // handler.
                CommonMethods.LogError(ex.Message, "DataProcessor.RequestFetchCancellation", false);
            }
        }

        /// <summary>
        /// Checked before and after each API call and fetch step. When cancellation was requested,
        /// it marks the session cancelled and throws OperationCanceledException, which both fetch
        /// wrappers rethrow instead of treating as a warning.
        /// </summary>
        private void ThrowIfFetchCancellationRequested()
        {
            if (!_isFetchCancellationRequested)
                return;

            try
            {
                if (_activeFetchSessionId > 0)
                {
                    _fetchSessionDAL.CancelSession(
                        _activeFetchSessionId,
                        string.IsNullOrWhiteSpace(_activeFetchStage) ? "Fetch cancelled" : _activeFetchStage,
                        "Fetch was cancelled by the user.");
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.ThrowIfFetchCancellationRequested", false);
            }

            // Throws even when CancelSession failed, so the fetch always stops once cancellation
            // has been requested.
            throw new OperationCanceledException("Fetch was cancelled by the user.");
        }

        private void CloseProgressBarSafely()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    // Unsubscribes before closing, so a later cancel event from this window no
                    // longer reaches this processor.
                    progressBar.CancelRequested -= RequestFetchCancellation;
                    progressBar.Close();
                }
                catch
                {
                    // Progress window may already be closed. Ignore.
                }
            });
        }

        /// <summary>
        /// Returns true at once when online. Otherwise it can show a modal message; because
        /// ShowDialog is inside Dispatcher.Invoke, the caller waits until the user dismisses it. A
        /// false result tells the caller not to start the server operation.
        /// </summary>
        private bool EnsureInternetAvailableForServerOperation(string operationName, bool showMessage)
        {
            if (InternetChecker.CheckForInternetConnection())
                return true;

            if (showMessage)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    frmMessageBox msg = new frmMessageBox()
                    {
                        Message = operationName + " cannot start because internet connection is not available. Please connect to the internet and try again. You can continue working offline with the data already available on this device.",
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok",
                        CancelText = ""
                    };

                    msg.ShowDialog();
                });
            }

            return false;
        }

        /// <summary>
        /// Updates the caller's ref stage variable, the fields the cancel handler reads, the
        /// progress text and the persisted session, in that order. A persistence error is only
        /// logged, so the fetch is not interrupted by bookkeeping.
        /// </summary>
        private void UpdateFetchSessionStage(
            int sessionId,
            ref string currentFetchStage,
            string stageName,
            int currentPage = 0,
            int totalPages = 0,
            int lastSuccessfulPage = 0)
        {
            currentFetchStage = stageName;
            _activeFetchSessionId = sessionId;
            _activeFetchStage = stageName;

            string displayText = stageName;

            // Page info is shown only when both numbers are positive. For example, stage "X" on
            // page 3 of 10 shows "X (Page 3 of 10)", and page 0 shows just "X".
            if (currentPage > 0 && totalPages > 0)
            {
                displayText = stageName + " (Page " + currentPage + " of " + totalPages + ")";
            }

            UpdateProgressStatus(displayText);

            try
            {
                if (sessionId > 0)
                {
                    _fetchSessionDAL.UpdateStage(
                        sessionId,
                        stageName,
                        currentPage,
                        totalPages,
                        lastSuccessfulPage);
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.UpdateFetchSessionStage", false);
            }
        }

        /// <summary>
        /// Runs one ordered fetch step. If stepAction throws, MarkStepCompleted is not reached, so
        /// the step stays incomplete in the session and a later resume starts from it.
        /// </summary>
        private void RunFetchStep(
            int sessionId,
            ref string currentFetchStage,
            FetchStep step,
            string stageName,
            FetchStep startStep,
            bool clearDataBeforeStep,
            Action stepAction)
        {
            ThrowIfFetchCancellationRequested();

            // Steps before the start step have already been fetched; keep their data.
            if (step < startStep)
                return;

            // A blank stageName falls back to the helper's display name for the step.
            var displayName = string.IsNullOrWhiteSpace(stageName)
                ? FetchStepHelper.GetDisplayName(step)
                : stageName;

            currentFetchStage = displayName;

            var allSteps = FetchStepHelper.GetOrderedSteps();
            // IndexOf returns -1 for a step that is not in the ordered list, which gives 0 here
            // and selects the plain label. A step in third position of N shows "(Step 3 of N)".
            int stepIndex = allSteps.IndexOf(step) + 1;

            if (stepIndex > 0)
            {
                UpdateProgressStatus(displayName + " (Step " + stepIndex + " of " + allSteps.Count + ")");
            }
            else
            {
                UpdateProgressStatus(displayName);
            }

            // Keep existing Inspection Items page progress when resuming.
            if (ShouldKeepExistingDataForFetchStep(step))
            {
                // When an Inspection Items resume is pending, the stored page numbers are written
                // back with the step, so its page progress is not reset to 0.
                _fetchSessionDAL.UpdateStep(
                    sessionId,
                    step,
                    displayName,
                    FetchDataParam.resumeInspectionItemsStartPage,
                    FetchDataParam.resumeInspectionItemsTotalPages,
                    FetchDataParam.resumeInspectionItemsLastSuccessfulPage);
            }
            else
            {
                _fetchSessionDAL.UpdateStep(
                    sessionId,
                    step,
                    displayName,
                    0,
                    0,
                    0);
            }

            // Clears only when the caller asks for it and no Inspection Items resume is pending,
            // so pages already stored survive a resume.
            if (clearDataBeforeStep && !ShouldKeepExistingDataForFetchStep(step))
            {
                ClearDataForFetchStep(step);
            }

            stepAction();
            // Checked again after the action, so a cancel that arrives during the step keeps the
            // step from being recorded as completed.
            ThrowIfFetchCancellationRequested();

            _fetchSessionDAL.MarkStepCompleted(
                sessionId,
                step,
                FetchStepHelper.GetDisplayName(step) + " completed");
        }

        /// <summary>
        /// Without a resume request the fetch starts at SubCategories. Otherwise the stored step
        /// index is passed through FetchStepHelper.Normalize.
        /// </summary>
        private FetchStep GetStartFetchStep()
        {
            if (!FetchDataParam.resumeFetchFromStep)
                return FetchStep.SubCategories;

            return FetchStepHelper.Normalize(FetchDataParam.resumeFetchStepIndex);
        }

        /// <summary>
        /// Clears every local table filled by a fetch, plus the application logs. The per-step
        /// version is ClearDataForFetchStep.
        /// </summary>
        private void ClearAllFetchData()
        {
            new CorrectiveActionStatus().Clear();
            new InspectionResultOption().Clear();
            new InternalRigLocation().Clear();
            new Rigs().Clear();
            new Jobs().Clear();
            new Clients().Clear();
            CommonMethods.ClearLogs();
            new InspectionUnit().Clear();
            new CategoryType().Clear();
            new Category().Clear();
            new SubCategory().Clear();
            new InspectionPromptOptions().Clear();
            new Manufacturer().Clear();
            new ItemTypeManufacturer().Clear();
            new PipeDetail().Clear();
            new PipeInspectionTool().Clear();
            new StandardType().Clear();
            new Standards().Clear();
            new ItemType().Clear();
            new ItemTypeCategory().Clear();
            new InspectionPrompts().Clear();
            new Criticality().Clear();
            new Sections().Clear();
            new Inspector().Clear();
            new JobInspector().Clear();
            new SuspectedAreas().Clear();
            new OrganizationSetting().Clear();
            new Well().Clear();
            new Locations().Clear();
            new InspectionItem().Clear();
            new InspectionItemPictures().Clear();
            new InspectionResults().Clear();
            new CorrectiveActions().Clear();
            new CorrectiveActionsPictures().Clear();
            new DailyMeetingPictures().Clear();
            new DailyMeetingDAL().Clear();
            new UTMInspectionDAL().Clear();
            new UTMInspPicturesDAL().Clear();
            new SOPDAL().Clear();
            new OptionSetDAL().Clear();
            new CraneLifingMediaDAL().Clear();
            new JobEquipmentDAL().Clear();
            new IRATAHoursDAL().Clear();
            new WorkScopeDAL().Clear();
            new AssetInventoryDAL().Clear();
            new RACategoryDAL().Clear();
            new RAEquipTypeDAL().Clear();
            new ContainerEquipDAL().Clear();
        }

        /// <summary>
        /// Clears only the tables one step refills. Inspectors also clears job inspectors;
        /// InspectionItems also clears their pictures, container equipment, results, corrective
        /// actions with pictures, and crane lifting media. A step with no case here clears nothing.
        /// </summary>
        private void ClearDataForFetchStep(FetchStep step)
        {
            switch (step)
            {
                case FetchStep.SubCategories:
                    new SubCategory().Clear();
                    break;

                case FetchStep.CorrectiveActionStatus:
                    new CorrectiveActionStatus().Clear();
                    break;

                case FetchStep.InspectionResultOptions:
                    new InspectionResultOption().Clear();
                    break;

                case FetchStep.Rigs:
                    new Rigs().Clear();
                    break;

                case FetchStep.JobEquipment:
                    new JobEquipmentDAL().Clear();
                    break;

                case FetchStep.Jobs:
                    new Jobs().Clear();
                    break;

                case FetchStep.Clients:
                    new Clients().Clear();
                    break;

                case FetchStep.InspectionUnits:
                    new InspectionUnit().Clear();
                    break;

                case FetchStep.CategoryTypes:
                    new CategoryType().Clear();
                    break;

                case FetchStep.Categories:
                    new Category().Clear();
                    break;

                case FetchStep.ItemTypes:
                    new ItemType().Clear();
                    break;

                case FetchStep.ItemTypeCategories:
                    new ItemTypeCategory().Clear();
                    break;

                case FetchStep.InspectionPrompts:
                    new InspectionPrompts().Clear();
                    break;

                case FetchStep.Criticality:
                    new Criticality().Clear();
                    break;

                case FetchStep.Sections:
                    new Sections().Clear();
                    break;

                case FetchStep.Manufacturers:
                    new Manufacturer().Clear();
                    break;

                case FetchStep.ItemTypeManufacturers:
                    new ItemTypeManufacturer().Clear();
                    break;

                case FetchStep.PipeDetails:
                    new PipeDetail().Clear();
                    break;

                case FetchStep.PipeInspectionTools:
                    new PipeInspectionTool().Clear();
                    break;

                case FetchStep.StandardTypes:
                    new StandardType().Clear();
                    break;

                case FetchStep.Standards:
                    new Standards().Clear();
                    break;

                case FetchStep.Inspectors:
                    new Inspector().Clear();
                    new JobInspector().Clear();
                    break;

                case FetchStep.SuspectAreas:
                    new SuspectedAreas().Clear();
                    break;

                case FetchStep.AssetInventory:
                    new AssetInventoryDAL().Clear();
                    break;

                case FetchStep.RACategory:
                    new RACategoryDAL().Clear();
                    break;

                case FetchStep.RAEquipType:
                    new RAEquipTypeDAL().Clear();
                    break;

                case FetchStep.CraneLiftingMedia:
                    new CraneLifingMediaDAL().Clear();
                    break;

                case FetchStep.InspectionItems:
                    new InspectionItem().Clear();
                    new InspectionItemPictures().Clear();
                    new ContainerEquipDAL().Clear();
                    new InspectionResults().Clear();
                    new CorrectiveActions().Clear();
                    new CorrectiveActionsPictures().Clear();
                    new CraneLifingMediaDAL().Clear();
                    break;

                case FetchStep.Well:
                    new Well().Clear();
                    break;

                case FetchStep.OrganizationSettings:
                    new OrganizationSetting().Clear();
                    break;

                case FetchStep.Locations:
                    new Locations().Clear();
                    break;

                case FetchStep.DailyMeetings:
                    new DailyMeetingPictures().Clear();
                    new DailyMeetingDAL().Clear();
                    new WorkScopeDAL().Clear();
                    break;

                case FetchStep.UTMInspections:
                    new UTMInspectionDAL().Clear();
                    new UTMInspPicturesDAL().Clear();
                    break;

                case FetchStep.SOP:
                    new SOPDAL().Clear();
                    new OptionSetDAL().Clear();
                    break;

                case FetchStep.IRATAHours:
                    new IRATAHoursDAL().Clear();
                    break;

                case FetchStep.InternalRigLocations:
                    new InternalRigLocation().Clear();
                    break;
            }
        }

        /// <summary>
        /// Marks the session complete and resets the shared resume state, so the next fetch starts
        /// from the beginning. Any error is logged and not rethrown.
        /// </summary>
        private void CompleteFetchSession(int sessionId)
        {
            try
            {
                if (sessionId > 0)
                {
                    _fetchSessionDAL.CompleteSession(sessionId);
                }

                FetchDataParam.hasIncompleteFetchSession = false;
                FetchDataParam.fetchSessionId = 0;
                FetchDataParam.ResetFetchResumeState();
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.CompleteFetchSession", false);
            }
        }

        /// <summary>
        /// Records the failing stage and error message on the session.
        /// </summary>
        private void FailFetchSession(int sessionId, string currentFetchStage, Exception exception)
        {
            try
            {
                if (sessionId > 0)
                {
                    // A null exception is reported with a generic message instead of throwing.
                    string message = exception == null ? "Unknown fetch error." : exception.Message;
                    _fetchSessionDAL.FailSession(sessionId, currentFetchStage, message);
                }

                // Mark the fetch as incomplete so it can be continued later.
                FetchDataParam.hasIncompleteFetchSession = true;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.FailFetchSession", false);
            }
        }

        /// <summary>
        /// Gets the fetch error log file path in the application directory.
        /// </summary>
        /// <returns>Full path of errlogs.txt</returns>
        private string GetFetchErrorLogFilePath()
        {
            // The log file sits in the application's base directory, next to the executable.
            return System.IO.Path.Combine(
                AppDomain.CurrentDomain.BaseDirectory,
                "errlogs.txt"
            );
        }

        /// <summary>
        /// Resets errlogs.txt at the beginning of a fetch run.
        /// This prevents old warnings from a previous fetch showing during a new fetch.
        /// </summary>
        private void ResetFetchErrorLog()
        {
            // Resets the counter and overwrites the file with a header under one lock. If the
            // write fails, the counter is still reset and the error is logged.
            lock (_fetchWarningLock)
            {
                _fetchWarningCount = 0;

                try
                {
                    // The header records the start time and the client, rig and job filters of
                    // this run.
                    string content =
                        "Fetch started on: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + Environment.NewLine +
                        "ClientId: " + FetchDataParam.clientId + ", RigId: " + FetchDataParam.rigId + ", JobNo: " + FetchDataParam.jobNo + Environment.NewLine +
                        "Only warnings/errors from this fetch run are shown in this file." + Environment.NewLine +
                        Environment.NewLine;

                    System.IO.File.WriteAllText(
                        GetFetchErrorLogFilePath(),
                        content
                    );
                }
                catch (Exception ex)
                {
                    CommonMethods.LogError(ex.Message, "DataProcessor.ResetFetchErrorLog", false);
                }
            }
        }

        /// <summary>
        /// Logs an API stage failure while allowing fetch to continue.
        /// The details are appended to errlogs.txt.
        /// </summary>
        /// <param name="stageName">Fetch stage name</param>
        /// <param name="message">Friendly warning message</param>
        /// <param name="exception">Original exception, if available</param>
        private void LogFetchWarning(string stageName, string message, Exception exception = null)
        {
            // The counter goes up before the file write, so the summary counts warnings even when
            // appending to the file fails.
            lock (_fetchWarningLock)
            {
                _fetchWarningCount++;

                try
                {
                    StringBuilder warningBuilder = new StringBuilder();
                    warningBuilder.AppendLine("------------------------------------------------------------");
                    warningBuilder.AppendLine("Time: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    // Blank stage names and messages are replaced with placeholders, so every
                    // entry has both fields.
                    warningBuilder.AppendLine("Stage: " + (string.IsNullOrWhiteSpace(stageName) ? "Unknown stage" : stageName));
                    warningBuilder.AppendLine("Message: " + (string.IsNullOrWhiteSpace(message) ? "Unknown API warning." : message));

                    if (exception != null)
                    {
                        warningBuilder.AppendLine("Exception: " + exception.Message);

                        // Only one level of inner exception is written.
                        if (exception.InnerException != null)
                        {
                            warningBuilder.AppendLine("Inner Exception: " + exception.InnerException.Message);
                        }
                    }

                    warningBuilder.AppendLine();

                    System.IO.File.AppendAllText(
                        GetFetchErrorLogFilePath(),
                        warningBuilder.ToString()
                    );
                }
                catch (Exception ex)
                {
                    CommonMethods.LogError(ex.Message, "DataProcessor.LogFetchWarning", false);
                }
            }

            // Also sent to the general error log, outside the lock.
            CommonMethods.LogError(
                "Stage=" + stageName + ", Message=" + message,
                "DataProcessor.FetchData.NonBlockingApiWarning",
                false
            );
        }

        /// <summary>
        /// Returns how many non-blocking API warnings were collected in this fetch run.
        /// </summary>
        /// <returns>Warning count</returns>
        private int GetFetchWarningCount()
        {
            // Read under the lock to match the writers in LogFetchWarning and ResetFetchErrorLog.
            lock (_fetchWarningLock)
            {
                return _fetchWarningCount;
            }
        }

        /// <summary>
        /// Creates an empty response object for non-blocking fetch stages.
        /// Any List/ObservableCollection properties are initialized to avoid null-reference errors later.
        /// </summary>
        /// <typeparam name="T">Response type</typeparam>
        /// <returns>Empty response or null when empty response cannot be created</returns>
        private T CreateEmptyFetchResponse<T>()
        {
            // Builds a placeholder response by reflection. T needs a public parameterless
            // constructor; if creation or a property write throws, the catch returns default(T),
            // which is null for reference types. For example, a response whose List<X> property
            // starts as null gets an empty list, so later loops over it do not fail.
            try
            {
                var response = Activator.CreateInstance<T>();

                if (response == null)
                    return default(T);

                foreach (var property in typeof(T).GetProperties())
                {
                    // Properties that are read-only, write-only or already non-null are left as
                    // the constructor set them.
                    if (!property.CanRead || !property.CanWrite)
                        continue;

                    if (property.GetValue(response, null) != null)
                        continue;

                    Type propertyType = property.PropertyType;

                    // Only the exact generic types List<> and ObservableCollection<> are filled;
                    // IList<>, arrays and other collections stay null.
                    if (propertyType.IsGenericType &&
                        (propertyType.GetGenericTypeDefinition() == typeof(List<>) ||
                         propertyType.GetGenericTypeDefinition() == typeof(ObservableCollection<>)))
                    {
                        object list = Activator.CreateInstance(propertyType);
                        property.SetValue(response, list, null);
                    }
                }

                return response;
            }
            catch
            {
                return default(T);
            }
        }

        /// <summary>
        /// Executes a critical fetch stage.
        /// If this fails, fetch stops and the failed stage becomes the resume point.
        /// </summary>
        /// <typeparam name="T">API response type</typeparam>
        /// <param name="sessionId">Current fetch session id</param>
        /// <param name="currentFetchStage">Local current stage variable</param>
        /// <param name="stageName">Friendly progress/stage name</param>
        /// <param name="fetchAction">Fetch action to execute</param>
        /// <returns>API response</returns>
        private T ExecuteCriticalFetchStep<T>(
            int sessionId,
            ref string currentFetchStage,
            string stageName,
            Func<T> fetchAction)
        {
            // The stage is recorded before the call, so a failure or cancellation names this stage
            // as the resume point.
            UpdateFetchSessionStage(sessionId, ref currentFetchStage, stageName);
            ThrowIfFetchCancellationRequested();

            // The API error state is shared and read after the call, so it is cleared first;
            // otherwise an error left by an earlier call would fail this stage.
            ApiHelper.ClearLastApiError();

            T response = fetchAction();

            ThrowIfFetchCancellationRequested();

            // Critical stage rule:
            // fetch stops at this stage so the user can resume safely.
            if (ApiHelper.HasLastApiError())
            {
                // Any recorded API error fails the stage even when a response came back.
                throw new Exception(stageName + " failed. " + ApiHelper.GetLastApiErrorMessage());
            }

            if (response == null)
            {
                throw new Exception(stageName + " failed because API returned an empty response.");
            }

            return response;
        }

        /// <summary>
        /// Executes a supporting lookup/reference fetch stage.
        /// If this stage fails, fetch continues using the remaining stages.
        /// </summary>
        /// <typeparam name="T">API response type</typeparam>
        /// <param name="sessionId">Current fetch session id</param>
        /// <param name="currentFetchStage">Local current stage variable</param>
        /// <param name="stageName">Friendly progress/stage name</param>
        /// <param name="fetchAction">Fetch action to execute</param>
        /// <returns>API response or empty response</returns>
        private T ExecuteFetchStep<T>(
            int sessionId,
            ref string currentFetchStage,
            string stageName,
            Func<T> fetchAction)
        {
            // Non-critical counterpart of ExecuteCriticalFetchStep. API errors, null responses and
            // exceptions each become a logged warning and a usable response, and only cancellation
            // propagates.
            UpdateFetchSessionStage(sessionId, ref currentFetchStage, stageName);
            ThrowIfFetchCancellationRequested();

            ApiHelper.ClearLastApiError();

            try
            {
                var response = fetchAction();

                ThrowIfFetchCancellationRequested();

                if (ApiHelper.HasLastApiError())
                {
                    var apiMessage = ApiHelper.GetLastApiErrorMessage();
                    LogFetchWarning(stageName, apiMessage);
                    // Cleared after logging, so the next stage does not see this stage's error.
                    ApiHelper.ClearLastApiError();

                    // A partial response that came back with an error is kept; only a null
                    // response is replaced.
                    return response == null ? CreateEmptyFetchResponse<T>() : response;
                }

                if (response == null)
                {
                    LogFetchWarning(stageName, "API returned an empty response. Fetch will continue with empty data for this stage.");
                    return CreateEmptyFetchResponse<T>();
                }

                return response;
            }
            catch (OperationCanceledException)
            {
                // Rethrown so that cancellation ends the fetch instead of being counted as a
                // warning.
                throw;
            }
            catch (Exception exception)
            {
                // The API helper's recorded message takes precedence over the exception text in
                // the warning.
                var message = ApiHelper.HasLastApiError()
                    ? ApiHelper.GetLastApiErrorMessage()
                    : exception.Message;

                LogFetchWarning(stageName, message, exception);
                ApiHelper.ClearLastApiError();

                return CreateEmptyFetchResponse<T>();
            }
        }

        /// <summary>
        /// Verifies that the API is reachable before the fetch process clears local data.
        /// If this check fails, the method throws so the existing local data stays untouched.
        /// </summary>
        private void VerifyApiBeforeClearingLocalData(int sessionId, ref string currentFetchStage)
        {
            // This is intentionally allowed to stop the fetch on failure.
            // The result is only used to prove API connectivity before destructive local cleanup.
            ExecuteCriticalFetchStep(
                sessionId,
                ref currentFetchStage,
                "Checking API connection before clearing local data",
                () => new OrganizationSetting().Fetch()
            );
        }

        /// <summary>
        /// Verifies API before continuing an incomplete fetch.
        /// This does not clear local data.
        /// </summary>
        private void VerifyApiBeforeContinuingFetch(int sessionId, ref string currentFetchStage)
        {
            // Same check as before clearing local data, with a different stage label. It throws on
            // failure and clears nothing.
            ExecuteCriticalFetchStep(
                sessionId,
                ref currentFetchStage,
                "Checking API connection before continuing incomplete fetch",
                () => new OrganizationSetting().Fetch()
            );
        }

        /// <summary>
        /// Shows the user a summary when fetch completed but one or more API stages failed.
        /// </summary>
        private void ShowFetchCompletionSummary()
        {
            // With no warnings nothing is shown, so a clean fetch shows no extra dialog.
            int warningCount = GetFetchWarningCount();

            if (warningCount <= 0)
                return;

            string message =
                "Fetch completed, but " + warningCount + " API warning(s) were found." + Environment.NewLine + Environment.NewLine +
                "The application continued the fetch process and skipped the failed API stage(s)." + Environment.NewLine +
                "Please review errlogs.txt for details:" + Environment.NewLine +
                GetFetchErrorLogFilePath();

            System.Windows.MessageBox.Show(
                message,
                "Fetch completed with warnings",
                MessageBoxButton.OK,
                MessageBoxImage.Warning
            );
        }

        /// <summary>
        /// Returns true when an Inspection Items fetch should be resumed from an earlier session.
        /// </summary>
        private bool IsInspectionItemsResumeRequested()
        {
            // Both the resume flag and a positive session id are required; a resume flag without a
            // session starts from page 1.
            return FetchDataParam.resumeInspectionItemsFetch && FetchDataParam.fetchSessionId > 0;
        }

        /// <summary>
        /// Gets the page from which the Inspection Items fetch should start.
        /// </summary>
        /// <returns>Start page number</returns>
        private int GetInspectionItemsStartPage()
        {
            // The explicit start page wins, then last successful page + 1, then page 1. For
            // example, a last successful page of 7 with no start page resumes at page 8.
            if (!IsInspectionItemsResumeRequested())
                return 1;

            if (FetchDataParam.resumeInspectionItemsStartPage > 0)
                return FetchDataParam.resumeInspectionItemsStartPage;

            if (FetchDataParam.resumeInspectionItemsLastSuccessfulPage > 0)
                return FetchDataParam.resumeInspectionItemsLastSuccessfulPage + 1;

            return 1;
        }

        private bool ShouldKeepExistingDataForFetchStep(FetchStep step)
        {
            // Only the Inspection Items step keeps its existing data, and only while a resume is
            // requested.
            return step == FetchStep.InspectionItems && IsInspectionItemsResumeRequested();
        }

        private int CalculateTotalPages(int totalRecords, int pageSize)
        {
            // Returns 0 for non-positive input instead of dividing. Otherwise it rounds up: 1001
            // records at 500 per page give ceil(2.002) = 3.
            if (totalRecords <= 0 || pageSize <= 0)
                return 0;

            return (int)Math.Ceiling((double)totalRecords / pageSize);
        }

        /// <summary>
        /// Fetches one page of Inspection Items.
        /// Any failure is logged and rethrown so the fetch can be resumed from this page.
        /// </summary>
        private BulkItemsListResponse FetchInspectionItemsPageOrThrow(
            int sessionId,
            ref string currentFetchStage,
            int pageNumber,
            int pageSize,
            int totalPages,
            int lastSuccessfulPage)
        {
            // The total is included only when it is known, that is, when it is positive.
            string stageName = totalPages > 0
                ? "Fetching Inspection Items page " + pageNumber + " of " + totalPages
                : "Fetching Inspection Items page " + pageNumber;

            UpdateFetchSessionStage(sessionId, ref currentFetchStage, stageName, pageNumber, totalPages, lastSuccessfulPage);
            ThrowIfFetchCancellationRequested();

            ApiHelper.ClearLastApiError();

            try
            {
                // The rig and job filters come from the shared FetchDataParam values.
                var response = new InspectionItem().Fetch(FetchDataParam.rigId, FetchDataParam.jobNo, pageNumber, pageSize);

                ThrowIfFetchCancellationRequested();

                // Unlike ExecuteFetchStep, any API error fails the page, so no partial page is
                // stored.
                if (ApiHelper.HasLastApiError())
                {
                    throw new Exception(ApiHelper.GetLastApiErrorMessage());
                }

                if (response == null)
                {
                    throw new Exception("API returned an empty response for Inspection Items page " + pageNumber + ".");
                }

                // A null item list becomes empty, so callers can iterate it without a null check.
                if (response.InspectionItems == null)
                {
                    response.InspectionItems = new List<BulkItemResponse>();
                }

                return response;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception exception)
            {
                // The message names the failed page and the last successful page. It is written to
                // errlogs.txt and rethrown with the original exception inside, while cancellation
                // bypasses this handler.
                string message = "Inspection Items page " + pageNumber + " could not be fetched. The last successful page was " + lastSuccessfulPage + ". Fetch can continue from this point when it is started again.";

                LogFetchWarning(stageName, message, exception);
                ApiHelper.ClearLastApiError();

                throw new Exception(message, exception);
            }
        }
        #endregion
    }

    #endregion
}
