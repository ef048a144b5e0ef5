/*
 * Backs a WPF panel-management screen: it loads stored panels into bound collections and lets the
 * user add or edit one panel in a dialog, save every row of an editable grid, or paste
 * tab-separated rows from the clipboard and save them. Each save path writes rows through PanelDAL
 * and then syncs them on a background task. It then returns to the UI thread through the
 * dispatcher to refresh PanelsList, close the progress window and show a result box. New panels
 * take their structure ids from SelectedStructure, and outcomes are reported through OnCompleted
 * with a boolean sender.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.Views;
using LiftingGear_Windows.Views.Popups;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace LiftingGear_Windows.ViewModels
{
    /// <summary>
    /// View model shared by the panel list screen and the add/edit dialog, which both bind to
    /// CurrentModel and the commands below.
    /// </summary>
    public class UTMPanelViewModel : BaseModel
    {
        private ObservableCollection<PanelDataModel> _itemsCollection;
        private ObservableCollection<PanelModel> _panelsList;
        private StructureModel _selectedStructure;
        private ObservableCollection<PanelGroupModel> _panelGroupList;
        private PanelModel _popupModel;
        /// <summary>
        /// Replaced by a new dialog on every add; the single-panel save closes whichever instance
        /// is held here after syncing, whether the sync succeeded or not.
        /// </summary>
        frmAddEditPanel AddEditForm = new frmAddEditPanel();
        PanelDAL db;
        StructuresDAL Structdb;
        List<PanelDataModel> OriginalList = new List<PanelDataModel>();
        /// <summary>
        /// Staging area for rows pasted from the clipboard; paste checks duplicates only against
        /// these rows, and the list is cleared once at least one pasted row is saved.
        /// </summary>
        public ObservableCollection<PanelModel> Panels { get; set; } = new ObservableCollection<PanelModel>();
        /// <summary>
        /// Stored panels ordered by name, refilled after saves; the grid save writes back every row
        /// held here.
        /// </summary>
        public ObservableCollection<PanelModel> PanelsList
        {
            get { return _panelsList; }
            set { SetProperty(ref _panelsList, value); }
        }

        public ObservableCollection<PanelModel> PanelsLists { get; set; }


        public StructureModel SelectedStructure
        {
            get { return _selectedStructure; }
            set
            {
                SetProperty(ref _selectedStructure, value);
            }

        }

        public List<StructureModel> StructuresList { get; set; }

        /// <summary>
        /// Rebuilt after a new group is added, holding only groups of the selected structure
        /// ordered by name.
        /// </summary>
        public ObservableCollection<PanelGroupModel> PanelGroupList
        {
            get { return _panelGroupList; }
            set { SetProperty(ref _panelGroupList, value); }
        }

        public PanelGroupModel SelectedPanelGroup { get; set; }

        /// <summary>
        /// Filled once in the constructor, wrapping each stored panel in a PanelDataModel; later
        /// reloads do not touch it.
        /// </summary>
        public ObservableCollection<PanelDataModel> PanelsCollection { get; set; }

        /// <summary>
        /// Panel being added or edited; a successful save replaces it with a new empty instance.
        /// </summary>
        public PanelModel CurrentModel { get; set; }

        public PanelModel PopupModel { get; set; }

        public ICommand PasteCommand { get; }
        public ICommand AddCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        public ICommand EditCommand { get; private set; }
        public ICommand BackCommand { get; private set; }
        public ICommand AddNewPanelGroupCommand { get; private set; }
        public ICommand SaveEditableCommand { get; private set; }
        public ICommand SavePastedCommand { get; private set; }
        /// <summary>
        /// Sender is a boxed bool, true on success and false on failure; the single-panel save
        /// raises it from the background task, the other saves from the dispatcher.
        /// </summary>
        public event EventHandler OnCompleted;
        public event EventHandler OnBackPressed;

        /// <summary>
        /// Wires the commands and loads the structure list and all stored panels before the view
        /// binds.
        /// </summary>
        public UTMPanelViewModel()
        {
            AddCommand = new RelayCommand(ExecuteAddCommand);
            SaveCommand = new RelayCommand(ExecuteSaveCommand);
            SaveEditableCommand = new RelayCommand(ExecuteSaveEditGridCommand);
            EditCommand = new RelayCommand(ExecuteEditCommand);
            BackCommand = new RelayCommand(ExecuteBackCommand);
            PasteCommand = new RelayCommand(ExecutePaste);
            SavePastedCommand = new RelayCommand(ExecuteSavePastedPanels);
            AddNewPanelGroupCommand = new RelayCommand(ExecuteAddNewPanelGroupCommand);
            db = new PanelDAL();
            PanelsList = new ObservableCollection<PanelModel>();
            PanelsCollection = new ObservableCollection<PanelDataModel>();
            CurrentModel = new PanelModel();
            // Only structures whose ItemtypeId equals 2910 are offered, sorted by StructureName.
            StructuresList = new StructuresDAL().Get().Where(x => x.ItemtypeId == 2910).OrderBy(x => x.StructureName).ToList();

            PanelsList.Clear();
            foreach (var item in db.Get().OrderBy(x=>x.PanelName))
            {
                // A panel counts as synced only when it has a non-zero StructureId and neither
                // flag is 1; for example StructureId 5 with IsUpdated 0 and IsDeleted 0 gives
                // true, while StructureId 0 gives false.
                item.Synced = item.StructureId == 0 || item.IsUpdated == 1 || item.IsDeleted == 1 ? false : true;
                PanelsList.Add(item);
                PanelsCollection.Add(new PanelDataModel()
                {
                    Panel = item
                });
            }
            // LoadPanels clears and refills PanelsList from a fresh db.Get(), so the loop above
            // still matters for PanelsCollection.
            LoadPanels();
        }

        /// <summary>
        /// Turns clipboard text, such as cells copied from a spreadsheet, into unsaved PanelModel
        /// rows in Panels; for example the row "P1, 10, abc, 8" split by tabs gives web as-built
        /// 10, web reassessment null, flange as-built 8 and flange reassessment null.
        /// </summary>
        private void ExecutePaste(object obj)
        {
            try
            {
                string clipboardText = Clipboard.GetText();
                if (string.IsNullOrWhiteSpace(clipboardText)) return;

                // Split rows by newline
                string[] rows = clipboardText.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string row in rows)
                {
                    // Split columns by TAB
                    string[] columns = row.Split(new[] { '\t' }, StringSplitOptions.None).Select(c => c.Trim()).ToArray();
                    
                    // Expect at least 3 columns: PanelName, As Built Web, Reassessment Web
                    if (columns.Length < 3) continue;

                    string panelName = columns[0].Trim();
                    if (string.IsNullOrEmpty(panelName)) continue;

                    // Check for duplicates
                    if (Panels.Any(p => p.PanelName.Equals(panelName, StringComparison.OrdinalIgnoreCase)))
                    {
                        continue; // Skip duplicate
                    }

                    // A value that does not parse stays null rather than rejecting the row; the
                    // pasted save later skips rows missing either web value.
                    decimal? asBuiltWeb = null;
                    // decimal.TryParse here uses the current culture, so the decimal separator
                    // must match the machine settings.
                    if (decimal.TryParse(columns[1], out decimal tempAsBuiltWeb)) asBuiltWeb = tempAsBuiltWeb;
                    
                    decimal? reassessWeb = null;
                    if (decimal.TryParse(columns[2], out decimal tempReassessWeb)) reassessWeb = tempReassessWeb;

                    decimal? asBuiltFlange = null;
                    if (columns.Length > 3 && decimal.TryParse(columns[3], out decimal tempAsBuiltFlange)) asBuiltFlange = tempAsBuiltFlange;

                    decimal? reassessFlange = null;
                    if (columns.Length > 4 && decimal.TryParse(columns[4], out decimal tempReassessFlange)) reassessFlange = tempReassessFlange;

                    // The row lives only in Panels until ExecuteSavePastedPanels writes it; no
                    // structure id is set yet.
                    Panels.Add(new PanelModel()
                    {
                        PanelName = panelName,
                        AsBuiltThickness = asBuiltWeb,
                        ReassessmentThickness = reassessWeb,
                        AsBuiltThickness_F = asBuiltFlange,
                        ReassessmentThickness_F = reassessFlange,
                        IsNew = true
                    });
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as the clipboard being unavailable, ends the paste; rows added
                // before the failure stay in Panels.
                MessageBox.Show("Error while pasting data: " + ex.Message, "Paste Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Reloads PanelsList with the same Synced rule as the constructor.
        /// </summary>
        private void LoadPanels()
        {
            PanelsList.Clear();
            foreach (var item in db.Get().OrderBy(x => x.PanelName))
            {
                item.Synced = item.StructureId == 0 || item.IsUpdated == 1 || item.IsDeleted == 1 ? false : true;
                PanelsList.Add(item);
            }
        }

        /// <summary>
        /// Opens the add-group dialog modally on its own view model and, after a successful add,
        /// reloads and selects the new group.
        /// </summary>
        private void ExecuteAddNewPanelGroupCommand(object obj)
        {
            frmAddNewPanelGroup groupPopup = new frmAddNewPanelGroup();
            var groupVm = new UTMPanelGroupViewModel();
            // Without a selected structure the group view model is left as it was created.
            if (SelectedStructure != null)
            {
                groupVm.SelectedStructure = SelectedStructure;
                groupVm.CurrentModel.IsNew = true;
            }
            // The handler closes the popup on the UI thread first; only a true sender triggers the
            // reload.
            groupVm.OnCompleted += (sender, e) =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {

                    groupPopup.Close();

                    if (sender is bool && (bool)sender)
                    {
                        PanelGroupList = new ObservableCollection<PanelGroupModel>(new PanelGroupDAL().Get().Where(x => x.StructureId == SelectedStructure.StructureId).OrderBy(x => x.GroupName));
                        if (groupVm.NewlyAddedGroup != null)
                            SelectedPanelGroup = PanelGroupList.FirstOrDefault(g => g.PanelGroupId == groupVm.NewlyAddedGroup.PanelGroupId);
                    }
                });
            };
            // DataContext must be set before ShowDialog, which blocks until the popup is closed.
            groupPopup.DataContext = groupVm;
            groupPopup.ShowDialog();
        }

        private void ExecuteBackCommand(object obj)
        {
            // Both sender and arguments are passed as null.
            OnBackPressed?.Invoke(null, null);
        }

        private void ExecuteEditCommand(object obj)
        {
            // The command parameter must be a PanelModel or null; any other type throws
            // InvalidCastException.
            CurrentModel = (PanelModel)obj;
        }

        /// <summary>
        /// The dialog binds to this view model, so it edits the fresh CurrentModel and runs
        /// SaveCommand; ShowDialog blocks until it closes.
        /// </summary>
        private void ExecuteAddCommand(object obj)
        {
            CurrentModel = new PanelModel();
            AddEditForm = new frmAddEditPanel();
            AddEditForm.DataContext = this;
            AddEditForm.ShowDialog();
        }

        /// <summary>
        /// Validates CurrentModel, rejects a duplicate name, then inserts, assigns ids, syncs and
        /// reports on a background task.
        /// </summary>
        private void ExecuteSaveCommand(object obj)
        {
            if (string.IsNullOrWhiteSpace(CurrentModel.PanelName))
            {
                MessageBox.Show("Please enter Panel Name.");
                return;
            }

            // Validate for Panel Web (As Built or Reassessment) and Flange (As Built or Reassessment)
            if (SelectedStructure != null && SelectedStructure.ComponentType == "Stiffeners")
            {
                // Comparisons on nullable decimals are false for null, so null and zero both count
                // as missing.
                bool webComplete = CurrentModel.AsBuiltThickness > 0 && CurrentModel.ReassessmentThickness > 0;
                bool flangeComplete = CurrentModel.AsBuiltThickness_F > 0 && CurrentModel.ReassessmentThickness_F > 0;
                bool webPartial = (CurrentModel.AsBuiltThickness > 0 && !(CurrentModel.ReassessmentThickness > 0)) || (!(CurrentModel.AsBuiltThickness > 0) && CurrentModel.ReassessmentThickness > 0);
                bool flangePartial = (CurrentModel.AsBuiltThickness_F > 0 && !(CurrentModel.ReassessmentThickness_F > 0)) || (!(CurrentModel.AsBuiltThickness_F > 0) && CurrentModel.ReassessmentThickness_F > 0);

                // For example web 12 and 10 with both flange values null passes, while web 12 with
                // reassessment null stops with the first message.
                if (webPartial || flangePartial)
                {
                    MessageBox.Show("Please enter both thickness values for Web or Flange.");
                    return;
                }
                // Reached when neither pair is filled at all.
                if (!webComplete && !flangeComplete)
                {
                    MessageBox.Show("Please enter either both Web values or both Flange values.");
                    return;
                }
            }

            // A null StructureId is checked as 0.
            bool isPanelExist = db.CheckIfStructureExists(CurrentModel.PanelName, CurrentModel.StructureId.GetValueOrDefault());
            if (isPanelExist == true)
            {
                frmMessageBox msgboxEx;
                msgboxEx = new frmMessageBox()
                {
                    Message = "This Panel is already exist, please try other Name",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok",
                    CancelText = "Cancel"
                };
                msgboxEx.ShowDialog();
                return;
            }
            // Non-modal so the dialog stays responsive while the task runs; every branch below
            // closes it.
            var progressBar = new frmSyncProgress();
            progressBar.Show();
            Task.Factory.StartNew(() =>
            {
                // A result above zero is treated as a successful write.
                int result = db.InsertUpdate(CurrentModel);
                if (result > 0)
                {
                    // A panel without a SyncId takes its LocalPanelId as SyncId and the highest
                    // stored PanelId plus one, for example 41 becomes 42, and is written a second
                    // time with these ids.
                    if (string.IsNullOrEmpty(CurrentModel.SyncId) || CurrentModel.SyncId == "0")
                    {
                        CurrentModel.SyncId = CurrentModel.LocalPanelId.ToString();
                        CurrentModel.PanelId = GetPanelIDMax() + 1;
                        // SelectedStructure must be set here, otherwise this line throws on the
                        // background thread. The structure is stored under both ids, as a panel
                        // group is, since the panel lists filter on StructureId.
                        CurrentModel.StructureId = SelectedStructure.StructureId;
                        CurrentModel.LocalStructureId = SelectedStructure.LocalStructureId;
                        CurrentModel.IsNew = true;
                        db.InsertUpdate(CurrentModel);
                    }

                    // PanelsList is bound to the UI, so it is refilled on the dispatcher thread.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PanelsList.Clear();
                        var items = db.Get().OrderBy(x => x.PanelName);
                        foreach (var pn in items)
                        {
                            PanelsList.Add(pn);
                        }
                        progressBar.ItemName = CurrentModel.PanelName;
                    });

                    // The object sent to Sync comes from CommonMethods.CopyTo and has its SyncId
                    // set to the local id.
                    var model = CommonMethods.CopyTo<PanelModel>(CurrentModel);
                    model.SyncId = CurrentModel.LocalPanelId.ToString();

                    // The write result and sync count add up, and a total of 2 or more counts as
                    // synced; for example 1 + 1 shows the success box, while 1 + 0 shows the
                    // manual-sync notice.
                    result += db.Sync(new List<PanelModel>() { model }, false);
                    if (result >= 2)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();
                            frmMessageBox msgbox = new frmMessageBox()
                            {
                                Message = "Panel Saved and Synced Successfully",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok",
                                CancelText = "Cancel"
                            };
                            msgbox.ShowDialog();
                            AddEditForm.Close();

                        });
                    }
                    else
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            progressBar.Close();
                            frmMessageBox msgboxEx;
                            msgboxEx = new frmMessageBox()
                            {
                                Message = "Failed to Sync the Panel to Server. Try Syncing Manually",
                                BoxTitle = "Inspection Management System",
                                SubmitText = "Ok, Got It",
                                CancelText = "Cancel"
                            };
                            msgboxEx.ShowDialog();
                            AddEditForm.Close();

                        });
                    }

                    // Runs after the dispatcher call returns, so the dialog is already closed;
                    // OnCompleted fires on the background thread.
                    CurrentModel = new PanelModel();
                    OnCompleted?.Invoke(true, null);
                }
                else
                {
                    // On a failed write the add/edit dialog stays open so the user can retry.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        progressBar.Close();
                        new Alerts().ShowNotification("Failed to Save the record. Please See Exception Logs for recent activity", false);
                    });
                    OnCompleted?.Invoke(false, null);
                }
            });

        }

        /// <summary>
        /// Writes and syncs every panel in PanelsList, then reports how many were saved and how
        /// many synced.
        /// </summary>
        private void ExecuteSaveEditGridCommand(object obj)
        {
            var progressBar = new frmSyncProgress();
            progressBar.Show();
            Task.Factory.StartNew(() =>
            {
                int success = 0;
                int synced = 0;
                foreach (var rec in PanelsList)
                {
                    // Each row is written whether or not it changed; rows whose write fails are
                    // neither counted nor synced.
                    int result = db.InsertUpdate(rec);
                    if (result > 0)
                    {
                        success++;
                        var model = CommonMethods.CopyTo<PanelModel>(rec);
                        model.SyncId = rec.LocalPanelId.ToString();
                        result += db.Sync(new List<PanelModel>() { model }, false);
                        if (result >= 2)
                            synced++;
                    }
                }
                Application.Current.Dispatcher.Invoke(() =>
                {
                    progressBar.Close();

                    if (success > 0)
                    {
                        // For example 5 saved and 3 synced gives the partial message naming both
                        // counts.
                        string message = synced == success
                           ? $"{success} Panels Saved and Synced Successfully"
                           : $"{success} Panels Saved, but only {synced} synced to server. Please try manual sync for pending items.";

                        frmMessageBox msgbox = new frmMessageBox()
                        {
                            Message = message,
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok"
                        };
                        msgbox.ShowDialog();
                        OnCompleted?.Invoke(true, null);
                    }
                    else
                    {
                        frmMessageBox msgbox = new frmMessageBox()
                        {
                            Message = "No changes were saved.",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok"
                        };
                        msgbox.ShowDialog();
                        OnCompleted?.Invoke(false, null);
                    }
                });
            });
        }

        /// <summary>
        /// Saves the staged pasted rows under the selected structure, skipping incomplete and
        /// duplicate rows, and then reports the counts.
        /// </summary>
        private void ExecuteSavePastedPanels(object obj)
        {
            if (Panels == null || Panels.Count == 0)
            {
                MessageBox.Show("No panels found to save. Please paste data first.", "Info", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            var progressBar = new frmSyncProgress();
            progressBar.Show();
            Task.Factory.StartNew(() =>
            {
                int success = 0;
                int synced = 0;
                foreach (var rec in Panels)
                {
                    try
                    {
                        // A row needs a name and both web values; rows with only flange values are
                        // skipped.
                        if (string.IsNullOrWhiteSpace(rec.PanelName) || !rec.AsBuiltThickness.HasValue || !rec.ReassessmentThickness.HasValue)
                        {
                            continue;
                        }

                        // Check duplicate
                        if (db.CheckIfStructureExists(rec.PanelName, SelectedStructure?.StructureId ?? 0))
                        {
                            // Skip duplicates
                            continue;
                        }

                        // Structure ids are stamped before the first write, using 0 when no
                        // structure is selected.
                        rec.LocalStructureId = SelectedStructure?.LocalStructureId ?? 0;
                        rec.StructureId = SelectedStructure?.StructureId ?? 0;

                        int result = db.InsertUpdate(rec);
                        if (result > 0)
                        {
                            // A pasted row without a SyncId gets its local id as its SyncId and a
                            // new PanelId, and is written again.
                            if (string.IsNullOrEmpty(rec.SyncId) || rec.SyncId == "0")
                            {
                                rec.SyncId = rec.LocalPanelId.ToString();
                                // Same id rule as the single-panel save: for example, a highest
                                // PanelId of 41 gives 42.
                                rec.PanelId = GetPanelIDMax() + 1;
                                rec.LocalStructureId = SelectedStructure?.LocalStructureId ?? 0;
                                rec.IsNew = true;
                                db.InsertUpdate(rec);
                            }

                            success++;
                            var model = CommonMethods.CopyTo<PanelModel>(rec);
                            model.SyncId = rec.LocalPanelId.ToString();
                            // As in the other saves, a total of 2 or more counts the row as
                            // synced.
                            result += db.Sync(new List<PanelModel>() { model }, false);
                            if (result >= 2)
                                synced++;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failing row is only written to the debug output; the loop goes on with
                        // the next row.
                        Debug.WriteLine("Error saving panel " + rec.PanelName + ": " + ex.Message);
                    }
                }

                Application.Current.Dispatcher.Invoke(() =>
                {
                    progressBar.Close();
                    if (success > 0)
                    {
                        string message = synced == success
                           ? $"{success} Pasted Panels Saved and Synced Successfully"
                           : $"{success} Pasted Panels Saved, but only {synced} synced to server. Try manual sync for pending items.";

                        frmMessageBox msgbox = new frmMessageBox()
                        {
                            Message = message,
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok"
                        };
                        msgbox.ShowDialog();

                        // Clearing drops the skipped rows too; when nothing was saved, Panels is
                        // kept so the user can correct and retry.
                        Panels.Clear();
                        LoadPanels();
                        OnCompleted?.Invoke(true, null);
                    }
                    else
                    {
                        frmMessageBox msgbox = new frmMessageBox()
                        {
                            Message = "No pasted panels were saved.",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok"
                        };
                        msgbox.ShowDialog();
                        OnCompleted?.Invoke(false, null);
                    }
                });
            });
        }

        /// <summary>
        /// Returns the highest stored PanelId; callers add one to get the id of a new panel.
        /// </summary>
        int GetPanelIDMax()
        {
            return db.GetMaxPanelID();
        }
    }
}
