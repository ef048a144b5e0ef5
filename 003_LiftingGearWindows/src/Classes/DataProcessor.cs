/*
 * Downloads server data into local storage as a resumable, cancellable fetch session, with a
 * shared progress window. RunFetchStep drives each step in order: it polls for cancellation, skips
 * steps before the resume point, records the step through _fetchSessionDAL, optionally clears that
 * step's local tables, runs the step action and marks the step completed. API calls inside steps
 * go through ExecuteCriticalFetchStep, which throws on any error, or ExecuteFetchStep, which logs
 * a warning to errlogs.txt and returns an empty response so the fetch can go on. Inspection items
 * are fetched page by page and can resume after the last successful page. FetchDataParam static
 * fields, the active session id and stage, and the lock-guarded warning count are shared across
 * these calls, and UI updates are sent through the dispatcher.
 */
using DORVERIX.Entities;
using ApiManager.Response;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.Views;
using Newtonsoft.Json;
using Ookii.Dialogs.Wpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Windows;

namespace LiftingGear_Windows.Classes
{
    public partial class DataProcessor : BaseViewModel
    {
        public event EventHandler OnCompleted;
        public event EventHandler OnSynced;
        public event EventHandler OnCancelled;
        ObservableCollection<DORVERIX.Entities.ItemTypeModel> _selectedItemTypes;
        /// <summary>
        /// Single progress window owned by this processor; every progress and status helper writes
        /// to this instance through the dispatcher, and CloseProgressBarSafely closes it.
        /// </summary>
        frmProgressBar progressBar = new frmProgressBar();

        LiftingGear_Windows.DAL.Standards _standardModels = new LiftingGear_Windows.DAL.Standards();
        LiftingGear_Windows.DAL.StandardType _standardType = new LiftingGear_Windows.DAL.StandardType();
        /// <summary>
        /// Persists fetch session state (current step, stage, page counters, completion, failure,
        /// cancellation), which the resume logic reads back through FetchDataParam.
        /// </summary>
        LiftingGear_Windows.DAL.FetchSessionDAL _fetchSessionDAL = new LiftingGear_Windows.DAL.FetchSessionDAL();
        LiftingGear_Windows.DAL.SyncSessionDAL _syncSessionDAL = new LiftingGear_Windows.DAL.SyncSessionDAL();

        int _activeSyncSessionId = 0;
        string _activeSyncStage = string.Empty;

        private readonly object _syncWarningLock = new object();
        private int _syncWarningCount = 0;
        private int _syncWarningRecordCount = 0;

        /// <summary>
        /// Guards _fetchWarningCount together with reads and writes of errlogs.txt, so the count
        /// and the file contents stay in step if warnings are logged from more than one thread.
        /// </summary>
        private readonly object _fetchWarningLock = new object();
        private int _fetchWarningCount = 0;
        /// <summary>
        /// Set by the cancel handler and read by the fetch loop, which can run on different
        /// threads; volatile makes the write visible to the polling side without a lock.
        /// </summary>
        private volatile bool _isFetchCancellationRequested = false;
        /// <summary>
        /// Mirror the latest session id and stage set by UpdateFetchSessionStage, so the
        /// cancellation paths can record where the fetch stopped without being passed that state.
        /// </summary>
        private int _activeFetchSessionId = 0;
        private string _activeFetchStage = string.Empty;

        /// <summary>
        /// Page size for inspection item requests; with 1234 records, CalculateTotalPages gives
        /// ceil(1234/500) = 3 pages.
        /// </summary>
        private const int InspectionItemsFetchPageSize = 500;
        private const int InspectionItemsSyncBatchSize = 25;
        private const int ImageSyncBatchSize = 5;
        private const int DetailSyncBatchSize = 25;
        bool _isDORVERIXTracks;
        private LiftingGear_Windows.DAL.UTGItemPictureDAL.SketchMarks _sketchMarksBeforeClear;
        /// <summary>
        /// The getter ignores the backing field and recomputes on every read: true when the current
        /// organization name is null or empty, otherwise true unless its lower-cased name matches
        /// the one literal compared here.
        /// </summary>
        public bool IsDORVERIXTracks
        {
            get
            {
                if (string.IsNullOrEmpty(Globals.CurrentOrganization.Organization))
                {
                    return true;
                }
                return Globals.CurrentOrganization.Organization.ToLower() != "solnolor";
            }
            set => SetProperty(ref _isDORVERIXTracks, value);
        }

