using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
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
    /// Lists standards and adds or edits them in frmAddUpdateStandards. The inspection screens open
    /// the same form with a view model made for one item type and close it on OnCompleted. Each
    /// save is written locally first and then pushed to the server at once; what does not reach
    /// the server is sent by the next sync.
    /// </summary>
    public class StandardsViewModel : BaseViewModel
    {
        private ObservableCollection<StandardDataModel> _itemsCollection;
        private StandardModel _currentModel;
        private string _keyword;

        #region PROPERTIES
        /// <summary>
        /// Full list; keyword filtering always starts from it.
        /// </summary>
        public List<StandardDataModel> ItemsList { get; set; }
        public ObservableCollection<StandardDataModel> ItemsCollection { get => _itemsCollection; set => SetProperty(ref _itemsCollection, value); }
        public StandardModel CurrentModel { get => _currentModel; set => SetProperty(ref _currentModel, value); }
        public List<StandardTypeModel> StandardTypes { get; set; }
        public List<ItemTypeModel> ItemTypes { get; set; }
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
        /// Set only when the list opens the form; the inspection screens close their own.
        /// </summary>
        private frmAddUpdateStandards AddEditForm;

        /// <summary>
        /// A given item type is preselected for the new standard.
        /// </summary>
        public StandardsViewModel(ItemTypeModel itemType = null)
        {
            AddCommand = new RelayCommand(ExecuteAddCommand);
            EditCommand = new RelayCommand(ExecuteEditCommand);
            SaveCommand = new RelayCommand(ExecuteSaveCommand);
            BackCommand = new RelayCommand(ExecuteBackCommand);

            StandardTypes = new StandardType().Get();
            ItemTypes = new ItemType().Get(null).OrderBy(x => x.Name).ToList();
            CurrentModel = new StandardModel { ItemtypeID = itemType?.ItemTypeID ?? 0 };

            ItemsCollection = new ObservableCollection<StandardDataModel>();
            LoadData();
        }
        #endregion

        #region PRIVATE REGION
        private void LoadData()
        {
            ItemsList = new Standards().Get().OrderBy(x => x.Name).Select(x => new StandardDataModel
            {
                Standard = x,
                StandardType = StandardTypes.FirstOrDefault(t => t.StandardID == x.Standardtypeid),
                ItemType = ItemTypes.FirstOrDefault(t => t.ItemTypeID == x.ItemtypeID)
            }).ToList();
            Keyword = _keyword;
        }

        private void ExecuteEditCommand(object obj)
        {
            CurrentModel = ((StandardDataModel)obj).Standard;

            AddEditForm = new frmAddUpdateStandards();
            AddEditForm.DataContext = this;
            AddEditForm.ShowDialog();
        }

        private void ExecuteAddCommand(object obj)
        {
            CurrentModel = new StandardModel();

            AddEditForm = new frmAddUpdateStandards();
            AddEditForm.DataContext = this;
            AddEditForm.ShowDialog();
        }

        /// <summary>
        /// Name and standard type are required; the item type is optional, as the inspection
        /// screens may have none. A new standard takes the next free StandardID until the server
        /// gives it its own.
        /// </summary>
        private void ExecuteSaveCommand(object obj)
        {
            if (string.IsNullOrWhiteSpace(CurrentModel.Name))
            {
                new frmMessageBox { Message = "Please Enter Standard Name", BoxTitle = "Inspection Management System", SubmitText = "Ok", CancelText = "Cancel" }.ShowDialog();
                return;
            }
            else if (CurrentModel.Standardtypeid <= 0)
            {
                new frmMessageBox { Message = "Please Select Standard Type", BoxTitle = "Inspection Management System", SubmitText = "Ok", CancelText = "Cancel" }.ShowDialog();
                return;
            }
            else if (CurrentModel.Id == 0 && new Standards().CheckIfStandardsExists(CurrentModel.Name, CurrentModel.ItemtypeID))
            {
                new frmMessageBox { Message = "Standard is already exist against this item type", BoxTitle = "Inspection Management System", SubmitText = "Ok", CancelText = "Cancel" }.ShowDialog();
                return;
            }

            frmSyncProgress progressBar = new frmSyncProgress();
            progressBar.Show();

            Task.Factory.StartNew(() =>
            {
                int result = SaveStandard(CurrentModel);
                if (result > 0)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();

                        new frmMessageBox
                        {
                            Message = result >= 2 ? "Standard Saved and Synced Successfully" : "The Record saved offline. Internet is not available now, it will sync only once there is active internet connection.",
                            BoxTitle = "Inspection Management System",
                            SubmitText = result >= 2 ? "Ok" : "Ok, Got It",
                            CancelText = "Cancel"
                        }.ShowDialog();

                        AddEditForm?.Close();
                        LoadData();
                    });

                    CurrentModel = new StandardModel();
                    OnCompleted?.Invoke(true, null);
                }
                else
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();

                        new frmMessageBox
                        {
                            Message = "Standard Not Saved Properly. Try Again Later",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok",
                            CancelText = "Cancel"
                        }.ShowDialog();
                    });
                }
            });
        }

        /// <summary>
        /// Writes the standard locally and sends it to the server. Returns 0 when the local write
        /// failed, 1 when it is kept for the next sync, 2 or more when the server took it.
        /// </summary>
        public int SaveStandard(StandardModel model)
        {
            if (model.Id == 0)
            {
                model.IsNew = true;
                model.StandardID = new Standards().GetMaxStandardID() + 1;
            }
            int result = new Standards().InsertUpdate(model);
            if (result > 0)
            {
                var req = CommonMethods.CopyTo<ApiManager.Requests.StandardRequestModel>(model);
                result += new Standards().Sync(new List<ApiManager.Requests.StandardRequestModel>() { req });
            }
            return result;
        }

        /// <summary>
        /// Case-insensitive match on the standard, its type or its item type. An empty keyword
        /// shows every row.
        /// </summary>
        public string Keyword
        {
            get => _keyword;
            set
            {
                SetProperty(ref _keyword, value);

                string word = (value ?? string.Empty).ToLower();
                List<StandardDataModel> filteredItems = ItemsList
                    .Where(x =>
                    (x.Standard.Name ?? string.Empty).ToLower().Contains(word) ||
                    (x.StandardType?.StandardName ?? string.Empty).ToLower().Contains(word) ||
                    (x.ItemType?.Name ?? string.Empty).ToLower().Contains(word)
                    ).ToList();

                ItemsCollection.Clear();
                foreach (var item in filteredItems)
                {
                    ItemsCollection.Add(item);
                }
            }
        }

        private void ExecuteBackCommand(object obj)
        {
            OnBackPressed?.Invoke(null, null);
        }
        #endregion
    }
}
