/*
 * Drives a form for entering an NDT asset. It creates a blank model tied to the current job
 * number, loads equipment types from SQLite sorted by name, and exposes a save command. Choosing
 * an equipment type copies its id into the model straight away. Saving checks asset name,
 * equipment type and serial number in that order, then rejects a serial number used by another
 * record. It then fills in the category fields, writes and syncs the record, and raises the
 * completion event.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.ViewModels
{
    public class AssetInventoryViewModel : BaseViewModel
    {
        private AssetInventoryModel _currentModel;
        private RAEquipTypeModel _selectedEquipmentType;
        private List<RAEquipTypeModel> _equipmentTypes;

        public AssetInventoryModel CurrentModel
        {
            get => _currentModel;
            set => SetProperty(ref _currentModel, value);
        }

        public List<RAEquipTypeModel> EquipmentTypes
        {
            get => _equipmentTypes;
            set => SetProperty(ref _equipmentTypes, value);
        }

        public RAEquipTypeModel SelectedEquipmentType
        {
            get => _selectedEquipmentType;
            set
            {
                // CurrentModel must already exist here, because a non-null value is written into
                // it. Clearing the selection to null leaves the previously copied id in the model.
                SetProperty(ref _selectedEquipmentType, value);
                if (value != null)
                    CurrentModel.RAEquipTypeId = value.RAEquipTypeId;
            }
        }

        public string CategoryDisplay => "NDT"; // Fixed

        public ICommand SaveCommand { get; }

        public event EventHandler OnCompleted;

        public AssetInventoryViewModel()
        {
            // The model is built before LoadEquipmentTypes and before any selection can happen, so
            // the SelectedEquipmentType setter always has a model to write into.
            CurrentModel = new AssetInventoryModel
            {
                Category = "NDT",
                IsNew = true,
                JobNo = FetchDataParam.jobNo
            };

            LoadEquipmentTypes();
            SaveCommand = new RelayCommand(ExecuteSave);
        }

        /// <summary>
        /// If EquipmentTypes has no case-insensitive name match, FirstOrDefault returns null, and
        /// the selection is cleared to null.
        /// </summary>
        public void PreSelectEquipmentType(string name)
        {
            if (EquipmentTypes == null) return;
            SelectedEquipmentType = EquipmentTypes
                .FirstOrDefault(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        private void LoadEquipmentTypes()
        {
            var list = SQLite.GetAll<RAEquipTypeModel>("RAEquipType")
                     .OrderBy(x => x.Name)
                     .ToList();
            EquipmentTypes = list;
        }

        private void ExecuteSave(object obj)
        {
            // Only the first failing check shows a message; each check returns before later checks
            // or any database access.
            if (string.IsNullOrWhiteSpace(CurrentModel.AssetName))
            {
                new frmMessageBox
                {
                    Message = "Please enter an Asset Name.",
                    Title = "Validation",
                    SubmitText = "OK", CancelText = ""
                }.ShowDialog();
                return;
            }
            if (SelectedEquipmentType == null)
            {
                new frmMessageBox
                {
                    Message = "Please select an Equipment Type.",
                    Title = "Validation",
                    SubmitText = "OK", CancelText = ""
                }.ShowDialog();
                return;
            }
            if (string.IsNullOrWhiteSpace(CurrentModel.SerialNumber))
            {
                new frmMessageBox
                {
                    Message = "Please enter Serial Number.",
                    Title = "Validation",
                    SubmitText = "OK", CancelText = ""
                }.ShowDialog();
                return;
            }

            // Check serial uniqueness
            var existing = SQLite.GetAll<AssetInventoryModel>("AssetInventory")
                               .FirstOrDefault(x => x.SerialNumber.Equals(CurrentModel.SerialNumber, StringComparison.OrdinalIgnoreCase)
                                                   && x.Id != CurrentModel.Id);
            // The query skips the record whose Id equals the current one, so saving an existing
            // record again does not count its own serial as a duplicate; for example, "ab12"
            // matches a stored "AB12" on another Id.
            if (existing != null)
            {
                new frmMessageBox
                {
                    Message = "This Serial Number already exists.",
                    Title = "Duplicate Serial Number",
                    SubmitText = "OK", CancelText = ""
                }.ShowDialog();
                return;
            }

            // Assign fixed values
            var cat = SQLite.GetAll<RACategoryModel>("RACategory")
                           .FirstOrDefault(x => x.Name.Equals("NDT", StringComparison.OrdinalIgnoreCase));
            // When no category row is named NDT, RACategoryId keeps whatever value it had, while
            // the text Category is still forced to NDT.
            if (cat != null)
                CurrentModel.RACategoryId = cat.RACategoryId;
            CurrentModel.Category = "NDT";

            // This copies the id again from the current selection, so the saved id matches what is
            // selected even if the model's id was changed elsewhere.
            CurrentModel.RAEquipTypeId = SelectedEquipmentType.RAEquipTypeId;

            var dal = new AssetInventoryDAL();
            var result = dal.InsertUpdate(CurrentModel);
            // A result of zero or less skips both the sync and the OnCompleted event and shows the
            // error instead.
            if (result >= 1)
            {
                dal.Sync(new List<AssetInventoryModel> { CurrentModel });
                // Listeners receive the saved model as the sender, not this view model.
                OnCompleted?.Invoke(CurrentModel, EventArgs.Empty);
            }
            else
            {
                new frmMessageBox
                {
                    Message = "Asset could not be saved. Please check the log file.",
                    Title = "Error",
                    SubmitText = "OK", CancelText = ""
                }.ShowDialog();
            }
        }
    }
}
