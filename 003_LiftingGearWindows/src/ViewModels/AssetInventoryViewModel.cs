/*
 * Backs a form for creating an asset inventory record. The constructor builds a new
 * AssetInventoryModel with its category and job number, loads equipment types from the local
 * SQLite RAEquipType table sorted by name, and wires SaveCommand to ExecuteSave. Choosing an
 * equipment type copies its id onto CurrentModel and re-evaluates IsEddyCurrentEquipment, which
 * also depends on the current organization matching a fixed name. Saving validates the name and
 * serial, rejects a serial already used by another record, and resolves the category id. It then
 * clears the probe fields for non-eddy-current equipment, writes through AssetInventoryDAL, and on
 * success syncs the record and raises OnCompleted.
 */
using DORVERIX.Entities;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace LiftingGear_Windows.ViewModels
{
    public class AssetInventoryViewModel : BaseViewModel
    {
        private AssetInventoryModel _currentModel;
        private RAEquipTypeModel _selectedEquipmentType;
        private System.Collections.Generic.List<RAEquipTypeModel> _equipmentTypes;
        private readonly bool _isLifting;
        /// <summary>
        /// When not null, this replaces the Lifting/NDT choice for both the displayed category and
        /// the category name looked up on save.
        /// </summary>
        private readonly string _categoryOverride;

        public bool IsNDT => !_isLifting;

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
                SetProperty(ref _selectedEquipmentType, value);
                // A null selection leaves the model's previous RAEquipTypeId in place. The
                // explicit notification is needed because IsEddyCurrentEquipment is computed and
                // has no setter of its own to raise it.
                if (value != null) CurrentModel.RAEquipTypeId = value.RAEquipTypeId;
                OnPropertyChanged(nameof(IsEddyCurrentEquipment));
            }
        }

        public bool IsEddyCurrentEquipment
        {
            get
            {
                // This is true only when the organization check passes and the selected type's
                // name equals "Eddy Current" ignoring case. ExecuteSave uses it to decide whether
                // the probe fields are kept.
                return IsK2Client()
                    && SelectedEquipmentType != null
                    && !string.IsNullOrWhiteSpace(SelectedEquipmentType.Name)
                    && string.Equals(SelectedEquipmentType.Name, "Eddy Current", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// A match in any one of the three organization fields is enough, and with no current
        /// organization the result is false.
        /// </summary>
        private static bool IsK2Client()
        {
            var org = Globals.CurrentOrganization;
            if (org == null) return false;
            return EqualsK2(org.Organization)
                || EqualsK2(org.SkyClient)
                || EqualsK2(org.OrganizationName);
        }

        private static bool EqualsK2(string value)
        {
            // The value is trimmed and compared ignoring case, so surrounding spaces or different
            // casing still match.
            return !string.IsNullOrWhiteSpace(value)
                && value.Trim().Equals("CALRELIO Oilfield Services", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// This is the same three-field check as IsK2Client against a different fixed name, and
        /// being public and static it needs no instance.
        /// </summary>
        public static bool IsSolrevexClient()
        {
            var org = Globals.CurrentOrganization;
            if (org == null) return false;
            return EqualsSolrevex(org.Organization)
                || EqualsSolrevex(org.SkyClient)
                || EqualsSolrevex(org.OrganizationName);
        }

        private static bool EqualsSolrevex(string value)
        {
            return !string.IsNullOrWhiteSpace(value)
                && value.Trim().Equals("Calvevik", StringComparison.OrdinalIgnoreCase);
        }

        public string CategoryDisplay => _categoryOverride ?? (_isLifting ? "Lifting" : "NDT");
        public System.Windows.Input.ICommand SaveCommand { get; }

        public event EventHandler OnCompleted;

        public AssetInventoryViewModel(bool isLifting = true, string categoryOverride = null)
        {
            _isLifting = isLifting;
            _categoryOverride = categoryOverride;
            string categoryToUse = _categoryOverride ?? (_isLifting ? "Lifting" : "NDT");
            // CurrentModel is created before LoadEquipmentTypes so that any later equipment type
            // selection has a model to write its id into.
            CurrentModel = new AssetInventoryModel() { Category = categoryToUse, IsNew = true, JobNo = Models.FetchDataParam.jobNo };
            LoadEquipmentTypes();
            SaveCommand = new Classes.RelayCommand(ExecuteSave);
        }

        public void PreSelectEquipmentType(string name)
        {
            if (EquipmentTypes == null) return;
            // If no type matches, SelectedEquipmentType becomes null, which clears the selection
            // but keeps the model's existing RAEquipTypeId.
            SelectedEquipmentType = EquipmentTypes.FirstOrDefault(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        private void LoadEquipmentTypes()
        {
            var db = Zentanor.RennoVo.SQLiteManager.SQLite.GetAll<DORVERIX.Entities.RAEquipTypeModel>("RAEquipType");
            EquipmentTypes = db.OrderBy(x => x.Name).ToList();
        }

        private void ExecuteSave(object obj)
        {
            if (string.IsNullOrWhiteSpace(CurrentModel.AssetName))
            {
                new LiftingGear_Windows.Views.frmMessageBox() { Message = "Please enter an Asset Name.", Title = "Validation", SubmitText = "OK", CancelText="" }.ShowDialog();
                return;
            }

            if (string.IsNullOrWhiteSpace(CurrentModel.SerialNumber))
            {
                new LiftingGear_Windows.Views.frmMessageBox() { Message = "Please enter Serial Number.", Title = "Validation", SubmitText = "OK", CancelText="" }.ShowDialog();
                return;
            }

            // The serial comparison ignores case, and the record with the same Id is excluded so
            // that re-saving an existing asset does not collide with itself. For example, serial
            // "ab12" conflicts with a different record holding "AB12".
            var existingAsset = Zentanor.RennoVo.SQLiteManager.SQLite.GetAll<DORVERIX.Entities.AssetInventoryModel>("AssetInventory").FirstOrDefault(x =>
                !string.IsNullOrWhiteSpace(x.SerialNumber)
                && !string.IsNullOrWhiteSpace(CurrentModel.SerialNumber)
                && string.Equals(x.SerialNumber, CurrentModel.SerialNumber, StringComparison.OrdinalIgnoreCase)
                && x.Id != CurrentModel.Id);

            if (existingAsset != null)
            {
                new LiftingGear_Windows.Views.frmMessageBox() { Message = "This Serial Number already exists.", Title = "Duplicate Serial Number", SubmitText = "OK", CancelText = "" }.ShowDialog();
                return;
            }

            // If no RACategory row has this name, RACategoryId keeps its earlier value while the
            // Category text is still set.
            string targetCategoryName = _categoryOverride ?? (_isLifting ? "Lifting" : "NDT");
            var cat = Zentanor.RennoVo.SQLiteManager.SQLite.GetAll<DORVERIX.Entities.RACategoryModel>("RACategory")
                                .FirstOrDefault(x => x.Name.Equals(targetCategoryName, StringComparison.OrdinalIgnoreCase));
            if (cat != null) CurrentModel.RACategoryId = cat.RACategoryId;
            CurrentModel.Category = targetCategoryName;

            if (SelectedEquipmentType != null)
            {
                CurrentModel.RAEquipTypeId = SelectedEquipmentType.RAEquipTypeId;
            }

            // The probe type and its serial apply only to eddy current equipment, so clearing them
            // keeps stale values from being saved after the type was changed.
            if (!IsEddyCurrentEquipment)
            {
                CurrentModel.ProbeType = null;
                CurrentModel.ProbeTypeSN = null;
            }

            var dal = new LiftingGear_Windows.DAL.AssetInventoryDAL();
            int result = dal.InsertUpdate(CurrentModel);
            // A result of 1 or more counts as success, and only then is the record synced and
            // OnCompleted raised with the saved model as sender. Otherwise an error dialog is
            // shown and the form stays open.
            if (result >= 1)
            {
                dal.Sync(new List<AssetInventoryModel> { CurrentModel });
                OnCompleted?.Invoke(CurrentModel, EventArgs.Empty);
            }
            else
            {
                new LiftingGear_Windows.Views.frmMessageBox() { Message = "Asset could not be saved. Please check the log file.", Title = "Error", SubmitText = "OK", CancelText = "" }.ShowDialog();
            }
        }
    }
}
