/*
 * Collects a new inspection unit and saves it. A save needs a non-empty serial number that is not
 * already stored and a selected category, whose ID is copied into the model. After a successful
 * insert, the unit is synced as a one-item list and OnCompleted fires with the saved model as
 * sender; any failure shows a message and stops.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Views;
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Input;

namespace LiftingGear_Windows.ViewModels
{
    public class InspectionUnitViewModel : BaseViewModel
    {

        #region Properties

        private InspectionUnitModel _currentModel;
        private CategoryModel _selectedCategory;


        public CategoryModel SelectedCategory { 
            get => _selectedCategory; 
            set => SetProperty(ref _selectedCategory, value, "SelectedCategory"); 
        }
        public InspectionUnitModel CurrentModel { get => _currentModel; set => SetProperty(ref _currentModel, value, "CurrentModel"); }


        public ICommand SaveCommand { get; set; }

        public event EventHandler OnCompleted;

        #endregion

        /// <summary>
        /// A single data-access instance handles the existence check, the insert and the sync.
        /// </summary>
        private InspectionUnit db = new InspectionUnit();
        public InspectionUnitViewModel()
        {
            // Starts with an empty model, so a save is refused until a serial number is entered.
            CurrentModel = new InspectionUnitModel();

            SaveCommand = new RelayCommand(ExecuteSaveCommand);
        }

        private void ExecuteSaveCommand(object obj)
        {
            if (string.IsNullOrEmpty(CurrentModel.UnitSerialNumber))
            {
                MessageBox.Show("Please Enter Unit Serial Number");
                return;
            }

            // The cheap empty-field check runs first, so the stored-units lookup only runs for a
            // non-empty serial.
            var check = db.CheckIfInspectionUnitExists(CurrentModel.UnitSerialNumber);
            if (check)
            {
                frmMessageBox frm = new frmMessageBox()
                {
                    Message = "This Unit Serial Number is already exist, please try other one",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok",
                    CancelText = "Cancel"
                };
                frm.ShowDialog();
                return;
            }

            // A category must be selected before saving.
            if (SelectedCategory == null)
            {
                MessageBox.Show("Please Select Category");
                return;
            }
            CurrentModel.CategoryId = SelectedCategory.CategoryId;

            // A result below 1, for example 0, is treated as a failed insert, and then no sync or
            // completion event follows.
            var result = db.InsertUpdate(CurrentModel);
            if (result < 1)
            {
                MessageBox.Show("Inspection Unit could not be added at this time. Please Check Log File for more detail");
                return;
            }
            db.Sync(new List<InspectionUnitModel>() { CurrentModel });
            // Subscribers receive the saved model as the sender and null event args.
            OnCompleted?.Invoke(CurrentModel, null);
        }
    }
}