        List<MultipleChoiceItem> _selectedCategories;

        List<DataModel.ItemTypeDataModel> OriginalList = new List<DataModel.ItemTypeDataModel>();

        public List<MultipleChoiceItem> SelectedCategories
        {
            get { return _selectedCategories; }
            set { SetProperty(ref _selectedCategories, value); }
        }
        DAL.InspectionResults resultDAL;

        public DataProcessor()
        {
            resultDAL = new DAL.InspectionResults();
        }
        /// <summary>
        /// Marshals the notification onto the UI thread so background work can call it;
        /// Dispatcher.Invoke blocks the caller until the notification has been shown.
        /// </summary>
        private void InformUI(string message, bool isSuccess)
        {
            Application.Current.Dispatcher.Invoke(delegate
            {
                new Alerts().ShowNotification(message, isSuccess);
            });
        }

        private void UpdateProgress(int progress)
        {
            UpdateProgress(progress, null);
        }

        /// <summary>
        /// Clamps progress to 0..100 on the UI thread, so 130 shows as 100 and -5 as 0; a blank
        /// statusText keeps the previous text instead of clearing it.
        /// </summary>
        private void UpdateProgress(int progress, string statusText)
        {
            Application.Current.Dispatcher.Invoke(delegate
            {
                if (progress > 100)
                {
                    progress = 100;
                }

                if (progress < 0)
                {
                    progress = 0;
                }

                progressBar.Progress = progress;

                if (!string.IsNullOrWhiteSpace(statusText))
                {
                    progressBar.StatusText = statusText;
                }
            });
        }

        /// <summary>
        /// A blank status returns early, leaving the current text and skipping the dispatcher round
        /// trip.
        /// </summary>
        private void UpdateProgressStatus(string statusText)
        {
            if (string.IsNullOrWhiteSpace(statusText))
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(delegate
            {
                progressBar.StatusText = statusText;
            });
        }

        /// <summary>
        /// Handler for the progress window's cancel request. Only the first call does anything: it
        /// sets the flag, shows a waiting message and marks the active session cancelled at the
        /// current stage. The fetch itself stops later, at the next
        /// ThrowIfFetchCancellationRequested check. DAL errors are logged rather than thrown
        /// because this runs as an event handler.
        /// </summary>
        private void RequestFetchCancellation(object sender, EventArgs e)
        {
            if (_isFetchCancellationRequested)
            {
                return;
            }

            _isFetchCancellationRequested = true;

            UpdateProgressStatus("Cancel requested. Please wait while the current safe operation finishes...");

            try
            {
                if (_activeFetchSessionId > 0)
                {
                    _fetchSessionDAL.CancelSession(
                        _activeFetchSessionId,
                        string.IsNullOrWhiteSpace(_activeFetchStage) ? "Fetch cancellation requested" : _activeFetchStage,
                        "Fetch cancellation was requested by the user.");
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.RequestFetchCancellation", false);
            }
        }

        /// <summary>
        /// Polled before and after each step and API call. Once cancellation is requested, it
        /// records the cancellation on the session again and throws OperationCanceledException.
        /// ExecuteFetchStep and the page fetch rethrow that exception instead of turning it into a
        /// warning, so it unwinds the whole fetch.
        /// </summary>
        private void ThrowIfFetchCancellationRequested()
        {
            if (!_isFetchCancellationRequested)
            {
                return;
            }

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

            throw new OperationCanceledException("Fetch was cancelled by the user.");
        }

        /// <summary>
        /// Detaches the cancel handler before closing so the window no longer calls into this
        /// processor; any exception from closing is swallowed so cleanup cannot fail the caller.
        /// </summary>
        private void CloseProgressBarSafely()
        {
            Application.Current.Dispatcher.Invoke(delegate
            {
                try
                {
                    progressBar.CancelRequested -= RequestFetchCancellation;
                    progressBar.Close();
                }
                catch
                {
                }
            });
        }

        /// <summary>
        /// Returns true when connected. Otherwise it can show a modal message on the UI thread,
        /// then returns false, and the caller is expected not to start the server operation.
        /// </summary>
        private bool EnsureInternetAvailableForServerOperation(string operationName, bool showMessage)
        {
            if (InternetChecker.CheckForInternetConnection())
            {
                return true;
            }

            if (showMessage)
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    frmMessageBox messageBox = new frmMessageBox
                    {
                        Message = operationName + " cannot start because internet connection is not available. Please connect to the internet and try again. You can continue working offline with the data already available on this device.",
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok",
                        CancelText = ""
                    };

                    messageBox.ShowDialog();
                });
            }

