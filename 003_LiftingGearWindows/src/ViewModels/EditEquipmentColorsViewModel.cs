using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Windows.Input;
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Views;
using Zentanor.RennoVo.SQLiteManager;

namespace LiftingGear_Windows.ViewModels
{
    /// <summary>
    /// Loads and persists the three per-job equipment colors.
    /// After a successful save, raises OnSaved so the caller
    /// can refresh its UI.
    /// </summary>
    public class EditEquipmentColorsViewModel : BaseViewModel
    {
        #region Events

        public event EventHandler OnSaved;
        public event EventHandler OnCancelled;

        #endregion Events

        #region Properties

        /// <summary>Job being edited. Set by the caller before showing the dialog.</summary>
        public int JobNo { get; set; }

        private string _certifiedEquipmentColor;
        /// <summary>Color selected for certified equipment.</summary>
        public string CertifiedEquipmentColor
        {
            get => _certifiedEquipmentColor;
            set => SetProperty(ref _certifiedEquipmentColor, value);
        }

        private string _quarantinedEquipmentColor;
        /// <summary>Color selected for quarantined equipment.</summary>
        public string QuarantinedEquipmentColor
        {
            get => _quarantinedEquipmentColor;
            set => SetProperty(ref _quarantinedEquipmentColor, value);
        }

        private string _rejectedEquipmentColor;
        /// <summary>Color selected for rejected equipment.</summary>
        public string RejectedEquipmentColor
        {
            get => _rejectedEquipmentColor;
            set => SetProperty(ref _rejectedEquipmentColor, value);
        }

        public ICommand SaveCommand { get; }
        public ICommand CancelCommand { get; }

        /// <summary>Colors offered for selection.</summary>
        public List<string> AvailableEquipmentColors { get; } = new List<string>
        {
            "",
            "White",
            "Black",
            "Red",
            "Green",
            "Yellow",
            "Blue",
            "Orange",
            "Purple",
            "Gray",
            "Brown",
            "Pink",
            "Cyan",
            "Magenta",
            "N/A"
        };

        #endregion Properties

        #region Constructors

        public EditEquipmentColorsViewModel()
        {
            SaveCommand   = new RelayCommand(ExecuteSave);
            CancelCommand = new RelayCommand(ExecuteCancel);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Loads the colors for the given job from local SQLite into the bound properties.
        /// Call before showing the dialog.
        /// </summary>
        public void LoadColors()
        {
            try
            {
                if (JobNo > 0)
                {
                    // This looks up the job by JobNo alone. If no row matches, the properties keep
                    // whatever values they held before rather than being cleared.
                    var job = new Jobs().Get(new JobModel() { JobNo = JobNo });
                    var model = job.FirstOrDefault();
                    if (model != null)
                    {
                        // Null database values become "", which matches the blank first entry of
                        // AvailableEquipmentColors, so the selection shows as empty instead of
                        // unbound.
                        CertifiedEquipmentColor   = model.CertifiedEquipmentColor   ?? "";
                        QuarantinedEquipmentColor = model.QuarantinedEquipmentColor ?? "";
                        RejectedEquipmentColor    = model.RejectedEquipmentColor    ?? "";
                    }
                }
                else
                {
                    // With no job set, the pickers show blank. A save is still refused by
                    // ExecuteSave's JobNo check.
                    CertifiedEquipmentColor   = "";
                    QuarantinedEquipmentColor = "";
                    RejectedEquipmentColor    = "";
                }
            }
            catch (Exception ex)
            {
                // Load errors are only logged; the dialog still opens with the previous or blank
                // values.
                CommonMethods.LogError(ex.Message, "EditEquipmentColorsViewModel.LoadColors", false);
            }
        }

        /// <summary>
        /// Persists the three colors to local SQLite and marks the job for sync.
        /// Raises OnSaved on success so the caller can refresh its grid.
        /// </summary>
        private void ExecuteSave(object obj)
        {
            try
            {
                if (JobNo <= 0)
                {
                    new frmMessageBox { Message = "No job selected.", BoxTitle = "Inspection Management System", SubmitText = "Ok" }.ShowDialog();
                    return;
                }

                // 1. Update local SQLite; IsUpdated = 1 marks the row for sync.
                var sqliteParams = new List<SQLiteParameter>();
                // Null values are stored as DBNull.Value.
                sqliteParams.Add(new SQLiteParameter("@cert", (object)CertifiedEquipmentColor ?? DBNull.Value));
                // The (object) cast lets ?? combine a string with DBNull.Value.
                sqliteParams.Add(new SQLiteParameter("@quar", (object)QuarantinedEquipmentColor ?? DBNull.Value));
                sqliteParams.Add(new SQLiteParameter("@rej",  (object)RejectedEquipmentColor    ?? DBNull.Value));
                // JobNo is passed as a parameter, like the colors, rather than built into the SQL
                // text.
                sqliteParams.Add(new SQLiteParameter("@jobNo", JobNo));

                int rows = SQLiteHelper.ExecuteQuery(
                    @"UPDATE Job
                      SET CertifiedEquipmentColor   = @cert,
                          QuarantinedEquipmentColor = @quar,
                          RejectedEquipmentColor    = @rej,
                          IsUpdated                 = 1
                      WHERE JobNo = @jobNo",
                    false, true,
                    sqliteParams);

                // A JobNo of zero or less was rejected earlier. So zero rows here means the job is
                // missing from the local table, and nothing is synced.
                if (rows <= 0)
                {
                    new frmMessageBox { Message = "No matching job found in local database.", BoxTitle = "Inspection Management System", SubmitText = "Ok" }.ShowDialog();
                    return;
                }

                // 2. Attempt an immediate sync.
                int uploaded = 0;
                // Nulls become "" here, while the SQLite update above stores them as DBNull. The
                // local row and the uploaded copy can differ for an unset color.
                var syncModel = new JobModel
                {
                    JobNo                    = JobNo,
                    CertifiedEquipmentColor   = CertifiedEquipmentColor   ?? "",
                    QuarantinedEquipmentColor = QuarantinedEquipmentColor ?? "",
                    RejectedEquipmentColor    = RejectedEquipmentColor    ?? ""
                };
                // The sync runs only after the local UPDATE has hit a row. If Sync throws, the
                // catch below shows an error even though the colors are already saved locally, and
                // OnSaved is not raised.
                uploaded = new Jobs().Sync(new List<JobModel> { syncModel });

                // 3. Tell the operator whether the sync succeeded.
                new frmMessageBox
                {
                    // Sync returns a count; anything above zero counts as uploaded. Zero or less
                    // means the row stays flagged IsUpdated = 1 for the next cycle, so the local
                    // save still stands.
                    Message = uploaded > 0
                        ? "Equipment colors saved and synced successfully."
                        : "Colors saved locally. They will sync on the next online cycle.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok"
                }.ShowDialog();

                // This is raised only after the message box closes, and only on the success paths.
                // An early return or an exception leaves the caller's grid unrefreshed.
                OnSaved?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                // The error is both logged and shown, with the exception message appended for the
                // operator.
                CommonMethods.LogError(ex.Message, "EditEquipmentColorsViewModel.ExecuteSave", false);
                new frmMessageBox { Message = "Error saving colors: " + ex.Message, BoxTitle = "Inspection Management System", SubmitText = "Ok" }.ShowDialog();
            }
        }

        /// <summary>Signals the caller that the dialog was dismissed without saving.</summary>
        private void ExecuteCancel(object obj)
        {
            // Nothing is written on cancel, so the stored colors stay as they were.
            OnCancelled?.Invoke(this, EventArgs.Empty);
        }

        #endregion Methods
    }
}
