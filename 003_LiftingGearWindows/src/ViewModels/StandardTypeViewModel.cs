/*
 * Backs a list of standard types and its add/edit dialog, with one instance serving as DataContext
 * for both so they share CurrentModel. LoadData reads every standard type from the local store,
 * sorted by name, and the Keyword setter rebuilds the visible collection from that full list. Save
 * checks the name, then runs SaveStandardType on a worker task. Its result code picks the message
 * shown, then the list is reloaded and OnCompleted is raised.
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
using System.Windows.Input;

namespace LiftingGear_Windows.ViewModels
{
    /// <summary>
    /// Lists standard types and adds or edits them in frmAddUpdateStandardType, which closes
    /// itself on OnCompleted. Each save is written locally first and then pushed to the server at
    /// once; what does not reach the server is sent by the next sync.
    /// </summary>
    public class StandardTypeViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds only the rows that match Keyword, while ItemsList keeps all of them.
        /// </summary>
        private ObservableCollection<StandardTypeModel> _itemsCollection;
        private StandardTypeModel _currentModel;
        /// <summary>
        /// Starts null, which the filter treats as an empty keyword, so the first LoadData shows
        /// every row.
        /// </summary>
        private string _keyword;

        #region PROPERTIES
        /// <summary>
        /// Full list; keyword filtering always starts from it.
        /// </summary>
        public List<StandardTypeModel> ItemsList { get; set; }
        public ObservableCollection<StandardTypeModel> ItemsCollection { get => _itemsCollection; set => SetProperty(ref _itemsCollection, value); }
        public StandardTypeModel CurrentModel { get => _currentModel; set => SetProperty(ref _currentModel, value); }
        #endregion

        #region COMMANDS
        public ICommand AddCommand { get; private set; }

        public ICommand EditCommand { get; set; }

        public ICommand SaveCommand { get; set; }

        public ICommand BackCommand { get; set; }
        #endregion

        #region EVENTS
        /// <summary>
        /// Raised from the worker task after a successful save, with true as sender, so handlers
        /// that touch UI elements have to go through the dispatcher.
        /// </summary>
        public event EventHandler OnCompleted;
        public event EventHandler OnBackPressed;
        #endregion

        #region CONSTRUCTOR
        public StandardTypeViewModel()
        {
            AddCommand = new RelayCommand(ExecuteAddCommand);
            EditCommand = new RelayCommand(ExecuteEditCommand);
            SaveCommand = new RelayCommand(ExecuteSaveCommand);
            BackCommand = new RelayCommand(ExecuteBackCommand);

            CurrentModel = new StandardTypeModel();

            // Must exist before LoadData runs, because the Keyword setter that LoadData triggers
            // clears this collection.
            ItemsCollection = new ObservableCollection<StandardTypeModel>();
            LoadData();
        }
        #endregion

        #region PRIVATE REGION
        private void LoadData()
        {
            ItemsList = new StandardType().Get().OrderBy(x => x.StandardName).ToList();
            // Reassigning the current keyword reruns the filter on the freshly read list, since
            // the filtering runs in the setter even when SetProperty sees no change.
            Keyword = _keyword;
        }

        private void ExecuteEditCommand(object obj)
        {
            // The clicked row itself becomes CurrentModel, so the form edits the listed instance
            // directly.
            CurrentModel = (StandardTypeModel)obj;

            frmAddUpdateStandardType form = new frmAddUpdateStandardType();
            form.DataContext = this;
            form.ShowDialog();
        }

        private void ExecuteAddCommand(object obj)
        {
            // A fresh model has Id 0, which SaveStandardType takes as a new row.
            CurrentModel = new StandardTypeModel();

            frmAddUpdateStandardType form = new frmAddUpdateStandardType();
            form.DataContext = this;
            form.ShowDialog();
        }

        /// <summary>
        /// The name is required. A new standard type takes the next free StandardID until the
        /// server gives it its own.
        /// </summary>
        private void ExecuteSaveCommand(object obj)
        {
            // Null, empty or whitespace-only names stop here, and nothing is written.
            if (string.IsNullOrWhiteSpace(CurrentModel.StandardName))
            {
                new frmMessageBox { Message = "Please Enter Standard Type Name", BoxTitle = "Inspection Management System", SubmitText = "Ok", CancelText = "Cancel" }.ShowDialog();
                return;
            }

            frmSyncProgress progressBar = new frmSyncProgress();
            // Shown non-modally so the save can run on the task below while it is up.
            progressBar.Show();

            Task.Factory.StartNew(() =>
            {
                // Reads CurrentModel when the task runs, off the UI thread.
                int result = SaveStandardType(CurrentModel);
                if (result > 0)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();

                        new frmMessageBox
                        {
                            // The result adds the local and server counts. A local write of 1 plus
                            // a server count of 1 gives 2 and the synced text, while a failed
                            // upload leaves 1 and the offline text.
                            Message = result >= 2 ? "Standard Type Saved and Synced Successfully" : "The Record saved offline. Internet is not available now, it will sync only once there is active internet connection.",
                            BoxTitle = "Inspection Management System",
                            SubmitText = result >= 2 ? "Ok" : "Ok, Got It",
                            CancelText = "Cancel"
                        }.ShowDialog();

                        // Runs inside the dispatcher call because it refills the bound collection.
                        LoadData();
                    });

                    // Dispatcher.Invoke is synchronous, so this runs only after the message box
                    // has been closed and the list reloaded.
                    CurrentModel = new StandardTypeModel();
                    OnCompleted?.Invoke(true, null);
                }
                else
                {
                    // On failure CurrentModel is kept and OnCompleted is not raised, so the form
                    // stays open with its input.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();

                        new frmMessageBox
                        {
                            Message = "Standard Type Not Saved Properly. Try Again Later",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok",
                            CancelText = "Cancel"
                        }.ShowDialog();
                    });
                }
            });
        }

        /// <summary>
        /// Writes the standard type locally and sends it to the server. Returns 0 when the local
        /// write failed, 1 when it is kept for the next sync, 2 or more when the server took it.
        /// </summary>
        public int SaveStandardType(StandardTypeModel model)
        {
            // Id 0 means the row has never been stored locally.
            if (model.Id == 0)
            {
                model.IsNew = true;
                // For example, when 12 is the highest stored StandardID, the new row gets 13.
                model.StandardID = new StandardType().GetMaxStandardTypeID() + 1;
            }
            int result = new StandardType().InsertUpdate(model);
            if (result > 0)
            {
                // The server call is made only after a successful local write, so a local failure
                // returns its 0 unchanged.
                var req = CommonMethods.CopyTo<ApiManager.Requests.StandardTypeRequestModel>(model);
                result += new StandardType().Sync(new List<ApiManager.Requests.StandardTypeRequestModel>() { req });
            }
            return result;
        }

        /// <summary>
        /// Case-insensitive match on the name. An empty keyword shows every row.
        /// </summary>
        public string Keyword
        {
            get => _keyword;
            set
            {
                SetProperty(ref _keyword, value);

                // Null counts as empty, and both sides are lowered so that "load" matches "Proof
                // Load Test".
                string word = (value ?? string.Empty).ToLower();
                List<StandardTypeModel> filteredItems = ItemsList
                    .Where(x =>
                    (x.StandardName ?? string.Empty).ToLower().Contains(word)).ToList();

                // The collection is cleared and refilled in place rather than replaced, so the
                // instance bound to the view stays the same.
                ItemsCollection.Clear();
                foreach (var item in filteredItems)
                {
                    ItemsCollection.Add(item);
                }
            }
        }

        private void ExecuteBackCommand(object obj)
        {
            // Raised with a null sender and null arguments.
            OnBackPressed?.Invoke(null, null);
        }
        #endregion
    }
}
