using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace LiftingGear_Windows.ViewModels
{
    /// <summary>
    /// Adds an SOP for one item type in frmAddNewSOP; the inspection screen that opens the form
    /// closes it on OnCompleted and reloads its SOP list. The save is written locally first and
    /// then pushed to the server at once; what does not reach the server is sent by the next sync.
    /// </summary>
    public class SOPViewModel : BaseViewModel
    {
        private SOPModel _currentModel;

        #region PROPERTIES
        public SOPModel CurrentModel { get => _currentModel; set => SetProperty(ref _currentModel, value); }
        public ItemTypeModel ItemType { get; set; }
        #endregion

        #region COMMANDS
        public ICommand SaveCommand { get; set; }
        #endregion

        #region EVENTS
        public event EventHandler OnCompleted;
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// The job number is the one the SOPs were fetched for; the SOP itself is kept per item
        /// type.
        /// </summary>
        public SOPViewModel(ItemTypeModel itemType, string jobNo)
        {
            SaveCommand = new RelayCommand(ExecuteSaveCommand);

            ItemType = itemType ?? new ItemTypeModel();
            CurrentModel = new SOPModel { ItemtypeId = ItemType.ItemTypeID };
        }
        #endregion

        #region PRIVATE REGION
        private void ExecuteSaveCommand(object obj)
        {
            if (string.IsNullOrWhiteSpace(CurrentModel.SOP))
            {
                new frmMessageBox { Message = "Please Enter SOP", BoxTitle = "Inspection Management System", SubmitText = "Ok", CancelText = "Cancel" }.ShowDialog();
                return;
            }
            else if (new SOPDAL().IsSOPExists(CurrentModel.SOP))
            {
                new frmMessageBox { Message = "SOP already exists", BoxTitle = "Inspection Management System", SubmitText = "Ok", CancelText = "Cancel" }.ShowDialog();
                return;
            }

            frmSyncProgress progressBar = new frmSyncProgress();
            progressBar.Show();

            Task.Factory.StartNew(() =>
            {
                int result = SaveSOP(CurrentModel);
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    progressBar.Close();

                    new frmMessageBox
                    {
                        Message = result >= 2 ? "SOP Saved and Synced Successfully"
                            : result == 1 ? "The Record saved offline. Internet is not available now, it will sync only once there is active internet connection."
                            : "SOP Not Saved Properly. Try Again Later",
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok",
                        CancelText = "Cancel"
                    }.ShowDialog();
                });

                if (result > 0)
                    OnCompleted?.Invoke(true, null);
            });
        }

        /// <summary>
        /// A new SOP takes the next free SopId until the server gives it its own. The local Id is
        /// only known after the insert, so SyncId is filled from it and written back. Returns 0
        /// when the local write failed, 1 when it is kept for the next sync, 2 when the server
        /// took it.
        /// </summary>
        public int SaveSOP(SOPModel model)
        {
            SOPDAL db = new SOPDAL();
            model.SopId = db.GetMaxSOPID() + 1;
            int result = db.InsertUpdate(model);
            if (result > 0)
            {
                model.SyncId = model.Id.ToString();
                db.InsertUpdate(model);
                result += db.Sync(new List<ApiManager.Requests.SOPAreaRequestModel>() { CommonMethods.CopyTo<ApiManager.Requests.SOPAreaRequestModel>(model) });
            }
            return result;
        }
        #endregion
    }
}
