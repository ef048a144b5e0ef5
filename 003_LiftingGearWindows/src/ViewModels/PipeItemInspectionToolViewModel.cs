/*
 * Lists pipe inspection tools from local storage, filters them by model or name, and adds or edits
 * one tool in a modal form. ItemsList holds every loaded tool, and ItemsCollection holds the
 * filtered subset that is shown. The add/edit form binds to CurrentModel through its DataContext.
 * Saving runs on a background task: it writes locally, tries to sync that one tool, and chooses a
 * message from the summed result. A tool whose id is not yet in the list is then added to both
 * lists.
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
    public class PipeItemInspectionToolViewModel : BaseViewModel
    {
        #region FIELDS
        /// <summary>
        /// Bound collection of rows shown, always drawn from ItemsList.
        /// </summary>
        private ObservableCollection<PipeInspectionToolModel> _itemsCollection;
        private PipeInspectionToolModel _currentModel;
        private string _keyword;
        #endregion
        #region PROPERTIES
        /// <summary>
        /// Full list of tools. The constructor sets it to an empty list first and then replaces it
        /// with the stored tools.
        /// </summary>
        public List<PipeInspectionToolModel> ItemsList { get; set; }
        public ObservableCollection<PipeInspectionToolModel> ItemsCollection { get => _itemsCollection; set => SetProperty(ref _itemsCollection, value); }
        /// <summary>
        /// The tool being edited. On edit it is the list's own instance, so changes appear in the
        /// list before saving.
        /// </summary>
        public PipeInspectionToolModel CurrentModel { get => _currentModel; set => SetProperty(ref _currentModel, value); }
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
        /// Recreated on each add or edit and kept here so the save task can close it.
        /// </summary>
        private frmAddEditPipeItemInspectionTool AddEditForm = new frmAddEditPipeItemInspectionTool();
        public PipeItemInspectionToolViewModel()
        {
            ItemsList = new List<PipeInspectionToolModel>();
            ItemsCollection = new ObservableCollection<PipeInspectionToolModel>();
            // Starts with a blank tool, so the form has a non-null model before any add or edit.
            CurrentModel = new PipeInspectionToolModel();

            AddCommand = new RelayCommand(ExecuteAddCommand);
            EditCommand = new RelayCommand(ExecuteEditCommand);
            SaveCommand = new RelayCommand(ExecuteSaveCommand);
            BackCommand = new RelayCommand(ExecuteBackCommand);

            // Passing null to Get loads every stored tool.
            ItemsList = new PipeInspectionTool().Get(null);

            foreach (var item in ItemsList)
            {
                ItemsCollection.Add(item);
            }
        }
        #endregion

        #region PRIVATE REGION
        private void ExecuteEditCommand(object obj)
        {
            // The selected row's instance is edited directly, not a copy.
            CurrentModel = (PipeInspectionToolModel)obj;

            AddEditForm = new frmAddEditPipeItemInspectionTool();
            AddEditForm.DataContext = this;
            AddEditForm.ShowDialog();
        }

        private void ExecuteAddCommand(object obj)
        {
            CurrentModel = new PipeInspectionToolModel();

            AddEditForm = new frmAddEditPipeItemInspectionTool();
            AddEditForm.DataContext = this;
            AddEditForm.ShowDialog();
        }

        /// <summary>
        /// The progress window opens on the UI thread, and the save runs on a task that reaches
        /// back through Dispatcher.Invoke. A positive local save result plus the sync count decides
        /// the message. For example, 1 plus 1 means saved and synced, and 1 plus 0 means saved
        /// offline only.
        /// </summary>
        private void ExecuteSaveCommand(object obj)
        {
            frmSyncProgress progressBar = new frmSyncProgress();
            progressBar.Show();

            Task.Factory.StartNew(() =>
            {
                int result = new PipeInspectionTool().InsertUpdate(CurrentModel);
                if (result > 0)
                {
                    var req = CommonMethods.CopyTo<ApiManager.Requests.PipeInspectionToolRequest>(CurrentModel);
                    // The request's SyncId is the model's Id as read after InsertUpdate.
                    req.SyncId = CurrentModel.Id;

                    result += new PipeInspectionTool().Sync(new List<ApiManager.Requests.PipeInspectionToolRequest>() { req });
                    if (result >= 2)
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();

                            new frmMessageBox
                            {
                                Message = "Pipe Inspection Tool Saved and Synced Successfully",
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

                    // Runs only after the message box closes, because the previous Invoke waits on
                    // its dialog.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        // A local id not yet in the full list means this is a new tool.
                        // It is re-read by its local id and added to the lists. Edits are already
                        // shown through the same instance.
                        if (!ItemsList.Any(x => x.Id == CurrentModel.Id))
                        {
                            // The stored copy is re-read by id and added, not CurrentModel itself.
                            var savedItem = new PipeInspectionTool().Get(new PipeInspectionToolModel { Id = CurrentModel.Id }).FirstOrDefault();
                            ItemsList.Add(savedItem);
                            ItemsCollection.Add(savedItem);
                        }
                    });

                    // Reset so a later add starts from a blank tool. Here it is assigned from the
                    // background task.
                    CurrentModel = new PipeInspectionToolModel();
                }
                else
                {
                    // A failed local save skips syncing and leaves CurrentModel as entered.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();

                        new frmMessageBox
                        {
                            Message = "Pipe Inspection Tool Not Saved Properly. Try Again Later",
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

                // Case-insensitive match on model or name only, always filtered from the full list
                // loaded at start; a field left empty matches only an empty keyword.
                List<PipeInspectionToolModel> filteredItems = ItemsList
                    .Where(x => (x.Model ?? "").ToLower().Contains(value.ToLower()) || (x.Name ?? "").ToLower().Contains(value.ToLower()))
                    .ToList();

                // Cleared and refilled in place, so the bound collection instance stays the same.
                // For example, keyword "abc" keeps a tool named "ABC Gauge".
                ItemsCollection.Clear();
                foreach (var item in filteredItems)
                {
                    ItemsCollection.Add(item);
                }
            }
        }


        private void ExecuteBackCommand(object obj)
        {
            // Only raises OnBackPressed, and subscribers handle navigation.
            OnBackPressed?.Invoke(null, null);
        }
        #endregion
    }
}
