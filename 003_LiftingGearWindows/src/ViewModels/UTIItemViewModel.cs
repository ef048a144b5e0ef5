/*
 * Creates a UTI item from a typed name, or reuses an existing item with the same name, and reports
 * the resulting item through OnCompleted. The name is checked, trimmed and looked up first. A
 * match on a different row is reactivated if it is inactive, then passed on instead of saving a
 * new one. Otherwise the model is stamped, saved, read back, synced and passed on.
 */
using LiftingGear_Windows.Classes;

using DORVERIX.Entities;

using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.Views;

using System;
using System.Collections.Generic;


namespace LiftingGear_Windows.ViewModels
{
    public class UTIItemViewModel : BaseViewModel
    {
        public event EventHandler OnCompleted;

        public System.Windows.Input.ICommand SaveCommand { get; }

        public UTIItemViewModel()
        {
            // A new item starts active and marked modified, with both timestamps set to now.
            CurrentModel = new UTIItemsModel
            {
                IsActive = true,
                IsModified = true,
                CreatedOn = DateTime.Now,
                ModifiedOn = DateTime.Now
            };
            SaveCommand = new RelayCommand(ExecuteSave);
        }

        private UTIItemsModel _currentModel;

        public UTIItemsModel CurrentModel
        {
            get => _currentModel;
            set => SetProperty(ref _currentModel, value);
        }

        private void ExecuteSave(object obj)
        {
            // Whitespace-only names are rejected before trimming, so an empty trimmed name never
            // reaches the lookup.
            if (string.IsNullOrWhiteSpace(CurrentModel.ItemName))
            {
                new frmMessageBox
                {
                    Message = "Please enter the item name.",
                    Title = "Validation",
                    SubmitText = "OK",
                    CancelText = ""
                }.ShowDialog();
                return;
            }

            var name = CurrentModel.ItemName.Trim();

            var dal = new UTIItemsDAL();

            // The lookup uses the trimmed name. A match with the same LocalUTIItemId is the item
            // being saved itself, and it falls through to a normal save.
            var existing = dal.GetByName(name);

            // Reuse existing row
            if (existing != null && existing.LocalUTIItemId != CurrentModel.LocalUTIItemId)
            {
                // Previously soft-deleted  reactivate
                if (!existing.IsActive)
                {
                    existing.IsActive = true;
                    existing.ModifiedBy = GetLoginParameter.UserId;
                    existing.ModifiedOn = DateTime.Now;
                    dal.InsertUpdate(existing);
                    dal.Sync(new List<UTIItemsModel> { existing });
                }

                // Shown whether or not the row was reactivated. CurrentModel is never saved on
                // this path.
                new frmMessageBox
                {
                    Message = $"'{name}' already exists and will be reused.",
                    Title = "Duplicate Item",
                    SubmitText = "OK",
                    CancelText = ""
                }.ShowDialog();

                OnCompleted?.Invoke(existing, EventArgs.Empty);
                return;
            }

            CurrentModel.ItemName = name;
            CurrentModel.ModifiedBy = GetLoginParameter.UserId;
            CurrentModel.ModifiedOn = DateTime.Now;
            // The constructor already sets CreatedOn, so this fallback matters only when
            // CurrentModel has been replaced by a model without it.
            if (CurrentModel.CreatedOn == default) CurrentModel.CreatedOn = DateTime.Now;
            if (string.IsNullOrEmpty(CurrentModel.CreatedBy)) CurrentModel.CreatedBy = GetLoginParameter.UserId;

            // Save
            var result = dal.InsertUpdate(CurrentModel);
            if (result >= 1)
            {
                // Reads the stored row back by LocalUTIItemId and falls back to the in-memory
                // model if the lookup returns null.
                var savedItem = dal.GetByLocalId(CurrentModel.LocalUTIItemId) ?? CurrentModel;

                // The sync result is not checked, so OnCompleted fires whether or not the sync
                // succeeds.
                dal.Sync(new List<UTIItemsModel> { savedItem });

                OnCompleted?.Invoke(savedItem, EventArgs.Empty);
            }
            else
            {
                // On a failed save OnCompleted is not raised and the form stays as it is.
                new frmMessageBox
                {
                    Message = "Item could not be saved. Please check the log file.",
                    Title = "Error",
                    SubmitText = "OK",
                    CancelText = ""
                }.ShowDialog();
            }
        }
    }
}
