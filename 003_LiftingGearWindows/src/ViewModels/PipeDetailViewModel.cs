/*
 * Lists pipe detail records from local storage, filters them by keyword, and adds or edits one
 * record in a modal form. ItemsList holds every loaded record, and ItemsCollection holds the
 * filtered subset that is shown. The add/edit form binds to CurrentModel, because its DataContext
 * is this view model. Saving runs on a background task: it writes the record locally and then
 * tries to sync that one record. The summed result picks the message, and a new record is appended
 * to both lists.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LiftingGear_Windows.ViewModels
{
    public class PipeDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Bound collection of the rows shown. It is always a subset of ItemsList.
        /// </summary>
        private ObservableCollection<PipeDetailModel> _itemsCollection;
        private PipeDetailModel _currentModel;
        private string _keyword;

        #region PROPERTIES
        /// <summary>
        /// The full list, loaded once in the constructor. Keyword filtering always starts from it,
        /// so clearing the keyword brings every row back.
        /// </summary>
        public List<PipeDetailModel> ItemsList { get; set; }
        public ObservableCollection<PipeDetailModel> ItemsCollection { get => _itemsCollection; set => SetProperty(ref _itemsCollection, value); }
        /// <summary>
        /// The record being edited. On edit it is the list's own instance, so changes show in the
        /// list even before saving.
        /// </summary>
        public PipeDetailModel CurrentModel { get => _currentModel; set => SetProperty(ref _currentModel, value); }
        #endregion

        #region COMMANDS
        public ICommand AddCommand { get; private set; }

        public ICommand EditCommand { get; set; }

        public ICommand SaveCommand { get; set; }

        public ICommand BackCommand { get; set; }
        #endregion

        #region EVENTS
        public event EventHandler OnCompleted;
        public event EventHandler OnBackPressed;
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// A new form is created on each add or edit. It is kept in this field so the save task can
        /// close it.
        /// </summary>
        private frmAddEditPipeDetail AddEditForm = new frmAddEditPipeDetail();
        public PipeDetailViewModel()
        {
            AddCommand = new RelayCommand(ExecuteAddCommand);
            EditCommand = new RelayCommand(ExecuteEditCommand);
            SaveCommand = new RelayCommand(ExecuteSaveCommand);
            BackCommand = new RelayCommand(ExecuteBackCommand);

            ItemsCollection = new ObservableCollection<PipeDetailModel>();
            // Passing null to Get loads every stored record.
            ItemsList = new PipeDetail().Get(null);

            foreach (var item in ItemsList)
            {
                ItemsCollection.Add(item);
            }
        }
        #endregion

        #region PRIVATE REGION
        private void ExecuteEditCommand(object obj)
        {
            // The row's model is cast and edited in place, not copied.
            CurrentModel = (PipeDetailModel)obj;

            AddEditForm = new frmAddEditPipeDetail();
            AddEditForm.DataContext = this;
            AddEditForm.ShowDialog();
        }

        private void ExecuteAddCommand(object obj)
        {
            CurrentModel = new PipeDetailModel();

            AddEditForm = new frmAddEditPipeDetail();
            AddEditForm.DataContext = this;
            AddEditForm.ShowDialog();
        }

        /// <summary>
        /// The progress window is shown on the UI thread while the work runs on a task. Every UI
        /// change goes back through Dispatcher.Invoke. A local save gives a positive result, and
        /// the sync count is added to it. For example, 1 plus 1 shows the success message, and 1
        /// plus 0 shows the offline message.
        /// </summary>
        private void ExecuteSaveCommand(object obj)
        {
            frmSyncProgress progressBar = new frmSyncProgress();
            progressBar.Show();

            Task.Factory.StartNew(() =>
            {
                int result = new PipeDetail().InsertUpdate(CurrentModel);
                if (result > 0)
                {
                    var req = CommonMethods.CopyTo<ApiManager.Requests.PipeDetailRequestModel>(CurrentModel);
                    // Uses the model's Id as it stands after InsertUpdate, so the request carries
                    // the local record id.
                    req.SyncId = CurrentModel.Id;

                    result += new PipeDetail().Sync(new List<ApiManager.Requests.PipeDetailRequestModel>() { req });
                    if (result >= 2)
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();

                            new frmMessageBox
                            {
                                Message = "Pipe Detail Saved and Synced Successfully",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok",
                                CancelText = "Cancel"
                            }.ShowDialog();

                            AddEditForm.Close();
                        });
                    }
                    else
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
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

                    // Runs after the message box is dismissed, because the earlier Invoke blocks
                    // this task until its dialog returns.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        // A model that is not yet in ItemsList is new to the list. It is re-read by
                        // its local id and appended to both lists.
                        // Edited records are already shown through the same object.
                        if (!ItemsList.Contains(CurrentModel))
                        {
                            // Re-read from storage by local id, and the stored copy is added
                            // instead of CurrentModel.
                            PipeDetailModel detail = new PipeDetail().Get(new PipeDetailModel { Id = CurrentModel.Id }).FirstOrDefault();
                            ItemsList.Add(detail);
                            ItemsCollection.Add(detail);
                        }
                    });

                    // Reset so the next add starts blank. OnCompleted is raised from the
                    // background task with true as its sender.
                    CurrentModel = new PipeDetailModel();
                    OnCompleted?.Invoke(true, null);
                }
                else
                {
                    // When the local save fails, no sync is tried and CurrentModel keeps the
                    // entered values.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();

                        new frmMessageBox
                        {
                            Message = "Pipe Detail Not Saved Properly. Try Again Later",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok",
                            CancelText = "Cancel"
                        }.ShowDialog();

                        AddEditForm.Close();
                    });
                }
            });
        }

        public string Keyword
        {
            get => _keyword;
            set
            {
                SetProperty(ref _keyword, value);

                // Case-insensitive substring match across the listed text columns; a column left
                // empty counts as "". An empty keyword matches every row.
                List<PipeDetailModel> filteredItems = ItemsList
                    .Where(x =>
                    (x.PipeOD ?? "").ToLower().Contains(value.ToLower()) ||
                    (x.Grade ?? "").ToLower().Contains(value.ToLower()) ||
                    (x.Range ?? "").ToLower().Contains(value.ToLower()) ||
                    (x.WeightlbOrft ?? "").ToLower().Contains(value.ToLower()) ||
                    (x.NomWallThickness ?? "").ToLower().Contains(value.ToLower()) ||
                    (x.ThreadConnections ?? "").ToLower().Contains(value.ToLower()) ||
                    (x.ToolJointOD ?? "").ToLower().Contains(value.ToLower())
                    ).ToList();

                // The collection is cleared and refilled rather than replaced, so bindings keep
                // the same collection instance. For example, keyword "abc" keeps a row whose Grade
                // is "ABCD".
                ItemsCollection.Clear();
                foreach (var item in filteredItems)
                {
                    ItemsCollection.Add(item);
                }
            }
        }

        private void ExecuteBackCommand(object obj)
        {
            // Only raises OnBackPressed, and navigation is left to subscribers.
            OnBackPressed?.Invoke(null, null);
        }
        #endregion
    }
}
