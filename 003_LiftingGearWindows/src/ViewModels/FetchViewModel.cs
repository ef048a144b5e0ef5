/*
 * Drives a window where the user picks a client, rig and job, then either downloads that job's
 * data or refreshes the dropdown lists. Choosing a client reloads the rigs and choosing a rig
 * reloads the jobs, and each change resets the selections below it. Both actions first need an
 * internet connection. A fetch also needs all three selections, no pending unsynced local records,
 * and either agreement to resume an unfinished session or confirmation to erase and refetch. The
 * chosen IDs and resume flags go into the shared FetchDataParam, and then a fresh DataProcessor
 * runs, whose cancel or completion events re-enable the controls or report the result.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace LiftingGear_Windows.ViewModels
{
    public class FetchViewModel : BaseViewModel
    {

        #region Properties

        /// <summary>
        /// Selection IDs use 0 to mean nothing is selected, and the setters below reset to 0
        /// whenever a parent selection changes.
        /// </summary>
        private int _selectedClient;
        private int _selectedRig;
        private int _selectedJob;
        private bool _disableControls;


        public List<ClientModel> Clients { get; set; }
        public ObservableCollection<RigModel> Rigs { get; set; }
        public ObservableCollection<JobModel> Jobs { get; set; }

        public ICommand FetchCommand { get; private set; }
        public ICommand RefreshCommand { get; private set; }

        /// <summary>
        /// To fire even in case of Refetch
        /// </summary>
        public event EventHandler OnFetchCompleted;
        /// <summary>
        /// Raised from OnCompleted instead of OnFetchCompleted when IsRefreshing is true, with null
        /// sender and args, after the user closes the result box.
        /// </summary>
        public event EventHandler OnRefreshCompleted;

        public int SelectedClient
        {
            get
            {
                return _selectedClient;
            }
            // Setting the client cascades: it resets rig and job, then replaces the rig list with
            // the rigs for this client and leaves the job list empty until a rig is chosen.
            set
            {
                _selectedClient = value;
                OnPropertyChanged("SelectedClient");
                // Assigning through the property rather than the field runs the rig setter, which
                // itself resets the job and queries jobs for rig 0.
                SelectedRig = 0;
                SelectedJob = 0;
                // The model carries only ClientID, which serves as the filter for the rig query.
                var rigs = new DAL.Rigs().Get(new RigModel() { ClientID = _selectedClient });
                Rigs.Clear();
                Jobs.Clear();
                foreach (var item in rigs)
                {
                    Rigs.Add(item);
                }
            }
        }
        public int SelectedRig
        {
            get
            {
                return _selectedRig;
            }
            // Resets the job, then rebuilds Jobs for the new rig; a null result from the query
            // leaves the list empty.
            set
            {
                _selectedRig = value;
                OnPropertyChanged("SelectedRig");
                SelectedJob = 0;
                var jobs = new Jobs().Get(new JobModel() { RigID = _selectedRig });
                Jobs.Clear();
                if (jobs != null)
                {
                    foreach (var item in jobs)
                    {
                        Jobs.Add(item);
                    }
                }
            }
        }
        /// <summary>
        /// Unlike client and rig, changing the job only notifies and loads nothing.
        /// </summary>
        public int SelectedJob { get => _selectedJob; set => SetProperty(ref _selectedJob, value, "SelectedJob"); }
        /// <summary>
        /// Set true while a DataProcessor runs. It is cleared by OnCancelled, or by FetchData when
        /// its internet check fails.
        /// </summary>
        public bool DisableControls { get => _disableControls; set => SetProperty(ref _disableControls, value, "DisableControls"); }

        /// <summary>
        /// Cleared and re-added at the start of every fetch. This is separate from the
        /// FetchDataParam values used for IDs and resume state.
        /// </summary>
        private FetchDataDetailsSession _fetchDataParam = new FetchDataDetailsSession();
        /// <summary>
        /// Stores fetch sessions per client, rig and job, which makes it possible to offer a resume
        /// after an interrupted fetch.
        /// </summary>
        private FetchSessionDAL _fetchSessionDAL = new FetchSessionDAL();

        #endregion
        private DataProcessor dataProcessor = new DataProcessor();
        /// <summary>
        /// Decides which message and which completion event OnCompleted uses: RefreshData sets it
        /// true and FetchData sets it false.
        /// </summary>
        public bool IsRefreshing = false;
        /// <summary>
        /// Restores the last fetched selection from FetchDataParam in the order client, rig, job,
        /// because each setter clears the ones below it. Setting the client last would reset the
        /// rig and job back to 0.
        /// </summary>
        public FetchViewModel()
        {
            Clients = new List<ClientModel>();
            Rigs = new ObservableCollection<RigModel>();
            Jobs = new ObservableCollection<JobModel>();

            FetchCommand = new RelayCommand(ExecuteFetchCommand);
            RefreshCommand = new RelayCommand(ExecuteRefreshCommand);


            // Runs before any session lookup or StartSession call, so those have a table to work
            // with.
            _fetchSessionDAL.EnsureTable();

            Clients = new DAL.Clients().Get().OrderBy(x => x.ClientName).ToList();
            SelectedClient = FetchDataParam.clientId;
            SelectedRig = FetchDataParam.rigId;
            SelectedJob = FetchDataParam.jobNo;
        }

        /// <summary>
        /// RefreshData repeats this check, so a refresh started from outside the command is also
        /// blocked when offline.
        /// </summary>
        private void ExecuteRefreshCommand(object obj)
        {
            // Same principle applies to Refresh. It should not wait/run without real internet.
            if (!EnsureInternetAvailableForFetch())
                return;

            RefreshData();
        }

        private void ExecuteFetchCommand(object obj)
        {
            if (!EnsureInternetAvailableForFetch())
                return;

            // A 0 in any of the three means that dropdown was never chosen or was reset by a
            // parent change.
            if ((SelectedRig == 0 || SelectedJob == 0) || SelectedClient == 0)
            {
                frmMessageBox frm = new frmMessageBox()
                {
                    Message = "Please select all fields",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok, Got It",
                    CancelText = "Cancel"
                };
                frm.ShowDialog();
                return;
            }

            string unsyncedDataMessage;
            // Pending local data blocks the fetch entirely. The box offers no cancel choice and
            // nothing is fetched.
            if (HasUnsyncedLocalData(out unsyncedDataMessage))
            {
                frmMessageBox unsyncedBox = new frmMessageBox()
                {
                    BoxTitle = "Inspection Management System [Ver:6.9.0]",
                    Message = unsyncedDataMessage,
                    SubmitText = "Ok, Got It",
                    CancelText = ""
                };
                unsyncedBox.ShowDialog();
                return;
            }

            // Looks only for an unfinished session matching this exact client, rig and job.
            FetchSession incompleteSession = _fetchSessionDAL.GetLatestIncomplete(SelectedClient, SelectedRig, SelectedJob);

            if (incompleteSession != null)
            {
                // Choosing Start Clean here falls through to the erase confirmation below, and
                // declining that as well leaves everything unchanged.
                if (AskUserToResumeFetch(incompleteSession))
                {
                    FetchData(true, incompleteSession, false);
                    return;
                }
            }

            frmMessageBox frm2 = new frmMessageBox()
            {
                BoxTitle = "Inspection Management System [Ver:6.9.0]",
                Message = "Do you want to erase saved data and Refetch?",
                SubmitText = "Yes, Go Ahead!",
                CancelText = "No, Keep It"
            };
            frm2.ShowDialog();

            // Only a confirmed erase starts a clean fetch with a new session.
            if (frm2.OkClicked)
            {
                FetchData(false, null, false);
            }
        }

        /// <summary>
        /// Refresh reloads the lists only; it does not write selections into FetchDataParam or
        /// start a fetch session.
        /// </summary>
        public void RefreshData()
        {
            if (!EnsureInternetAvailableForFetch())
                return;

            DisableControls = true;
            IsRefreshing = true;
            // A new processor per run means its handlers are subscribed once. Reusing one instance
            // would add another OnCompleted handler on every run.
            dataProcessor = new DataProcessor();
            dataProcessor.OnCompleted += OnCompleted;
            dataProcessor.OnCancelled += OnCancelled;
            dataProcessor.DefaultOrRefreshData();
        }

        /// <summary>
        /// A clean fetch: a new session, no resume.
        /// </summary>
        public void FetchData()
        {
            FetchData(false, null, false);
        }

        public void FetchData(
            bool resumeFromIncompleteSession,
            FetchSession incompleteSession,
            bool continueWithoutClearing)
        {
            // Extra safety at the work boundary. Even if a caller bypasses button/resume dialog,
            // Fetch work should not start without real internet.
            if (!EnsureInternetAvailableForFetch())
            {
                // Re-enables the controls so the window stays usable after an offline abort.
                DisableControls = false;
                return;
            }

            DisableControls = true;
            IsRefreshing = false;

            // Saving the selection here lets the next FetchViewModel constructor restore it.
            FetchDataParam.rigId = SelectedRig;
            FetchDataParam.jobNo = SelectedJob;
            FetchDataParam.clientId = SelectedClient;

            _fetchDataParam.Clear();
            _fetchDataParam.Add();

            if (resumeFromIncompleteSession && incompleteSession != null)
            {
                int resumeStepIndex = FetchStepHelper.GetResumeStepIndex(incompleteSession);
                FetchStep resumeStep = FetchStepHelper.Normalize(resumeStepIndex);

                // The resume fields are set after this reset so that the reset cannot wipe them.
                FetchDataParam.ResetFetchResumeState();

                FetchDataParam.fetchSessionId = incompleteSession.Id;
                FetchDataParam.resumeFetchFromStep = true;
                FetchDataParam.resumeFetchStepIndex = (int)resumeStep;
                // AskUserToResumeFetch set this flag true while prompting; it is cleared once a
                // fetch actually starts.
                FetchDataParam.hasIncompleteFetchSession = false;

                // Page-level resume applies only when the resume step is InspectionItems and at
                // least one page was saved. For example, LastSuccessfulPage 4 with TotalPages 10
                // gives start page 5.
                if (resumeStep == FetchStep.InspectionItems && incompleteSession.LastSuccessfulPage > 0)
                {
                    FetchDataParam.resumeInspectionItemsFetch = true;
                    FetchDataParam.resumeInspectionItemsLastSuccessfulPage = incompleteSession.LastSuccessfulPage;
                    FetchDataParam.resumeInspectionItemsStartPage = incompleteSession.LastSuccessfulPage + 1;
                    FetchDataParam.resumeInspectionItemsTotalPages = incompleteSession.TotalPages;
                }

                // Marks the stored session as resuming from the normalized step, with a note
                // naming that step.
                _fetchSessionDAL.ResumeFromStep(
                    incompleteSession.Id,
                    resumeStep,
                    "Fetch will resume from " + FetchStepHelper.GetDisplayName(resumeStep)
                );
            }
            else
            {
                FetchDataParam.ResetFetchResumeState();
                // The new session's ID becomes the fetchSessionId for this run.
                FetchDataParam.fetchSessionId = _fetchSessionDAL.StartSession(
                    SelectedClient,
                    SelectedRig,
                    SelectedJob,
                    "Fetch started from Fetch window"
                );

                FetchDataParam.hasIncompleteFetchSession = false;
            }

            dataProcessor = new DataProcessor();
            dataProcessor.OnCompleted += OnCompleted;
            dataProcessor.OnCancelled += OnCancelled;
            dataProcessor.FetchData();
        }

        /// <summary>
        /// Returns true when online. Otherwise it shows an explanation and returns false, and every
        /// caller then stops.
        /// </summary>
        private bool EnsureInternetAvailableForFetch()
        {
            if (InternetChecker.CheckForInternetConnection())
                return true;

            frmMessageBox box = new frmMessageBox()
            {
                Message = "Internet connection is not available. Fetch requires an active internet connection because it downloads the latest data from the server. Please connect to the internet and try again. You can continue working offline with the data already available on this device.",
                BoxTitle = "Inspection Management System [Ver:6.9.0]",
                SubmitText = "Ok",
                CancelText = ""
            };
            box.ShowDialog();

            return false;
        }

        /// <summary>
        /// Each pending count is total minus synced. For example, 10 items with 7 synced plus 2
        /// pictures with 2 synced gives a total of 3, which blocks the fetch. The message stays
        /// empty when this returns false.
        /// </summary>
        private bool HasUnsyncedLocalData(out string message)
        {
            message = string.Empty;

            DORVERIX.Entities.SyncDetail syncInfo = CommonMethods.GetSyncInfo();

            int pendingItems = syncInfo.TotalItems - syncInfo.SyncedItems;
            int pendingItemPictures = syncInfo.TotalItemPictures - syncInfo.SyncedItemPictures;
            int pendingCorrectiveActions = syncInfo.TotalCorrectiveActions - syncInfo.SyncedCorrectiveActions;
            int pendingCorrectiveActionPictures = syncInfo.TotalCorrectiveActionPictures - syncInfo.SyncedCorrectiveActionPictures;

            int pendingTotal =
                pendingItems +
                pendingItemPictures +
                pendingCorrectiveActions +
                pendingCorrectiveActionPictures;

            if (pendingTotal <= 0)
                return false;

            message =
                "Refetch cannot continue because there is still local data waiting to sync." + Environment.NewLine + Environment.NewLine +
                "Pending records summary:" + Environment.NewLine +
                "Inspection / Daily Meeting records: " + pendingItems.ToString() + Environment.NewLine +
                "Inspection / Daily Meeting pictures: " + pendingItemPictures.ToString() + Environment.NewLine +
                "Corrective actions: " + pendingCorrectiveActions.ToString() + Environment.NewLine +
                "Corrective action pictures: " + pendingCorrectiveActionPictures.ToString() + Environment.NewLine + Environment.NewLine +
                "Please sync pending data first, then try Fetch again.";

            return true;
        }

        /// <summary>
        /// Builds a summary of the unfinished session and returns true for Resume Fetch or false
        /// for Start Clean.
        /// </summary>
        private bool AskUserToResumeFetch(FetchSession incompleteSession)
        {
            if (incompleteSession == null)
                return false;

            // Set before the prompt whatever the answer; FetchData clears it once a fetch starts.
            FetchDataParam.hasIncompleteFetchSession = true;

            int resumeStepIndex = FetchStepHelper.GetResumeStepIndex(incompleteSession);
            FetchStep resumeStep = FetchStepHelper.Normalize(resumeStepIndex);
            string resumeStepName = FetchStepHelper.GetDisplayName(resumeStep);

            string message =
                "Previous fetch did not complete properly." + Environment.NewLine + Environment.NewLine +
                "Status: " + incompleteSession.Status + Environment.NewLine +
                "Last stage: " + incompleteSession.CurrentStage + Environment.NewLine +
                "Resume from step: " + resumeStepName + Environment.NewLine +
                "Last updated: " + incompleteSession.UpdatedOn;

            if (!string.IsNullOrWhiteSpace(incompleteSession.ErrorMessage))
            {
                message += Environment.NewLine + "Error: " + incompleteSession.ErrorMessage;
            }

            message += Environment.NewLine + Environment.NewLine +
                       "If you resume, the app will not clear all local tables.";

            // Mirrors the page-resume condition in FetchData, so the page shown here (for example
            // 5 after LastSuccessfulPage 4) matches where the resume starts.
            if (resumeStep == FetchStep.InspectionItems && incompleteSession.LastSuccessfulPage > 0)
            {
                message += Environment.NewLine +
                           "Inspection Items will continue from page " + (incompleteSession.LastSuccessfulPage + 1).ToString() + "." + Environment.NewLine +
                           "Before saving a resumed page, the app will remove any existing rows for that page to avoid duplicates.";
            }
            else
            {
                message += Environment.NewLine +
                           "It will clear only the data related to the resume step, fetch that step again, and then continue the remaining steps.";
            }

            message += Environment.NewLine + Environment.NewLine +
                       "Do you want to resume the fetch process?";

            frmMessageBox box = new frmMessageBox()
            {
                BoxTitle = "Inspection Management System [Ver:6.9.0]",
                Message = message,
                SubmitText = "Resume Fetch",
                CancelText = "Start Clean"
            };

            box.ShowDialog();

            return box.OkClicked;
        }

        /// <summary>
        /// Dispatcher.Invoke runs the update on the UI thread, whichever thread raises the event.
        /// </summary>
        private void OnCancelled(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                DisableControls = false;
            });
        }
        /// <summary>
        /// Shows the result owned by the first open frmFetchData window, or by no window if there
        /// is none. After the box closes it raises the matching completed event, and it closes that
        /// window only when OK was clicked.
        /// </summary>
        private void OnCompleted(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                frmFetchMessageBox frm = new frmFetchMessageBox()
                {
                    Owner = Application.Current.Windows.OfType<frmFetchData>().FirstOrDefault(),
                    BoxTitle = "Inspection Management System [Ver:6.9.0]",

                    Message = IsRefreshing ? "Clients, Rigs and Jobs populated successfully in the dropdowns." : "Selected job data fetched successfully.",
                    SubmitText = "OK"
                };
                frm.ShowDialog();
                if (IsRefreshing) OnRefreshCompleted?.Invoke(null, null);
                else OnFetchCompleted?.Invoke(null, null);

                if (frm.OkClicked)
                {
                    frm.Owner?.Close();
                }
            });
        }
    }

}