            return false;
        }

        /// <summary>
        /// Writes the stage to three places: the caller's ref local, the instance fields read by
        /// cancellation, and the status text. The page suffix appears only when both counters are
        /// positive, so page 3 of 10 shows "(Page 3 of 10)". The DAL write is skipped for a
        /// non-positive sessionId, and its failures are only logged, so progress tracking never
        /// aborts a fetch.
        /// </summary>
        private void UpdateFetchSessionStage(int sessionId, ref string currentFetchStage, string stageName, int currentPage = 0, int totalPages = 0, int lastSuccessfulPage = 0)
        {
            currentFetchStage = stageName;
            _activeFetchSessionId = sessionId;
            _activeFetchStage = stageName;

            string statusText = stageName;

            if (currentPage > 0 && totalPages > 0)
            {
                statusText = stageName + " (Page " + currentPage.ToString() + " of " + totalPages.ToString() + ")";
            }

            UpdateProgressStatus(statusText);

            try
            {
                if (sessionId > 0)
                {
                    _fetchSessionDAL.UpdateStage(sessionId, stageName, currentPage, totalPages, lastSuccessfulPage, null);
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.UpdateFetchSessionStage", false);
            }
        }

        /// <summary>
        /// The cancellation check comes before the skip test, so a cancel is honoured even while
        /// earlier steps are being skipped on resume. The step number is its index in the ordered
        /// list plus one; a step missing from the list gives IndexOf -1, so 0 and no suffix. Index
        /// 4 of 30 steps gives "(Step 5 of 30)". If stepAction throws, MarkStepCompleted is not
        /// reached and the step stays open for a later resume.
        /// </summary>
        private void RunFetchStep(int sessionId, ref string currentFetchStage, FetchStep step, string stageName, FetchStep startStep, bool clearDataBeforeStep, Action stepAction)
        {
            ThrowIfFetchCancellationRequested();

            // Steps are compared by enum value, so this skip relies on the FetchStep values rising
            // in the same order as the fetch runs them.
            if (step < startStep)
            {
                return;
            }

            string resolvedStageName = string.IsNullOrWhiteSpace(stageName) ? FetchStepHelper.GetDisplayName(step) : stageName;
            currentFetchStage = resolvedStageName;

            List<FetchStep> orderedSteps = FetchStepHelper.GetOrderedSteps();
            int stepNumber = orderedSteps.IndexOf(step) + 1;
            string progressText = resolvedStageName;

            if (stepNumber > 0)
            {
                progressText = resolvedStageName + " (Step " + stepNumber.ToString() + " of " + orderedSteps.Count.ToString() + ")";
            }

            UpdateProgressStatus(progressText);

            // When resuming inspection items, the stored page counters are written back so they
            // are not lost; every other step resets them to zero.
            if (ShouldKeepExistingDataForFetchStep(step))
            {
                _fetchSessionDAL.UpdateStep(
                    sessionId,
                    step,
                    resolvedStageName,
                    FetchDataParam.resumeInspectionItemsStartPage,
                    FetchDataParam.resumeInspectionItemsTotalPages,
                    FetchDataParam.resumeInspectionItemsLastSuccessfulPage);
            }
            else
            {
                _fetchSessionDAL.UpdateStep(sessionId, step, resolvedStageName, 0, 0, 0);
            }

            // Tables are cleared only when the caller asks for it, and never for inspection items
            // being resumed, so the pages already saved are kept.
            if (clearDataBeforeStep && !ShouldKeepExistingDataForFetchStep(step))
            {
                ClearDataForFetchStep(step);
            }

            stepAction();

            // Checked again after the action so a step cancelled mid-way is not marked completed.
            ThrowIfFetchCancellationRequested();

            _fetchSessionDAL.MarkStepCompleted(sessionId, step, FetchStepHelper.GetDisplayName(step) + " completed");
        }

        /// <summary>
        /// A fresh fetch starts at SubCategories; a resume starts at the stored step index after
        /// FetchStepHelper.Normalize.
        /// </summary>
        private FetchStep GetStartFetchStep()
        {
            if (!FetchDataParam.resumeFetchFromStep)
            {
                return FetchStep.SubCategories;
            }

            return FetchStepHelper.Normalize(FetchDataParam.resumeFetchStepIndex);
        }

        /// <summary>
        /// Empties every local table that the fetch fills, plus the application log through
        /// CommonMethods.ClearLogs, and does not touch the fetch session record.
        /// </summary>
        private void ClearAllFetchData()
        {
            new CorrectiveActionStatus().Clear();
            new InspectionResultOption().Clear();
            new InternalRigLocation().Clear();

            new DAL.Rigs().Clear();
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
            new DAL.InspectionItemPictures().Clear();
            new DAL.InspectionResults().Clear();
            new CorrectiveActions().Clear();
            new CorrectiveActionsPictures().Clear();
            new DailyMeetingPictures().Clear();
            new DailyMeetingDAL().Clear();
            new UTMInspectionDAL().Clear();
            new UTMInspPicturesDAL().Clear();
            ClearUtgAndPipingLocal();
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
            new UTIItemsDAL().Clear();
            new UTIReadingsDAL().Clear();

            new TimeSheetDAL().Clear();
            new TestPerformedDAL().Clear();
            new ItemTestsDAL().Clear();
            new TimeSheetAssetInventoryDAL().Clear();
        }

        /// <summary>
        /// Clears only the tables owned by one step; a step without a case here clears nothing.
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
                    new DAL.Rigs().Clear();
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
                // Inspection items are cleared together with their pictures, results, corrective
                // actions and their pictures, container equipment, crane lifting media and UTI
                // readings.
                case FetchStep.InspectionItems:
                    new InspectionItem().Clear();
                    new DAL.InspectionItemPictures().Clear();
                    new ContainerEquipDAL().Clear();
                    new DAL.InspectionResults().Clear();
                    new CorrectiveActions().Clear();
                    new CorrectiveActionsPictures().Clear();
                    new CraneLifingMediaDAL().Clear();
                    new UTIReadingsDAL().Clear();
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
                case FetchStep.UTGInspections:
                    ClearUtgAndPipingLocal();
                    break;
                case FetchStep.UTIItems:
                    new UTIItemsDAL().Clear();
                    break;
                case FetchStep.SOP:
                    new SOPDAL().Clear();
                    new OptionSetDAL().Clear();
                    break;
                case FetchStep.TimeSheets:
                    new TimeSheetDAL().Clear();
                    new TimeSheetAssetInventoryDAL().Clear();
                    break;
                case FetchStep.IRATAHours:
                    new IRATAHoursDAL().Clear();
                    break;
                case FetchStep.InternalRigLocations:
                    new InternalRigLocation().Clear();
                    break;
                case FetchStep.TestsPerformed:
                    new TestPerformedDAL().Clear();
                    break;
                case FetchStep.ItemTests:
                    new ItemTestsDAL().Clear();
                    break;
            }
        }

        /// <summary>
        /// Besides closing the session record, this resets the static resume state so the next
        /// fetch starts from the beginning; errors are logged only.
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
        /// Records the failing stage and message, using a fallback text when exception is null.
        /// hasIncompleteFetchSession is set even when sessionId is 0.
        /// </summary>
        private void FailFetchSession(int sessionId, string currentFetchStage, Exception exception)
        {
            try
            {
                if (sessionId > 0)
                {
                    string errorMessage = exception == null ? "Unknown fetch error." : exception.Message;
                    _fetchSessionDAL.FailSession(sessionId, currentFetchStage, errorMessage);
                }

                FetchDataParam.hasIncompleteFetchSession = true;
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex.Message, "DataProcessor.FailFetchSession", false);
            }
        }

        /// <summary>
        /// Fixed file in the application base directory; the same path is shown to the user in the
        /// completion summary.
        /// </summary>
        private string GetFetchErrorLogFilePath()
        {
            return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "errlogs.txt");
        }

        /// <summary>
        /// Overwrites errlogs.txt with a header naming the client, rig and job, and resets the
        /// warning count, so the file and the count cover only the current run.
        /// </summary>
        private void ResetFetchErrorLog()
        {
            lock (_fetchWarningLock)
            {
                _fetchWarningCount = 0;

                try
                {
                    string startHeader =
                        "Fetch started on: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + Environment.NewLine +
                        "ClientId: " + FetchDataParam.clientId.ToString() +
                        ", RigId: " + FetchDataParam.rigId.ToString() +
                        ", JobNo: " + FetchDataParam.jobNo.ToString() + Environment.NewLine +
                        "Only warnings/errors from this fetch run are shown in this file." + Environment.NewLine + Environment.NewLine;

                    System.IO.File.WriteAllText(GetFetchErrorLogFilePath(), startHeader);
                }
                catch (Exception ex)
                {
                    CommonMethods.LogError(ex.Message, "DataProcessor.ResetFetchErrorLog", false);
                }
            }
        }

        /// <summary>
        /// The count is incremented even if the file write fails, so the summary can report
        /// warnings that never reached the file; the general log call runs outside the lock.
        /// </summary>
        private void LogFetchWarning(string stageName, string message, Exception exception = null)
        {
            lock (_fetchWarningLock)
            {
                _fetchWarningCount++;

                try
                {
                    StringBuilder output = new StringBuilder();
                    output.AppendLine("------------------------------------------------------------");
                    output.AppendLine("Time: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    output.AppendLine("Stage: " + (string.IsNullOrWhiteSpace(stageName) ? "Unknown stage" : stageName));
                    output.AppendLine("Message: " + (string.IsNullOrWhiteSpace(message) ? "Unknown API warning." : message));

                    if (exception != null)
                    {
                        output.AppendLine("Exception: " + exception.Message);
                        if (exception.InnerException != null)
                        {
                            output.AppendLine("Inner Exception: " + exception.InnerException.Message);
                        }
                    }

                    output.AppendLine();

                    System.IO.File.AppendAllText(GetFetchErrorLogFilePath(), output.ToString());
                }
                catch (Exception ex)
                {
                    CommonMethods.LogError(ex.Message, "DataProcessor.LogFetchWarning", false);
                }
            }

            CommonMethods.LogError("Stage=" + stageName + ", Message=" + message, "DataProcessor.FetchData.NonBlockingApiWarning", false);
        }

        private int GetFetchWarningCount()
        {
            lock (_fetchWarningLock)
            {
                return _fetchWarningCount;
            }
        }

        /// <summary>
        /// Builds an empty response through the parameterless constructor, then fills each readable
        /// and writable List&lt;&gt; or ObservableCollection&lt;&gt; property that is still null
        /// with an empty collection, so callers can iterate without null checks. Other null
        /// properties stay null. Any failure, such as a type with no parameterless constructor,
        /// returns default(T), which is null for reference types.
        /// </summary>
        private T CreateEmptyFetchResponse<T>()
        {
            try
            {
                T response = Activator.CreateInstance<T>();

                if (response == null)
                {
                    return default(T);
                }

                PropertyInfo[] properties = typeof(T).GetProperties();

                foreach (PropertyInfo property in properties)
                {
                    if (!property.CanRead || !property.CanWrite)
                    {
                        continue;
                    }

                    object existingValue = property.GetValue(response, null);
                    if (existingValue != null)
                    {
                        continue;
                    }

                    Type propertyType = property.PropertyType;

                    bool isList =
                        propertyType.IsGenericType &&
                        (propertyType.GetGenericTypeDefinition() == typeof(List<>) ||
                         propertyType.GetGenericTypeDefinition() == typeof(ObservableCollection<>));

                    if (isList)
                    {
                        object emptyList = Activator.CreateInstance(propertyType);
                        property.SetValue(response, emptyList, null);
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
        /// Strict variant for steps the fetch cannot continue without: an API error recorded during
        /// the call, or a null result, throws and aborts the fetch. The shared last-error state is
        /// cleared first so an error from an earlier call is not blamed on this one.
        /// </summary>
        private T ExecuteCriticalFetchStep<T>(int sessionId, ref string currentFetchStage, string stageName, Func<T> fetchAction)
        {
            UpdateFetchSessionStage(sessionId, ref currentFetchStage, stageName);
            ThrowIfFetchCancellationRequested();

            ApiHelper.ClearLastApiError();

            T result = fetchAction();

            ThrowIfFetchCancellationRequested();

            if (ApiHelper.HasLastApiError())
            {
                throw new Exception(stageName + " failed. " + ApiHelper.GetLastApiErrorMessage());
            }

            if (result == null)
            {
                throw new Exception(stageName + " failed because API returned an empty response.");
            }

            return result;
        }

        /// <summary>
        /// Lenient variant: an API error is logged as a warning and the result (or an empty
        /// response if it is null) is returned; a null result with no error also gives an empty
        /// response; any other exception becomes a warning plus an empty response. Cancellation is
        /// the one exception allowed through.
        /// </summary>
        private T ExecuteFetchStep<T>(int sessionId, ref string currentFetchStage, string stageName, Func<T> fetchAction)
        {
            UpdateFetchSessionStage(sessionId, ref currentFetchStage, stageName);
            ThrowIfFetchCancellationRequested();

            ApiHelper.ClearLastApiError();

            try
            {
                T result = fetchAction();

                ThrowIfFetchCancellationRequested();

                if (ApiHelper.HasLastApiError())
                {
                    string errorMessage = ApiHelper.GetLastApiErrorMessage();
                    LogFetchWarning(stageName, errorMessage, null);
                    ApiHelper.ClearLastApiError();
                    return result == null ? CreateEmptyFetchResponse<T>() : result;
                }

                if (result == null)
                {
                    LogFetchWarning(stageName, "API returned an empty response. Fetch will continue with empty data for this stage.", null);
                    return CreateEmptyFetchResponse<T>();
                }

                return result;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Prefers the message the API layer recorded over the exception text, which is
                // often only a symptom of that error.
                string message = ApiHelper.HasLastApiError() ? ApiHelper.GetLastApiErrorMessage() : ex.Message;
                LogFetchWarning(stageName, message, ex);
                ApiHelper.ClearLastApiError();
                return CreateEmptyFetchResponse<T>();
            }
        }

        /// <summary>
        /// Uses the organization settings call as a probe and discards its result; if it throws,
        /// the fetch stops before any local data is cleared.
        /// </summary>
        private void VerifyApiBeforeClearingLocalData(int sessionId, ref string currentFetchStage)
        {
            ExecuteCriticalFetchStep(
                sessionId,
                ref currentFetchStage,
                "Checking API connection before clearing local data",
                () => { return new LiftingGear_Windows.DAL.OrganizationSetting().Fetch(); });
        }

        /// <summary>
        /// Same probe before resuming, so an unreachable API fails the resume before any step runs.
        /// </summary>
        private void VerifyApiBeforeContinuingFetch(int sessionId, ref string currentFetchStage)
        {
            ExecuteCriticalFetchStep(
                sessionId,
                ref currentFetchStage,
                "Checking API connection before continuing incomplete fetch",
                () => { return new LiftingGear_Windows.DAL.OrganizationSetting().Fetch(); });
        }

        /// <summary>
        /// Shows the user a summary when fetch completed but one or more API stages failed.
        /// </summary>
        private void ShowFetchCompletionSummary()
        {
            // Nothing is shown for a clean run; otherwise the count and the log path are reported.
            int warningCount = GetFetchWarningCount();
            if (warningCount <= 0)
                return;

            string message =
                "Fetch completed, but " + warningCount + " API warning(s) were found." + Environment.NewLine + Environment.NewLine +
                "The application continued the fetch process and skipped the failed API stage(s)." + Environment.NewLine +
                "Please review errlogs.txt for details:" + Environment.NewLine +
                GetFetchErrorLogFilePath();
            System.Windows.MessageBox.Show(message, "Fetch completed with warnings", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// A resume needs both the resume flag and a positive stored session id.
        /// </summary>
        private bool IsInspectionItemsResumeRequested()
        {
            return FetchDataParam.resumeInspectionItemsFetch && FetchDataParam.fetchSessionId > 0;
        }
        /// <summary>
        /// Order of precedence: an explicit start page, then the page after the last successful
        /// one, then page 1. With start page 0 and last successful page 7, this returns 8.
        /// </summary>
        private int GetInspectionItemsStartPage()
        {
            if (!IsInspectionItemsResumeRequested())
            {
                return 1;
            }

            if (FetchDataParam.resumeInspectionItemsStartPage > 0)
            {
                return FetchDataParam.resumeInspectionItemsStartPage;
            }

            if (FetchDataParam.resumeInspectionItemsLastSuccessfulPage > 0)
            {
                return FetchDataParam.resumeInspectionItemsLastSuccessfulPage + 1;
            }

            return 1;
        }

        /// <summary>
        /// Only the inspection items step, and only during a resume, keeps its existing local data.
        /// </summary>
        private bool ShouldKeepExistingDataForFetchStep(FetchStep step)
        {
            return step == FetchStep.InspectionItems && IsInspectionItemsResumeRequested();
        }

        /// <summary>
        /// Non-positive inputs give 0, which the callers treat as an unknown total. 1001 records at
        /// 500 per page gives ceil(2.002) = 3.
        /// </summary>
        private int CalculateTotalPages(int totalRecords, int pageSize)
        {
            if (totalRecords <= 0 || pageSize <= 0)
            {
                return 0;
            }

            return (int)Math.Ceiling((double)totalRecords / pageSize);
        }

        /// <summary>
        /// Unlike ExecuteFetchStep, every failure here throws, because a skipped page would leave a
        /// silent gap in the items. The failure is logged with the last successful page, and the
        /// original exception is wrapped so the session can resume from that page.
        /// </summary>
        private BulkItemsListResponse FetchInspectionItemsPageOrThrow(
            int sessionId,
            ref string currentFetchStage,
            int pageNumber,
            int pageSize,
            int totalPages,
            int lastSuccessfulPage)
        {
            // Before the total is known (totalPages 0), the stage name carries only the page
            // number.
            string stageName = totalPages > 0
                ? "Fetching Inspection Items page " + pageNumber.ToString() + " of " + totalPages.ToString()
                : "Fetching Inspection Items page " + pageNumber.ToString();

            UpdateFetchSessionStage(sessionId, ref currentFetchStage, stageName, pageNumber, totalPages, lastSuccessfulPage);
            ThrowIfFetchCancellationRequested();

            ApiHelper.ClearLastApiError();

            try
            {
                BulkItemsListResponse response = new LiftingGear_Windows.DAL.InspectionItem().Fetch(
                    FetchDataParam.rigId,
                    FetchDataParam.jobNo,
                    pageNumber,
                    pageSize);

                ThrowIfFetchCancellationRequested();

                if (ApiHelper.HasLastApiError())
                {
                    throw new Exception(ApiHelper.GetLastApiErrorMessage());
                }

                if (response == null)
                {
                    throw new Exception("API returned an empty response for Inspection Items page " + pageNumber.ToString() + ".");
                }

                // A null item list is replaced with an empty one, so a page with no items is still
                // returned normally.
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
            catch (Exception ex)
            {
                string safeMessage =
                    "Inspection Items page " + pageNumber.ToString() +
                    " could not be fetched. The last successful page was " + lastSuccessfulPage.ToString() +
                    ". Fetch can continue from this point when it is started again.";
                LogFetchWarning(stageName, safeMessage, ex);
                ApiHelper.ClearLastApiError();
                throw new Exception(safeMessage, ex);
            }
        }

    }
}
