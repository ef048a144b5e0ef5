/*
 * Edits or creates one UTG item inspection record in a WPF form. The constructor picks edit or add
 * mode and loads the lookup lists. It then prepares the row and its measurement rows through
 * FetchData, builds the media view model and selects the lookup combos, while _loadingSelection
 * keeps the item-type handler from cascading. The measurement grid and selectedRow share one
 * collection, and Save pushes pending grid edits and combo ids into the row. In edit mode the save
 * button compares a text snapshot taken after Loaded with the current state; in add mode it
 * validates the combos and serial number first. SavetoServer always writes locally, then, when
 * online, sends the record, uploads pending images and refreshes the inspection list before
 * closing.
 */
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.ViewModels.NDTSection;
using VelteVel.APIResponses;
using static VelteVel.APIResponses.InternalRigLocationResponse;
using static VelteVel.APIResponses.UTG_Item_InspectionsResponse;
using static VelteVel.APIResponses.UTG_ItemTypes_Response;
using static VelteVel.APIResponses.UTG_Manufacturer_Response;
using static VelteVel.APIResponses.UTG_Standards_Response;
using VelteVel.Classes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace LiftingGear_Windows.UserControls.NDTSection
{
    public partial class UTGItemInspectionEdit : UserControl
    {
        /// <summary>
        /// Picture and sketch view model. It is assigned only after FetchData has run in the
        /// constructor, so the Media?.Load inside that first FetchData call does nothing;
        /// drag-drop, sketch binding, snapshot and upload code all check it for null.
        /// </summary>
        public UTGItemInspectionEditViewModel Media { get; private set; }
        /// <summary>
        /// Raised through OnPropertyChanged after PopulateManufacturers or PopulateStandards
        /// refills its collection.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Raised by CloseForm on every closing path, before the host window navigates back, so a
        /// listener runs while this control is still the current view.
        /// </summary>
        public event EventHandler? EditorClosed;

        /// <summary>
        /// Raises EditorClosed first, then navigates back only when the hosting window is a
        /// MainWindow; under any other host only the event fires and the control stays where it is.
        /// </summary>
        private void CloseForm()
        {
            EditorClosed?.Invoke(this, EventArgs.Empty);
            if (Window.GetWindow(this) is MainWindow mainWindow)
                mainWindow.NavigateBack();
        }

        /// <summary>
        /// Leaves without saving and without the unsaved-changes comparison that the save button
        /// performs.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            CloseForm();
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public DataTable? Well { get; set; }
        public DataTable? PipeDetails { get; set; }
        /// <summary>
        /// Filled once in the constructor from UtgInspectionLookup.GetInspectors; if that lookup
        /// throws, the catch block does not replace it, so it can stay null.
        /// </summary>
        public DataTable? Inspectors { get; set; }
        /// <summary>
        /// Kept as one instance that PopulateManufacturers clears and refills for the chosen item
        /// type, so bindings to it stay attached.
        /// </summary>
        public ObservableCollection<UTG_Manufactures> Manufactures { get; set; }
        public ObservableCollection<UTG_Standards> Standards { get; set; }
        public DataTable PipeRanges { get; set; }
        public int InspectorId { get; set; }
        public string InspectorName { get; set; }
        /// <summary>
        /// The record being edited or created; the constructor replaces null with a new empty
        /// record, so it is non-null afterwards. Combo ids and grid rows are copied into it by
        /// Save, and the media view model reads it through a delegate, so it always sees the
        /// current instance.
        /// </summary>
        public UTG_Item_Inspections selectedRow { get; set; }
        /// <summary>
        /// Rows of the measurement grid. LoadReadings and the add-row handler make
        /// selectedRow.UTGMeasurements point at this same instance, so grid edits reach the row
        /// without copying.
        /// </summary>
        public ObservableCollection<UTGMeasurement> UTGMeasurements { get; set; }
        public ObservableCollection<UTG_ItemTypes> ItemTypes { get; set; }
        public ObservableCollection<LocationList> Locations { get; set; }

        /// <summary>
        /// Passes false for both flags, so neither branch in the main constructor runs: isEditing
        /// and isAdding stay false and Checker stays 0, which btnSave_Click handles as the edit
        /// path.
        /// </summary>
        public UTGItemInspectionEdit(UTG_Item_Inspections MyselectedRow)
            : this(MyselectedRow, false, false)
        {
        }
        /// <summary>
        /// Server id returned by SendInspectionAsync when it is positive; 0 means no id has been
        /// received in this session. The media view model reads it through a delegate when it needs
        /// an id.
        /// </summary>
        public int ItemIdforImage = 0;
        /// <summary>
        /// While true, ItemTypeComboBox_SelectionChanged ignores selection changes, so code that
        /// sets combos itself decides when manufacturers and standards are reloaded.
        /// </summary>
        private bool _loadingSelection;
        /// <summary>
        /// Snapshot from CurrentState taken once after loading in edit mode; null means no
        /// snapshot, and HasUnsavedChanges then reports a change.
        /// </summary>
        private string? _originalState;
        /// <summary>
        /// Makes CaptureOriginal run once even if Loaded fires again, for example when the control
        /// is re-attached to the visual tree.
        /// </summary>
        private bool _originalCaptured;
        /// <summary>
        /// Set once the sketch panel has its ItemsSource, so the tab switch and drop handlers bind
        /// it only the first time.
        /// </summary>
        private bool _utgSketchPanelBound;
        public bool isEditing= false;
        public bool isAdding = false;
        /// <summary>
        /// Selects the save path: 0 is edit, 1 is add, and FetchData sets -1 when loading fails,
        /// which makes the save button only show "Resolve Errors Please".
        /// </summary>
        public int Checker = 0;
        public UTGItemInspectionEdit(UTG_Item_Inspections MyselectedRow, bool forEdit, bool forAdd)
        {
            // When both flags are true the edit branch wins; when both are false the defaults
            // above apply, giving edit behaviour.
            if (forEdit)
            {
                isEditing = true;
                isAdding = false;
                Checker = 0;
            }
            else if (forAdd)
            {
                isEditing= false;
                isAdding = true;
                Checker = 1;
            }

            // Must run before anything below touches the named combos or the measurement grid,
            // which exist only after the XAML is loaded.
            InitializeComponent();
            selectedRow = MyselectedRow ?? new UTG_Item_Inspections();
            UTGMeasurements = new ObservableCollection<UTGMeasurement>();
            try
            {
                // If any lookup throws, the catch block gives each list that is still null an
                // empty collection, so the bindings have a target; lists already assigned before
                // the failure keep their data.
                Inspectors = UtgInspectionLookup.GetInspectors();
                ItemTypes = GetItemTypes();
                Locations = UtgInspectionLookup.GetLocations();
                Manufactures = new ObservableCollection<UTG_Manufactures>();
                Standards = new ObservableCollection<UTG_Standards>();
            }
            catch
            {
                ItemTypes ??= new ObservableCollection<UTG_ItemTypes>();
                Locations ??= new ObservableCollection<LocationList>();
                Manufactures ??= new ObservableCollection<UTG_Manufactures>();
                Standards ??= new ObservableCollection<UTG_Standards>();
            }
            // Held true across FetchData and the selections below; FetchData also sets it but
            // never clears it, and the finally block resets it even if a step throws.
            _loadingSelection = true;
            try
            {
                // Loads readings and selects combos once before DataContext is set; at this point
                // Media is still null.
                FetchData();
                // Delegates instead of values, so the view model reads selectedRow, the mode flags
                // and ItemIdforImage at the time of each call; for example, an id stored after
                // SendInspectionAsync is visible to a later image upload.
                Media = new UTGItemInspectionEditViewModel(
                    () => selectedRow,
                    () => isAdding,
                    () => isEditing,
                    () => ItemIdforImage);
                // Ids are read after FetchData's PrepareRow so the restore below puts back the
                // prepared values, not the ones the combo selection writes into the row.
                int itemTypeId = selectedRow.ItemtypeId;
                int? manufacturerId = selectedRow.ManufacturerId;
                int? standardId = selectedRow.StandardId;
                int? locationId = selectedRow.LocationId;
                int inspectorId = selectedRow.InspectorId;
                // Bindings against this control's properties begin resolving here, so the
                // selections are repeated below against the now-bound lists.
                DataContext = this;
                SelectComboValue(ItemTypeComboBox, itemTypeId);
                // Manufacturers and standards depend on the item type, and the selection handler
                // is suppressed, so they are loaded explicitly before their combos are selected.
                if (ItemTypeComboBox.SelectedItem is UTG_ItemTypes loadedItemType)
                {
                    PopulateManufacturers(loadedItemType.ItemTypeID);
                    PopulateStandards(loadedItemType.ItemTypeID);
                }
                SelectComboValue(cmboManufacturer, manufacturerId);
                SelectComboValue(cmboStandard, standardId);
                SelectComboValue(CombLocations, locationId);
                SelectComboValue(CmboInspector, inspectorId);
                // SelectComboValue re-assigns SelectedItem, which clobbers the typed
                // ManufacturerId / StandardId / LocationId back to null — restore them.
                selectedRow.ItemtypeId = itemTypeId;
                selectedRow.ManufacturerId = manufacturerId;
                selectedRow.StandardId = standardId;
                selectedRow.LocationId = locationId;
                selectedRow.InspectorId = inspectorId;
            }
            finally
            {
                // Exceptions from the view model construction or the selections are not caught
                // here and still reach the code creating the control; FetchData reports its own
                // errors.
                _loadingSelection = false;
            }
        }

        /// <summary>
        /// Fixed choices for the results field; CurrentState compares the chosen text trimmed, so
        /// extra surrounding spaces do not count as a change.
        /// </summary>
        public ObservableCollection<string> ResultOptions { get; } = new ObservableCollection<string>()
        {
            "Approved",
            "Rejected",
            "Not Applicable",
            "Thickness Loss",
            "Recommendation For Additional Examination",
            "Wear Rate",
            "Residual Life"
        };

        private string? value = null;

        /// <summary>
        /// Item types are requested for the "UTG" category; the constructor and ReloadItemTypes
        /// both use this method.
        /// </summary>
        public ObservableCollection<UTG_ItemTypes> GetItemTypes()
        {
            return UtgInspectionLookup.GetItemTypes("UTG");
        }
        /// <summary>
        /// Shows the copy cursor only for file drops; marking the event handled stops other
        /// elements from overriding the effect.
        /// </summary>
        private void SketchDropZone_DragOver(object sender, DragEventArgs e)
        {
            e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        /// <summary>
        /// Binds the sketch panel before adding, so the dropped files, added as sketches, appear
        /// even if the sketch tab was never opened. The handler returns early when Media is still
        /// null or the data is not a file list.
        /// </summary>
        private async void SketchDropZone_Drop(object sender, DragEventArgs e)
        {
            e.Handled = true;
            if (Media is null || !e.Data.GetDataPresent(DataFormats.FileDrop)) return;
            EnsureUtgSketchPanelBound();
            if (e.Data.GetData(DataFormats.FileDrop) is string[] files)
                await Media.AddFilesAsync(files, isSketch: true);
        }

        /// <summary>
        /// Modal: returns only after the user dismisses the box, so code after a call runs once the
        /// message has been acknowledged.
        /// </summary>
        private static void ShowAppMessage(string message)
        {
            var popup = new Views.frmMessageBox
            {
                Message = message,
                BoxTitle = "Inspection Management System",
                SubmitText = "Ok, Got It",
                CancelText = "Cancel"
            };
            popup.ShowDialog();
        }

        /// <summary>
        /// Routes on Checker. In edit mode, Save copies grid and combo values into the row before
        /// the snapshot comparison, and an unchanged form closes without writing anything. In add
        /// mode each check stops at the first failure with its own message. Exceptions thrown
        /// before SavetoServer's first await are shown here.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Checker == 0)
                {
                    Save();
                    if (!HasUnsavedChanges())
                    {
                        ShowAppMessage("No changes were made.");
                        CloseForm();
                        return;
                    }

                    // SavetoServer is async void and not awaited, so errors after its first await
                    // are handled by its own catch block, not by the one in this method.
                    SavetoServer();
                }
                else if (Checker == 1)
                {

                    // The first test is short-circuited, so null never reaches the cast. The
                    // inspector check uses Convert.ToInt32, which accepts any numeric or
                    // numeric-text value. The other checks unbox directly to int, and a value of
                    // another type throws into the catch below, which shows its message.
                    if (ItemTypeComboBox.SelectedValue == null || (int)ItemTypeComboBox.SelectedValue == 0)
                    {
                        ShowAppMessage("Please Select Item Type");
                        return;
                    }
                    if (CmboInspector.SelectedValue == null || Convert.ToInt32(CmboInspector.SelectedValue) == 0)
                    {
                        ShowAppMessage("Please Select Inspector");
                        return;
                    }
                    if (cmboManufacturer.SelectedValue == null || (int)cmboManufacturer.SelectedValue == 0)
                    {
                        ShowAppMessage("Please Select Manufacture");
                        return;
                    }
                    if (cmboStandard.SelectedValue == null || (int)cmboStandard.SelectedValue == 0)
                    {
                        ShowAppMessage("Please Select Standard");
                        return;
                    }
                    if (CombLocations.SelectedValue == null || (int)CombLocations.SelectedValue == 0)
                    {
                        ShowAppMessage("Please Select Location");
                        return;
                    }
                    // Uniqueness is checked before emptiness, so a blank serial number is also
                    // passed to SerialNumberExists before the "Please Enter Serial Number" branch
                    // can run.
                    if(UTGItemInspectionEditViewModel.SerialNumberExists(txtSerialNumber.Text))
                    {
                        ShowAppMessage("Serial Number Alrady Exist.");
                        return;
                    }
                    if (!string.IsNullOrEmpty(txtSerialNumber.Text))
                    {
                        // Save runs first so the grid rows and combo ids are in selectedRow;
                        // PrepareNewInspection then receives the login id and the job id parsed
                        // from Validations.ComboJobID before the row is written.
                        Save();
                        UTGItemInspectionEditViewModel.PrepareNewInspection(
                            selectedRow,
                            LoginModel.ID,
                            Convert.ToInt32(Validations.ComboJobID));
                        SavetoServer();
                    }
                    else
                    {
                        ShowAppMessage("Please Enter Serial Number");
                    }
                }
                else
                    ShowAppMessage("Resolve Errors Please");
            }
            catch (Exception ex)
            {
                ShowAppMessage(ex.Message);
            }
        }

        /// <summary>
        /// Prepares the row, loads its readings, selects the combos and loads media. It sets
        /// _loadingSelection but never clears it; in the constructor the finally block does that.
        /// Any exception marks the form as failed through Checker and shows the message instead of
        /// propagating.
        /// </summary>
        public void FetchData()
        {
            try
            {
                UTGItemInspectionEditViewModel.PrepareRow(selectedRow);
                LoadReadings();  // Load UTG readings
                _loadingSelection = true;
                SelectComboValue(ItemTypeComboBox, selectedRow.ItemtypeId);
                if (ItemTypeComboBox.SelectedItem is UTG_ItemTypes itemType)
                {
                    PopulateManufacturers(itemType.ItemTypeID);
                    PopulateStandards(itemType.ItemTypeID);
                }
                SelectComboValue(cmboManufacturer, selectedRow.ManufacturerId);
                SelectComboValue(cmboStandard, selectedRow.StandardId);
                SelectComboValue(CombLocations, selectedRow.LocationId);
                SelectComboValue(CmboInspector, selectedRow.InspectorId);
                Media?.Load(selectedRow.UTGInspectionId, selectedRow.SyncId);
            }
            catch (Exception ex)
            {
                // -1 matches neither save path, so the save button only shows "Resolve Errors
                // Please" for a form that failed to load.
                Checker = -1;
                ShowAppMessage($"Error loading inspection: {ex.Message}");
            }
        }
        /// <summary>
        /// In add mode with no rows on the record, it skips the store and keeps an empty
        /// collection. Otherwise it loads rows by inspection id and sync id; in add mode, rows
        /// already carried on the record win when the store returns none. Blank serial and position
        /// values are then filled from each other.
        /// </summary>
        private void LoadReadings()
        {
            if (isAdding && (selectedRow.UTGMeasurements == null || selectedRow.UTGMeasurements.Count == 0))
            {
                // Here selectedRow.UTGMeasurements is null or empty, so an existing empty
                // collection on the row is reused; otherwise the collection created in the
                // constructor is used.
                UTGMeasurements = selectedRow.UTGMeasurements ?? UTGMeasurements ?? new ObservableCollection<UTGMeasurement>();
                selectedRow.UTGMeasurements = UTGMeasurements;
                BindMeasurementsGrid();
                return;
            }

            var readingsList = UTGItemInspectionEditViewModel.LoadMeasurements(
                selectedRow.UTGInspectionId,
                selectedRow.SyncId) ?? new ObservableCollection<UTGMeasurement>();

            if (isAdding && selectedRow.UTGMeasurements != null
                && selectedRow.UTGMeasurements.Count > 0
                && readingsList.Count == 0)
            {
                UTGMeasurements = selectedRow.UTGMeasurements;
            }
            else
            {
                UTGMeasurements = readingsList;
            }

            // Example: SerialNumber "" and PointNPosition "P3" both become "P3"; a row with both
            // blank stays blank.
            foreach (var measurement in UTGMeasurements)
            {
                if (string.IsNullOrWhiteSpace(measurement.SerialNumber))
                    measurement.SerialNumber = measurement.PointNPosition;
                if (string.IsNullOrWhiteSpace(measurement.PointNPosition))
                    measurement.PointNPosition = measurement.SerialNumber;
            }

            // Row and grid now share one instance, which CurrentState later reads through the row.
            selectedRow.UTGMeasurements = UTGMeasurements;
            BindMeasurementsGrid();
        }

        /// <summary>
        /// Reassigns ItemsSource only when the instance differs, so calling it repeatedly does not
        /// reset the grid's current cell or scroll position.
        /// </summary>
        private void BindMeasurementsGrid()
        {
            if (dgUTGMeasurements is not null && !ReferenceEquals(dgUTGMeasurements.ItemsSource, UTGMeasurements))
                dgUTGMeasurements.ItemsSource = UTGMeasurements;
        }

        /// <summary>
        /// Matches the wanted id to an item by comparing both as whole numbers parsed from their
        /// text, so int, long and numeric strings compare equal; for example wanted 5 matches an
        /// item whose value is 5L or "5". A null, non-numeric or zero value clears the selection
        /// instead.
        /// </summary>
        private static void SelectComboValue(ComboBox? combo, object? value)
        {
            if (combo is null) return;
            if (value is null || !long.TryParse(Convert.ToString(value), out var wanted) || wanted == 0)
            {
                // SetCurrentValue changes the selection without replacing a binding set on the
                // property, so the combo's bindings keep working.
                combo.SetCurrentValue(Selector.SelectedIndexProperty, -1);
                return;
            }
            string valuePath = combo.SelectedValuePath;
            foreach (var item in combo.Items)
            {
                object? candidate = item;
                // DataRowView items are read by the column named in SelectedValuePath; any other
                // item by a public property of that name through reflection. Without a value path
                // the item itself is compared.
                if (item is DataRowView rowView && !string.IsNullOrEmpty(valuePath)
                    && rowView.Row.Table.Columns.Contains(valuePath))
                {
                    candidate = rowView[valuePath];
                }
                else if (!string.IsNullOrEmpty(valuePath) && item is not null)
                {
                    PropertyInfo? property = item.GetType().GetProperty(valuePath);
                    candidate = property?.GetValue(item, null);
                }
                // DBNull and values that do not parse are skipped, so rows with an empty key never
                // match.
                if (candidate is not null && candidate != DBNull.Value
                    && long.TryParse(Convert.ToString(candidate), out var stored) && stored == wanted)
                {
                    combo.SetCurrentValue(Selector.SelectedItemProperty, item);
                    return;
                }
            }
            // When no item matched, WPF resolves the value itself; if that throws, the selection
            // is cleared.
            try { combo.SetCurrentValue(Selector.SelectedValueProperty, wanted); }
            catch { combo.SelectedIndex = -1; }
        }

        /// <summary>
        /// Does the same send as SavetoServer's online branch: the returned id is stored only when
        /// it is positive, so a failed send keeps any earlier id.
        /// </summary>
        public async Task SendJsonDataAsync()
        {
            var entityId = await UTGItemInspectionEditViewModel.SendInspectionAsync(selectedRow);
            if (entityId > 0)
                ItemIdforImage = entityId;
        }
        /// <summary>
        /// Errors are shown here and not rethrown.
        /// </summary>
        public void SaveLocally()
        {
            try
            {
                UTGItemInspectionEditViewModel.SaveLocal(selectedRow, isAdding, isEditing);
            }
            catch (Exception ex)
            {
                ShowAppMessage(ex.Message);
            }
        }
        /// <summary>
        /// Shows a progress window and writes locally before any network call. When online it sends
        /// the record, uploads pending images, refreshes the inspection list and reports synced or
        /// not from the returned id. Offline it still starts the image upload, then reports an
        /// offline save. Both branches close the form; on an exception only the error is shown and
        /// the form stays open.
        /// </summary>
        public async void SavetoServer()
        {
            var progressBar = new Views.frmProgressBar();
            progressBar.Progress = 0;
            progressBar.Show();
            progressBar.Start();

            try
            {
                // Connectivity is checked once at the start; a connection lost afterwards shows up
                // as an exception in the send or refresh calls.
                bool isOnline = Classes.InternetChecker.CheckForInternetConnection();
                // Always save locally first so the record exists even if the API call fails.
                UTGItemInspectionEditViewModel.SaveLocal(selectedRow, isAdding, isEditing);
                // The progress values 0, 30, 70 and 100 only mark steps; they are not measured
                // from actual transfer.
                progressBar.Progress = 30;

                if (isOnline)
                {
                    var entityId = await UTGItemInspectionEditViewModel.SendInspectionAsync(selectedRow);
                    if (entityId > 0)
                        ItemIdforImage = entityId;
                    progressBar.Progress = 70;
                    // UploadImagesAsync does not use its argument; the media view model picks up
                    // the id through the ItemIdforImage delegate, which is why the id is stored
                    // before this call.
                    await UploadImagesAsync(ItemIdforImage != 0 ? ItemIdforImage : selectedRow.UTGInspectionId);
                    await ItemInspectionService.UTG_Item_InspectionsApi();
                    progressBar.Progress = 100;

                    // Keeps the bar visible at 100 for one second before it is closed and the
                    // result box appears.
                    await Task.Delay(1000);
                    progressBar.Close();
                    ShowSaveResult(entityId > 0
                        ? "Item Saved and Synced Successfully."
                        : "Item not Synced. Please Sync Later");
                    CloseForm();
                }
                else
                {
                    await UploadImagesAsync(ItemIdforImage != 0 ? ItemIdforImage : selectedRow.UTGInspectionId);
                    progressBar.Progress = 100;
                    await Task.Delay(1000);
                    progressBar.Close();
                    var popup = new Views.frmMessageBox();
                    popup.Message = "The Record saved offline. Internet is not available now, it will sync only once there is active internet connection.";
                    popup.BoxTitle = "Inspection Management System";
                    popup.SubmitText = "Ok";
                    popup.CancelText = "Cancel";
                    popup.ShowDialog();
                    CloseForm();
                }
            }
            catch (Exception ex)
            {
                // Closing is wrapped so that a failure to close cannot replace the original error
                // that is shown next.
                try { progressBar.Close(); } catch { }
                var popup = new Views.frmMessageBox();
                popup.Message = ex.Message;
                popup.BoxTitle = "Inspection Management System";
                popup.SubmitText = "Ok";
                popup.CancelText = "";
                popup.ShowDialog();
            }
        }
        private static void ShowSaveResult(string message)
        {
            var popup = new Views.frmMessageBox();
            popup.Message = message;
            popup.BoxTitle = "Inspection Management System";
            popup.SubmitText = "Ok";
            popup.CancelText = "";
            popup.ShowDialog();
        }
        /// <summary>
        /// Commits the cell edit and then the row edit so that text still being typed reaches the
        /// bound measurement before it is read. It then links the collection and copies combo ids
        /// into the row; nothing is persisted here.
        /// </summary>
        public void Save()
        {
            dgUTGMeasurements.CommitEdit(DataGridEditingUnit.Cell, true);
            dgUTGMeasurements.CommitEdit(DataGridEditingUnit.Row, true);

            if (selectedRow is not null && UTGMeasurements is not null)
                selectedRow.UTGMeasurements = UTGMeasurements;

            ApplyComboSelection();
        }

        /// <summary>
        /// Captures the baseline only in edit mode. ContextIdle runs it after pending bindings and
        /// layout have been processed, so the snapshot holds the loaded values rather than a
        /// half-filled form. In add mode _originalState stays null.
        /// </summary>
        private void Editor_Loaded(object sender, RoutedEventArgs e)
        {
            if (Checker != 0) return;
            Dispatcher.BeginInvoke(new Action(CaptureOriginal),
                System.Windows.Threading.DispatcherPriority.ContextIdle);
        }

        private void CaptureOriginal()
        {
            if (_originalCaptured) return;
            _originalCaptured = true;
            _originalState = CurrentState();
        }

        /// <summary>
        /// With no snapshot the form counts as changed, so the save goes ahead rather than closing
        /// silently.
        /// </summary>
        private bool HasUnsavedChanges()
        {
            if (_originalState is null) return true;
            return !string.Equals(_originalState, CurrentState(), StringComparison.Ordinal);
        }

        /// <summary>
        /// Builds a comparable text of the row. Ids and trimmed strings are joined by '|', dates
        /// are reduced to the day, each measurement row becomes one line with '~' separators, and
        /// images are sorted by SyncId then path so their order does not matter. Only the fields
        /// listed here take part; changing any other property of the row, or only whitespace at
        /// either end of a value, does not count as a change. A reordering of measurement rows does
        /// count.
        /// </summary>
        private string CurrentState()
        {
            var row = selectedRow;
            var sb = new StringBuilder();
            if (row is not null)
            {
                // A null nullable id appends nothing, so null and a missing value give the same
                // text between the separators.
                sb.Append(row.ItemtypeId).Append('|');
                sb.Append(row.ManufacturerId).Append('|');
                sb.Append(row.StandardId).Append('|');
                sb.Append(row.LocationId).Append('|');
                sb.Append(row.InspectorId).Append('|');
                sb.Append(Clean(row.SerialNumber)).Append('|');
                sb.Append(Clean(row.Revision)).Append('|');
                sb.Append(Clean(row.ExecutedService)).Append('|');
                sb.Append(Clean(row.TestExamExecuted)).Append('|');
                sb.Append(Clean(row.InspectLineSys)).Append('|');
                sb.Append(Clean(row.Wo)).Append('|');
                sb.Append(Clean(row.Results)).Append('|');
                sb.Append(Clean(row.TypeAndTag)).Append('|');
                sb.Append(Clean(row.Transducer)).Append('|');
                sb.Append(Clean(row.CalibrationBlock)).Append('|');
                sb.Append(Clean(row.CalibrationValidity)).Append('|');
                sb.Append(Clean(row.RevisionReason)).Append('|');
                sb.Append(Clean(row.RevisionReviewNo)).Append('|');
                sb.Append(Clean(row.Comments)).Append('|');
                sb.Append(Clean(row.Equipment)).Append('|');
                sb.Append(Clean(row.ManufactureYear)).Append('|');
                sb.Append(Clean(row.DesignPressure)).Append('|');
                sb.Append(Clean(row.DesignTemperature)).Append('|');
                sb.Append(Clean(row.MaterialSpecification)).Append('|');
                sb.Append(Clean(row.Feature)).Append('|');
                sb.Append(Clean(row.HighestCorrosionRate)).Append('|');
                sb.Append(Clean(row.LowestRemainingLife)).Append('|');
                sb.Append(Clean(row.Piping)).Append('|');
                sb.Append(Clean(row.CorrosionRate)).Append('|');
                sb.Append(Clean(row.RemainingLife)).Append('|');
                sb.Append(Clean(row.External)).Append('|');
                sb.Append(Clean(row.Internal)).Append('|');
                sb.Append(Clean(row.ThicknessRange)).Append('|');
                sb.Append(Clean(row.Technique)).Append('|');
                sb.Append(Clean(row.InstrumentManufacturer)).Append('|');
                sb.Append(Clean(row.InstrumentModel)).Append('|');
                sb.Append(Clean(row.InstrumentSerialNumber)).Append('|');
                sb.Append(Clean(row.TransducerManufacturer)).Append('|');
                sb.Append(Clean(row.TransducerModelFrequency)).Append('|');
                sb.Append(Clean(row.TransducerSerialNumber)).Append('|');
                sb.Append(Clean(row.CalibrationBlockIdentification)).Append('|');
                sb.Append(Clean(row.CalibrationCertificate)).Append('|');
                sb.Append(Clean(row.MeasuredPartTemperature)).Append('|');
                sb.Append(Clean(row.MeasuredSurfaceCondition)).Append('|');
                sb.Append(Clean(row.Couplant)).Append('|');
                sb.Append(Clean(row.DesignLife)).Append('|');
                sb.Append(Day(row.CalibrationDate)).Append('|');
                sb.Append(Day(row.Insp_Date)).Append('|');
                sb.Append(Day(row.Next_Insp_Date)).Append('|');
                sb.Append(Day(row.Insp_Start_Date)).Append('|');
                sb.Append(Day(row.Insp_End_Date)).Append('|');
                sb.Append(Day(row.RevisionDate)).Append('|');
                sb.Append(Day(row.DeadlineForUTM)).Append('|');

                if (row.UTGMeasurements is not null)
                {
                    foreach (var measurement in row.UTGMeasurements)
                    {
                        // Falls back to PointNPosition only when SerialNumber is null; an empty
                        // serial string is used as is.
                        sb.Append(Clean(measurement.SerialNumber ?? measurement.PointNPosition)).Append('~');
                        sb.Append(Clean(measurement.Drawing)).Append('~');
                        sb.Append(Clean(measurement.CorrosionLoop)).Append('~');
                        sb.Append(Clean(measurement.Piping)).Append('~');
                        sb.Append(Clean(measurement.TNominal)).Append('~');
                        sb.Append(Clean(measurement.LastThickness)).Append('~');
                        sb.Append(Clean(measurement.CurrentThickness)).Append('~');
                        sb.Append(Clean(measurement.MinThickness)).Append('~');
                        sb.Append(Clean(measurement.Difference)).Append('~');
                        sb.Append(Clean(measurement.CorrosionRate)).Append('~');
                        sb.Append(Clean(measurement.RemainingLife)).Append('~');
                        sb.Append(Clean(measurement.Laudo)).Append('~');
                        sb.Append(Clean(measurement.SEC)).Append('\n');
                    }
                }

                // When Media is null no image lines are written, so the comparison then covers the
                // row and measurements only.
                if (Media is not null)
                {
                    foreach (var picture in Media.AllImages().OrderBy(p => p.SyncId).ThenBy(p => p.PicturePath))
                    {
                        sb.Append(picture.SyncId).Append('~');
                        sb.Append(Clean(picture.PicturePath)).Append('~');
                        sb.Append(Clean(picture.Comments)).Append('~');
                        sb.Append(picture.IsSketch).Append('\n');
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Null and whitespace-only values both become empty, so a cleared field compares equal to
        /// one that was never set.
        /// </summary>
        private static string Clean(string? value) => value?.Trim() ?? string.Empty;

        /// <summary>
        /// Null and DateTime.MinValue both map to empty, and the time of day is dropped; two values
        /// on the same day with different times compare equal.
        /// </summary>
        private static string Day(DateTime? value)
        {
            return value is null || value.Value == DateTime.MinValue
                ? string.Empty
                : value.Value.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// Overwrites a row id only when its combo yields a positive id; a cleared combo leaves the
        /// earlier id in the row instead of resetting it.
        /// </summary>
        private void ApplyComboSelection()
        {
            var itemTypeId = ComboId(ItemTypeComboBox);
            if (itemTypeId is not null)
                selectedRow.ItemtypeId = itemTypeId.Value;

            var manufacturerId = ComboId(cmboManufacturer);
            if (manufacturerId is not null) selectedRow.ManufacturerId = manufacturerId;

            var standardId = ComboId(cmboStandard);
            if (standardId is not null) selectedRow.StandardId = standardId;

            var locationId = ComboId(CombLocations);
            if (locationId is not null) selectedRow.LocationId = locationId;

            var inspectorId = ComboId(CmboInspector);
            if (inspectorId is not null) selectedRow.InspectorId = inspectorId.Value;
        }

        /// <summary>
        /// Accepts a selected value whose text parses as a whole number from 1 to int.MaxValue.
        /// Null, DBNull, zero, negatives, non-numeric text and larger numbers such as 3000000000
        /// give null.
        /// </summary>
        private static int? ComboId(System.Windows.Controls.ComboBox? combo)
        {
            if (combo?.SelectedValue is null || combo.SelectedValue == DBNull.Value)
                return null;

            return long.TryParse(Convert.ToString(combo.SelectedValue), out var value) && value > 0 && value <= int.MaxValue
                ? (int)value
                : null;
        }
        /// <summary>
        /// Reloads the media for the given ids; errors are shown in a standard WPF message box, not
        /// in the application's own popup.
        /// </summary>
        public void LoadImages(int inspectionId, string syncId)
        {
            try
            {
                Media?.Load(inspectionId, syncId);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error loading images: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Index 1 is the sketch tab; binding the sketch panel waits until that tab is first shown
        /// or a file is dropped.
        /// </summary>
        private void UtgMediaTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (UtgMediaTabs is not null && UtgMediaTabs.SelectedIndex == 1)
                EnsureUtgSketchPanelBound();
        }

        /// <summary>
        /// Runs once and only when both the panel and Media exist; a call before Media is created
        /// leaves the flag false, so a later call can still bind.
        /// </summary>
        private void EnsureUtgSketchPanelBound()
        {
            if (_utgSketchPanelBound || UtgSketchPanel is null || Media is null)
                return;
            UtgSketchPanel.ItemsSource = Media.Sketches;
            _utgSketchPanelBound = true;
        }

        /// <summary>
        /// The id argument is not used; the view model gets the id through its delegate. With no
        /// Media an already completed task is returned.
        /// </summary>
        public Task UploadImagesAsync(int itemId)
        {
            return Media?.UploadPendingAsync() ?? Task.CompletedTask;
        }

        /// <summary>
        /// Prepares the collection and grid, then commits pending edits so the emptiness check sees
        /// the latest typing. If any row is still completely blank, it focuses that row instead of
        /// adding another, so at most one blank row exists. The new row gets creation and
        /// modification stamps from the current login.
        /// </summary>
        private void AddUTGRowButton_Click(object sender, RoutedEventArgs e)
        {
            if (UTGMeasurements == null)
            {
                UTGMeasurements = new ObservableCollection<UTGMeasurement>();
                if (selectedRow != null)
                    selectedRow.UTGMeasurements = UTGMeasurements;
            }
            BindMeasurementsGrid();

            dgUTGMeasurements.CommitEdit(DataGridEditingUnit.Cell, true);
            dgUTGMeasurements.CommitEdit(DataGridEditingUnit.Row, true);

            var emptyRow = UTGMeasurements.FirstOrDefault(IsMeasurementEmpty);
            if (emptyRow is not null)
            {
                ShowAppMessage("Please fill the current measurement row before adding another.");
                FocusMeasurementCell(emptyRow);
                return;
            }

            // Create a new UTGMeasurement with default or blank values
            var newMeasurement = new UTGMeasurement
            {
                CreatedOn = DateTime.Now,
                ModifiedOn = DateTime.Now,
                CreatedBy = LoginModel.ID,
                ModifiedBy = LoginModel.ID,
                SyncId = "0"
            };
            // When LoginModel.ID is blank the creator falls back to GetLoginParameter.UserId, and
            // the modifier then copies the creator.
            if (string.IsNullOrWhiteSpace(newMeasurement.CreatedBy))
                newMeasurement.CreatedBy = GetLoginParameter.UserId;
            if (string.IsNullOrWhiteSpace(newMeasurement.ModifiedBy))
                newMeasurement.ModifiedBy = newMeasurement.CreatedBy;

            // Add the new row to the DataGrid
            UTGMeasurements.Add(newMeasurement);
            FocusMeasurementCell(newMeasurement);
        }

        /// <summary>
        /// A row counts as empty only when all fourteen text fields are null or whitespace; one
        /// filled field makes it non-empty. A null row is treated as empty.
        /// </summary>
        private static bool IsMeasurementEmpty(UTGMeasurement row)
        {
            if (row is null) return true;
            return string.IsNullOrWhiteSpace(row.SerialNumber)
                && string.IsNullOrWhiteSpace(row.PointNPosition)
                && string.IsNullOrWhiteSpace(row.Drawing)
                && string.IsNullOrWhiteSpace(row.CorrosionLoop)
                && string.IsNullOrWhiteSpace(row.Piping)
                && string.IsNullOrWhiteSpace(row.TNominal)
                && string.IsNullOrWhiteSpace(row.LastThickness)
                && string.IsNullOrWhiteSpace(row.CurrentThickness)
                && string.IsNullOrWhiteSpace(row.MinThickness)
                && string.IsNullOrWhiteSpace(row.Difference)
                && string.IsNullOrWhiteSpace(row.CorrosionRate)
                && string.IsNullOrWhiteSpace(row.RemainingLife)
                && string.IsNullOrWhiteSpace(row.Laudo)
                && string.IsNullOrWhiteSpace(row.SEC);
        }

        /// <summary>
        /// Selects and scrolls to the row at once, then repeats the selection and starts editing at
        /// Background priority. This runs after the grid has processed the collection change and
        /// laid out the row, so BeginEdit has a cell to act on. Nothing happens when the grid has
        /// no columns.
        /// </summary>
        private void FocusMeasurementCell(UTGMeasurement row)
        {
            if (row is null || dgUTGMeasurements.Columns.Count == 0) return;
            // The first column is assumed to be the one to edit; the deferred action reads
            // Columns[0] again in case the columns changed meanwhile.
            var firstEditableColumn = dgUTGMeasurements.Columns[0];
            dgUTGMeasurements.SelectedItem = row;
            dgUTGMeasurements.ScrollIntoView(row, firstEditableColumn);
            dgUTGMeasurements.CurrentCell = new DataGridCellInfo(row, firstEditableColumn);
            dgUTGMeasurements.Dispatcher.BeginInvoke(new Action(() =>
            {
                dgUTGMeasurements.Focus();
                dgUTGMeasurements.SelectedItem = row;
                dgUTGMeasurements.CurrentCell = new DataGridCellInfo(row, dgUTGMeasurements.Columns[0]);
                dgUTGMeasurements.BeginEdit();
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Finds the row through the button's DataContext, asks for confirmation, then deletes it
        /// from storage. The row is removed from the grid only after the delete succeeds, so a
        /// failure leaves it visible and shows the error.
        /// </summary>
        private async void UTGItemDeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (sender is not Button button) return;
            if (button.DataContext is not UTGMeasurement item)
            {
                var invalid = new Views.frmMessageBox();
                invalid.Message = "Invalid row selected for deletion.";
                invalid.BoxTitle = "Inspection Management System";
                invalid.SubmitText = "Ok, Got It";
                invalid.CancelText = "";
                invalid.ShowDialog();
                return;
            }

            var confirm = new Views.frmMessageBox();
            confirm.Message = "Are you sure you want to delete this measurement?";
            confirm.BoxTitle = "Inspection Management System - CONFIRMATION";
            confirm.SubmitText = "Yes, Delete";
            confirm.CancelText = "No, Keep";
            confirm.ShowDialog();
            if (!confirm.OkClicked) return;

            try
            {
                await UTGItemInspectionEditViewModel.DeleteMeasurementAsync(item);
                UTGMeasurements.Remove(item);
            }
            catch (Exception ex)
            {
                var err = new Views.frmMessageBox();
                err.Message = $"Error deleting measurement: {ex.Message}";
                err.BoxTitle = "Inspection Management System";
                err.SubmitText = "Ok, Got It";
                err.CancelText = "";
                err.ShowDialog();
            }
        }

        /// <summary>
        /// Opens the item-type editor with a view model for the "UTG" category, which is null when
        /// no category of that name exists. On completion the dialog is closed; a sender that is
        /// not an ItemTypeModel counts as failure, and any other result reloads the item types and
        /// selects the new one.
        /// </summary>
        private void AddItemType_Click(object sender, RoutedEventArgs e)
        {
            var frm_item_type = new Views.frmAddEditItemType();
            var vm = new LiftingGear_Windows.ViewModels.ItemTypeViewModel(CategoryNamed("UTG"));

            vm.CurrentModel.IsNew = true;
            vm.PopupModel.ItemType.IsNew = true;

            vm.OnCompleted += (s, args) =>
            {
                // Marshals onto the UI thread because the handler closes a window and changes
                // combos, which must happen on the dispatcher's thread.
                Dispatcher.Invoke(() =>
                {
                    frm_item_type.Close();

                    if (s is not DORVERIX.Entities.ItemTypeModel created)
                    {
                        var err = new Views.frmMessageBox();
                        err.Message = "Process Not Completed Successfully";
                        err.BoxTitle = "Inspection Management System";
                        err.SubmitText = "OK";
                        err.CancelText = "Cancel";
                        err.ShowDialog();
                        return;
                    }

                    ReloadItemTypes(created);
                });
            };

            frm_item_type.DataContext = vm;
            frm_item_type.ShowDialog();
        }

        /// <summary>
        /// Matches the category name after trimming and ignoring case; returns null when Get
        /// returns null or no name matches.
        /// </summary>
        private static DORVERIX.Entities.CategoryModel? CategoryNamed(string name)
        {
            var categories = new Category().Get(null);
            if (categories is null) return null;
            return categories.FirstOrDefault(c =>
                c is not null
                && string.Equals((c.CategoryName ?? string.Empty).Trim(), name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Needs a chosen item type, because manufacturers are loaded per item type. The names
        /// present before the popup opens are recorded so the entry added in the popup can be found
        /// and selected after the list is refilled. Completion refills the list whatever the
        /// popup's result was.
        /// </summary>
        private void AddManufacturer_Click(object sender, RoutedEventArgs e)
        {
            if (ItemTypeComboBox.SelectedItem is not UTG_ItemTypes selected)
            {
                var msgWindow = new Views.frmMessageBox();
                msgWindow.Message = "Please select Item Type first.";
                msgWindow.BoxTitle = "Inspection Management System";
                msgWindow.SubmitText = "Ok, Got It";
                msgWindow.CancelText = "";
                msgWindow.ShowDialog();
                return;
            }

            // Names are compared ignoring case, so a new manufacturer whose name differs from an
            // existing one only in case is not found and not selected.
            var previousNames = ManufacturerNames();
            var popup = new Views.Popups.frmNewManufacturerPopup();
            var vm = new ItemTypeManufacturerViewModel(UTGItemInspectionEditViewModel.ItemTypeForPopup(selected));
            vm.OnCompleted += (s, args) =>
            {
                Dispatcher.Invoke(() =>
                {
                    try { popup.Close(); } catch { }
                    PopulateManufacturers(selected.ItemTypeID);
                    SelectNewManufacturer(previousNames);
                });
            };
            popup.DataContext = vm;
            popup.ShowDialog();
        }

        /// <summary>
        /// The item type is optional here. Without one the standards list is not refilled, so
        /// SelectNewStandard compares against the unchanged list and selects nothing.
        /// </summary>
        private void AddStandard_Click(object sender, RoutedEventArgs e)
        {
            var selected = ItemTypeComboBox.SelectedItem as UTG_ItemTypes;
            var previousNames = StandardNames();
            var popup = new Views.frmAddUpdateStandards();
            var vm = new StandardsViewModel(UTGItemInspectionEditViewModel.ItemTypeForPopup(selected));
            vm.OnCompleted += (s, args) =>
            {
                Dispatcher.Invoke(() =>
                {
                    popup.Close();
                    if (selected is not null)
                        PopulateStandards(selected.ItemTypeID);
                    SelectNewStandard(previousNames);
                });
            };
            popup.DataContext = vm;
            popup.ShowDialog();
        }
        /// <summary>
        /// Records the existing location names, ignoring case, then opens the location editor in
        /// add mode. A null sender on completion counts as failure; otherwise the list is reloaded
        /// and the first name not in the earlier set is selected.
        /// </summary>
        private void AddLocation_Click(object sender, RoutedEventArgs e)
        {
            var previousNames = new HashSet<string>(
                Locations is not null ? Locations.Select(x => x.name ?? string.Empty) : Enumerable.Empty<string>(),
                StringComparer.OrdinalIgnoreCase);
            var frm_Location = new Views.frmAddEditLocation();
            var vm = new LiftingGear_Windows.ViewModels.LocationViewModel(true);
            vm.IsAddNew = true;
            vm.OnCompleted += (s, args) =>
            {
                Dispatcher.Invoke(() =>
                {
                    frm_Location.Close();
                    if (s is null)
                    {
                        var err = new Views.frmMessageBox();
                        err.Message = "Process Not Completed Successfully";
                        err.BoxTitle = "Inspection Management System";
                        err.SubmitText = "OK";
                        err.CancelText = "Cancel";
                        err.ShowDialog();
                        return;
                    }
                    ReloadLocations(previousNames);
                });
            };
            frm_Location.DataContext = vm;
            frm_Location.ShowDialog();
        }

        /// <summary>
        /// Refills the same ItemTypes instance so the bound combo keeps its source. It selects the
        /// created type by id, or by name when the id is not positive. The handler is suppressed
        /// during the selection, so manufacturers and standards are reloaded explicitly for
        /// whatever ended up selected.
        /// </summary>
        private void ReloadItemTypes(DORVERIX.Entities.ItemTypeModel created)
        {
            ItemTypes ??= new ObservableCollection<UTG_ItemTypes>();
            ItemTypes.Clear();
            foreach (var t in GetItemTypes()) ItemTypes.Add(t);

            _loadingSelection = true;
            if (created.ItemTypeID > 0)
                SelectComboValue(ItemTypeComboBox, created.ItemTypeID);
            else
            {
                var match = ItemTypes.FirstOrDefault(x => string.Equals(x.Name, created.Name, StringComparison.OrdinalIgnoreCase));
                ItemTypeComboBox.SelectedItem = match;
            }
            _loadingSelection = false;

            var sel = ItemTypeComboBox.SelectedItem as UTG_ItemTypes;
            if (sel is not null)
            {
                PopulateManufacturers(sel.ItemTypeID);
                PopulateStandards(sel.ItemTypeID);
            }
        }

        /// <summary>
        /// Collects the current manufacturer names, ignoring case and skipping blank names, as the
        /// baseline for SelectNewManufacturer.
        /// </summary>
        private HashSet<string> ManufacturerNames()
        {
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (cmboManufacturer.Items is null) return names;
            foreach (var item in cmboManufacturer.Items)
            {
                if (item is UTG_Manufactures m && !string.IsNullOrWhiteSpace(m.ManufactureName))
                    names.Add(m.ManufactureName);
            }
            return names;
        }

        /// <summary>
        /// Selects the first manufacturer whose name was not in the earlier set; when every name
        /// was already present, the selection is left as it is.
        /// </summary>
        private void SelectNewManufacturer(HashSet<string> previousNames)
        {
            foreach (var item in cmboManufacturer.Items)
            {
                if (item is UTG_Manufactures m
                    && !previousNames.Contains(m.ManufactureName ?? string.Empty))
                {
                    // Force re-selection so the bound selectedRow is updated
                    cmboManufacturer.SetCurrentValue(Selector.SelectedItemProperty, null);
                    cmboManufacturer.SetCurrentValue(Selector.SelectedItemProperty, m);
                    return;
                }
            }
        }

        /// <summary>
        /// Same baseline as ManufacturerNames, for the standards combo.
        /// </summary>
        private HashSet<string> StandardNames()
        {
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var item in cmboStandard.Items)
            {
                if (item is UTG_Standards s && !string.IsNullOrWhiteSpace(s.Name))
                    names.Add(s.Name);
            }
            return names;
        }

        /// <summary>
        /// Clears and then sets the selection, so a change is raised even when the same item was
        /// already selected; when no new name is found nothing changes.
        /// </summary>
        private void SelectNewStandard(HashSet<string> previousNames)
        {
            foreach (var item in cmboStandard.Items)
            {
                if (item is UTG_Standards s
                    && !previousNames.Contains(s.Name ?? string.Empty))
                {
                    cmboStandard.SetCurrentValue(Selector.SelectedItemProperty, null);
                    cmboStandard.SetCurrentValue(Selector.SelectedItemProperty, s);
                    return;
                }
            }
        }

        /// <summary>
        /// Refills the same Locations instance from GetEditLocations for the current rig id, then
        /// selects the first location whose name was not in the earlier set. When none is new or
        /// its id is null, the selection is left alone.
        /// </summary>
        private void ReloadLocations(HashSet<string> previousNames)
        {
            Locations ??= new ObservableCollection<LocationList>();

            Locations.Clear();
            foreach (var l in UtgInspectionLookup.GetEditLocations(Models.FetchDataParam.rigId))
                Locations.Add(l);

            var created = Locations.FirstOrDefault(x => !previousNames.Contains(x.name ?? string.Empty));
            if (created?.id is int cid) SelectComboValue(CombLocations, cid);
        }

        /// <summary>
        /// With the drop-down open the wheel scrolls the list as usual; otherwise the event is
        /// re-raised on the nearest ancestor ScrollViewer, and is simply swallowed when there is
        /// none.
        /// </summary>
        private void LocationCombo_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (sender is not ComboBox combo || combo.IsDropDownOpen) return;
            // Scroll the enclosing form instead of changing the selection.
            e.Handled = true;
            var scrollViewer = FindScrollViewer(combo);
            if (scrollViewer is null) return;
            var forwarded = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = UIElement.MouseWheelEvent,
                Source = scrollViewer
            };
            scrollViewer.RaiseEvent(forwarded);
        }

        /// <summary>
        /// Walks up the visual tree from the given element, including the element itself, and
        /// returns the first ScrollViewer or null.
        /// </summary>
        private static ScrollViewer? FindScrollViewer(DependencyObject? child)
        {
            while (child is not null)
            {
                if (child is ScrollViewer viewer) return viewer;
                child = VisualTreeHelper.GetParent(child);
            }
            return null;
        }
        /// <summary>
        /// Changing the item type refills the manufacturer and standard lists; clearing those
        /// collections drops their current selections, so the user has to choose them again.
        /// </summary>
        private void ItemTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_loadingSelection) return;
            if (ItemTypeComboBox.SelectedItem is UTG_ItemTypes itemType)
            {
                int selectedItemTypeId = itemType.ItemTypeID;
                PopulateManufacturers(selectedItemTypeId);
                PopulateStandards(selectedItemTypeId);
            }
        }

        /// <summary>
        /// Clears and refills the same collection, then sets ItemsSource and the value and display
        /// paths on every call, which SelectComboValue and ComboId rely on to find ManufactureId.
        /// Clearing the items drops the combo's selection, which is why the callers reselect
        /// afterwards.
        /// </summary>
        public void PopulateManufacturers(int itemTypeId)
        {
            Manufactures ??= new ObservableCollection<UTG_Manufactures>();
            Manufactures.Clear();
            foreach (var m in UtgInspectionLookup.GetManufacturers(itemTypeId, true))
                Manufactures.Add(m);

            cmboManufacturer.ItemsSource = Manufactures;
            cmboManufacturer.SelectedValuePath = "ManufactureId";
            cmboManufacturer.DisplayMemberPath = "ManufactureName";

            OnPropertyChanged(nameof(Manufactures));
        }
        /// <summary>
        /// Works like PopulateManufacturers, with StandardID as the value path; callers reselect
        /// after it because the refill drops the selection.
        /// </summary>
        public void PopulateStandards(int itemTypeId)
        {
            Standards ??= new ObservableCollection<UTG_Standards>();
            Standards.Clear();
            foreach (var s in UtgInspectionLookup.GetStandards(itemTypeId))
                Standards.Add(s);

            cmboStandard.ItemsSource = Standards;
            cmboStandard.SelectedValuePath = "StandardID";
            cmboStandard.DisplayMemberPath = "Name";
            OnPropertyChanged(nameof(Standards));
        }

        /// <summary>
        /// Builds the text as it would read after the keystroke, with the selection replaced, and
        /// allows it when it parses as a number or would parse once a "0" is appended. This lets
        /// partial entries through: "-" becomes "-0" and "1e" becomes "1e0", both valid.
        /// </summary>
        private void NumericOnly_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var proposed = sender is TextBox box
                ? box.Text.Remove(box.SelectionStart, box.SelectionLength).Insert(box.SelectionStart, e.Text)
                : e.Text;
            e.Handled = !IsTextNumeric(proposed) && !IsTextNumeric(proposed + "0");
        }

        /// <summary>
        /// Checks only the pasted text, not the result of combining it with the existing text;
        /// non-text data is always cancelled.
        /// </summary>
        private void NumericOnly_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                var pastedText = (string)e.DataObject.GetData(typeof(string));
                if (!IsTextNumeric(pastedText))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        /// double.TryParse uses the current culture with float and thousands styles, so group
        /// separators and exponents in that culture's format are accepted.
        /// </summary>
        private bool IsTextNumeric(string text)
        {
            return double.TryParse(text, out _);
        }

        /// <summary>
        /// Starts from the parent, so the child itself is never returned; recurses up the visual
        /// tree and returns null at the root.
        /// </summary>
        public static T? FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            var parentObject = VisualTreeHelper.GetParent(child);

            if (parentObject == null) return null;
            if (parentObject is T parent) return parent;

            return FindParent<T>(parentObject);
        }
    }
}
