using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Views;
using System;
using System.Windows.Input;

namespace LiftingGear_Windows.ViewModels
{
    /// <summary>
    /// Adds a suspect area (frmAddNewSuspectAreaPopup). It requires a name not already in use and
    /// saves the area locally; Sync uploads it with the other unsynced suspect areas.
    /// </summary>
    public class SuspectAreaViewModel : BaseViewModel
    {
        #region Properties

        private SuspectAreaModel _currentModel;
        public SuspectAreaModel CurrentModel { get => _currentModel; set => SetProperty(ref _currentModel, value, "CurrentModel"); }

        public ICommand SaveCommand { get; set; }

        public event EventHandler OnCompleted;

        #endregion

        private SuspectedAreas db = new SuspectedAreas();
        public SuspectAreaViewModel()
        {
            CurrentModel = new SuspectAreaModel();

            SaveCommand = new RelayCommand(ExecuteSaveCommand);
        }

        private void ExecuteSaveCommand(object obj)
        {
            if (string.IsNullOrWhiteSpace(CurrentModel.SusAreaName) || db.CheckIfSuspectAreasExists(CurrentModel.SusAreaName))
            {
                frmMessageBox frm = new frmMessageBox()
                {
                    Message = string.IsNullOrWhiteSpace(CurrentModel.SusAreaName) ? "Please Enter Suspect Area Name" : "This Suspect Area already exists, please try another one",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok",
                    CancelText = "Cancel"
                };
                frm.ShowDialog();
                return;
            }

            if (db.InsertUpdate(CurrentModel) < 1)
                return;
            // The saved model is passed as the sender, so listeners can read the new area from it.
            OnCompleted?.Invoke(CurrentModel, null);
        }
    }
}
