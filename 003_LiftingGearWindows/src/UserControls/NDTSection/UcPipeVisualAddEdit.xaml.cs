/*
 * Editor for one piping visual inspection record, used both to change an existing record and to
 * create a new one. It offers lookup combos, a grid of readings, up to eight images and one
 * sketch. The constructor loads the lookup lists, then FetchData and LoadReadings fill selectedRow
 * and the grid. The Loaded handler then snapshots a text form of every edited field, so saving an
 * existing record can be skipped when nothing changed. Saving commits grid edits and combo ids
 * into selectedRow and writes it locally through the view model. When online it also sends the
 * record, uploads media whose comments or sync status changed since loading, and refreshes item
 * inspections before closing. The _loadingSelection flag mutes the item-type handler while code
 * sets combos, and _imageGate keeps the image and sketch pickers from running at once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using VelteVel.APIResponses;
using static VelteVel.APIResponses.InternalRigLocationResponse;
using static VelteVel.APIResponses.PipeVisual_Inspection_Response;
using static VelteVel.APIResponses.UTG_ItemTypes_Response;
using static VelteVel.APIResponses.UTG_Item_InspectionsResponse;
using static VelteVel.APIResponses.UTG_Manufacturer_Response;
using static VelteVel.APIResponses.UTG_Standards_Response;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.ViewModels.NDTSection;
using LiftingGear_Windows.Views;
using LiftingGear_Windows.Views.Popups;
using DORVERIX.Entities;
using VelteVel.Classes;
using Microsoft.Win32;
using System.ComponentModel;
using System.IO;
using System.Net.Http;

namespace LiftingGear_Windows.UserControls.NDTSection
{
    public partial class PipeVisualAddEditForm : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Set once SketchPanel has been given SelectedSketches as its item source, so
        /// EnsureSketchPanelBound assigns it only on the first call that finds the panel.
        /// </summary>
        private bool _sketchPanelBound;
        /// <summary>
        /// Text snapshot from CurrentState, taken after an existing record has loaded. It stays
        /// null for new records or when capture never ran, and HasUnsavedChanges then reports a
        /// change.
        /// </summary>
        private string _originalState;
        private bool _originalCaptured;
        /// <summary>
        /// 0 while no image or sketch picker is running, 1 while one is. It is swapped with
        /// Interlocked.Exchange, so a second click during a dialog or an await returns at once.
        /// </summary>
        private int _imageGate;
        /// <summary>
        /// True while code rather than the user sets combo selections.
        /// ItemTypeComboBox_SelectionChanged ignores changes during this time, so it does not
        /// reload the manufacturer and standard lists mid-load.
        /// </summary>
        private bool _loadingSelection;
        /// <summary>
        /// Set by SaveLocally when the local write throws. SavetoServer reads it right after the
        /// call and stops before any server work.
        /// </summary>
        private bool _localSaveFailed;
        /// <summary>
        /// Raised by CloseForm before navigating back, on every close path, including the
        /// no-changes case and the successful-save cases.
        /// </summary>
        public event EventHandler EditorClosed;
        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Notifies listeners first, then asks the host window to go back. Navigation happens only
        /// when the control sits inside a MainWindow; otherwise only the event fires.
        /// </summary>
        private void CloseForm()
        {
            EditorClosed?.Invoke(this, EventArgs.Empty);
            (Window.GetWindow(this) as MainWindow)?.NavigateBack();
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            CloseForm();
        }

        /// <summary>
        /// Recomputed on each read. SelectedSketches_CollectionChanged raises change notifications
        /// for this property and SketchPreviewVisibility, so the prompt and the preview swap as the
        /// single sketch is added or removed.
        /// </summary>
        public Visibility SketchPromptVisibility
        {
            get { return SelectedSketches == null || SelectedSketches.Count == 0 ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility SketchPreviewVisibility
        {
            get { return SelectedSketches != null && SelectedSketches.Count > 0 ? Visibility.Visible : Visibility.Collapsed; }
        }
        public DataTable Inspectors { get; set; }
        public ObservableCollection<UTG_ItemTypes> ItemTypes { get; set; }
        public DataTable Manufactures { get; set; }
        public DataTable Standards { get; set; }
        public Pipe_Visual_Inspections selectedRow { get; set; }
        public ObservableCollection<LocationList> Locations { get; set; }
        /// <summary>
        /// Passes false for both flags, so isEditing and isAdding stay false and Checker keeps its
        /// initial 0. Saving then treats the record as existing, and InsertImageToDatabaseAsync
        /// ignores new pictures.
        /// </summary>
        public PipeVisualAddEditForm(Pipe_Visual_Inspections MyselectedRow)
            : this(MyselectedRow, false, false)
        {
        }

        /// <summary>
        /// Server id returned by SendInspectionAsync for this inspection. Picture uploads use it
        /// when selectedRow.UTGInspectionId is still 0. It stays 0 until a send returns a positive
        /// id.
        /// </summary>
        public int ItemIdforImage = 0;

        public bool isEditing = false;
        public bool isAdding = false;
        /// <summary>
        /// Mode switch read by btnSave_Click. 0 saves an existing record only when it changed, and
        /// 1 validates and creates a new one. FetchData sets -1 on a load error, so every later
        /// save attempt shows an error message instead of saving.
        /// </summary>
        public int Checker = 0;
        public ObservableCollection<UTG_InspectionItems_Pictures> SelectedImagesPanel { get; set; } = new ObservableCollection<UTG_InspectionItems_Pictures>();
        public ObservableCollection<UTG_InspectionItems_Pictures> SelectedSketches { get; set; } = new ObservableCollection<UTG_InspectionItems_Pictures>();
        public ObservableCollection<UTGMeasurement> UTGMeasurements { get; set; } = new ObservableCollection<UTGMeasurement>();
        /// <summary>
        /// Keyed by picture SyncId. Each value is the comments text, a newline and the sync status
        /// as they were at load time; PictureNeedsSync compares against it to decide which pictures
        /// to upload.
        /// </summary>
        private readonly Dictionary<string, string> _loadedPictures = new Dictionary<string, string>();

        //Constructor call
        public PipeVisualAddEditForm(Pipe_Visual_Inspections MyselectedRow, bool forEdit, bool forAdd)
        {
            // When both flags are true, forEdit wins. When neither is true, the fields keep their
            // defaults: Checker says existing record, but neither isEditing nor isAdding is set.
            if (forEdit)
            {
                isEditing = true;
                isAdding = false;
                Checker = 0;
            }
            else if (forAdd)
            {
                isEditing = false;
                isAdding = true;
                Checker = 1;
            }
            // Must run before any named control (ImagesPanel, dgPipingReadings, the combos) is
            // touched below.
            InitializeComponent();

            // A null argument starts from an empty inspection. A missing readings collection is
            // created, so the grid and selectedRow share one collection instance.
            selectedRow = MyselectedRow ?? new Pipe_Visual_Inspections();
            if (selectedRow.UTGMeasurements == null)
                selectedRow.UTGMeasurements = new ObservableCollection<UTGMeasurement>();
            UTGMeasurements = selectedRow.UTGMeasurements;
            SelectedImagesPanel = new ObservableCollection<UTG_InspectionItems_Pictures>();
            SelectedSketches = new ObservableCollection<UTG_InspectionItems_Pictures>();
            // Subscribed on the instance just assigned; the collection created by the property
            // initializer has been replaced.
            SelectedSketches.CollectionChanged += SelectedSketches_CollectionChanged;

            // A lookup failure is swallowed: whatever loaded is kept, and empty collections stand
            // in for item types and locations so the form still opens. Inspectors, Manufactures
            // and Standards may stay null in that case.
            try
            {
                Inspectors = UtgInspectionLookup.GetInspectors();
                ItemTypes = GetItemTypes();
                Manufactures = new DataTable();
                Standards = new DataTable();
                Locations = UtgInspectionLookup.GetLocations();
            }
            catch
            {
                ItemTypes = ItemTypes ?? new ObservableCollection<UTG_ItemTypes>();
                Locations = Locations ?? new ObservableCollection<LocationList>();
            }

            // Held true for the whole load, so selecting the stored item type does not fire the
            // selection handler. The finally block clears it even when loading throws.
            _loadingSelection = true;
            try
            {
                FetchData();

                // The stored ids are read after FetchData and written back at the end of this
                // block. Any value the combo selections below write into selectedRow is therefore
                // replaced by the ids the record was loaded with.
                var selectedItemTypeId = selectedRow.ItemtypeId;
                var selectedManufacturerId = selectedRow.ManufacturerId;
                var selectedStandardId = selectedRow.StandardId;
                var selectedLocationId = selectedRow.LocationId;
                var selectedInspectorId = selectedRow.InspectorId;


                // FetchData already tried the same selections before the data context was set;
                // they are repeated here once the form is its own DataContext. The item type goes
                // first because manufacturers and standards are listed per item type.
                DataContext = this;
                ImagesPanel.ItemsSource = SelectedImagesPanel;
                if (dgPipingReadings != null)
                    dgPipingReadings.ItemsSource = UTGMeasurements;

                SelectComboValue(ItemTypeComboBox, selectedItemTypeId);
                var loadedItemType = ItemTypeComboBox.SelectedItem as UTG_ItemTypes;
                if (loadedItemType != null)
                {
                    PopulateManufacturers(loadedItemType.ItemTypeID);
                    PopulateStandards(loadedItemType.ItemTypeID);
                }
                SelectComboValue(cmboManufacturer, selectedManufacturerId);
                SelectComboValue(cmboStandard, selectedStandardId);
                SelectComboValue(CombLocations, selectedLocationId);
                SelectComboValue(CmboInspector, selectedInspectorId);

                selectedRow.ItemtypeId = selectedItemTypeId;
                selectedRow.ManufacturerId = selectedManufacturerId;
                selectedRow.StandardId = selectedStandardId;
                selectedRow.LocationId = selectedLocationId;
                selectedRow.InspectorId = selectedInspectorId;
            }
            finally
            {
                _loadingSelection = false;
            }
        }

        /// <summary>
        /// Item types for the "Piping Visual" category; ReloadItemTypes calls this again after a
        /// new type is added.
        /// </summary>
        public ObservableCollection<UTG_ItemTypes> GetItemTypes()
        {
            return UtgInspectionLookup.GetItemTypes("Piping Visual");
        }

        /// <summary>
        /// Modal message with the form's standard title; blocks until dismissed.
        /// </summary>
        private static void ShowAppMessage(string message)
        {
            new frmMessageBox
            {
                Message = message,
                BoxTitle = "Inspection Management System",
                SubmitText = "Ok, Got It",
                CancelText = "Cancel"
            }.ShowDialog();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Checker == 0) // Existing: save only when something changed, then close.
                {
                    Save(); // commit the reading grid into selectedRow.UTGMeasurements
                    // Save has just run, so grid edits and combo ids are in selectedRow before
                    // CurrentState is compared with the baseline. A record with no baseline always
                    // counts as changed.
                    if (!HasUnsavedChanges())
                    {
                        ShowAppMessage("No changes were made.");
                        CloseForm();
                        return;
                    }
                    SavetoServer();
                }
                else if (Checker == 1) //New: handle+create then close.
                {
                    // New-record checks run in order and stop at the first failure, each with a
                    // message. The order is item type, inspector, manufacturer, standard,
                    // location, serial number uniqueness, then a non-blank serial number. A value
                    // of 0 counts as not selected.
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
                        ShowAppMessage("Please Select Manufacturer");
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
                    if (PipingVisualEditViewModel.SerialNumberExists(txtSerialNumber.Text))
                    {
                        ShowAppMessage("Serial Number Already Exist.");
                        return;
                    }

                    // Whitespace-only serial numbers are refused here, after the uniqueness check
                    // above has already run on the same text.
                    if (!string.IsNullOrEmpty(txtSerialNumber.Text) && !string.IsNullOrWhiteSpace(txtSerialNumber.Text))
                    {
                        Save(); // commit the reading grid into selectedRow.UTGMeasurements
                        // Fills in creation details with the logged-in user's ID and the job id
                        // parsed from Validations.ComboJobID. Convert.ToInt32 throws on
                        // non-numeric text, and the catch below shows that as a message.
                        PipingVisualEditViewModel.PrepareNewInspection(selectedRow, VelteVel.Classes.LoginModel.ID, Convert.ToInt32(Validations.ComboJobID));
                        SavetoServer();
                    }
                    else
                    {
                        ShowAppMessage("Please Enter Serial Number");
                        return;
                    }
                }
                else
                {
                    // Reached when Checker is -1 after a FetchData failure, so a record that did
                    // not load cannot be saved.
                    ShowAppMessage("Resolve Errors Please");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// An error here is shown, and the form opens with whatever got loaded but will not save.
        /// The item type must be selected first because the manufacturer and standard lists are
        /// filtered by it.
        /// </summary>
        public void FetchData()
        {
            try
            {
                // Any exception while preparing the row, loading readings or selecting combos
                // skips the remaining steps and lands in the catch below.
                PipingVisualEditViewModel.PrepareRow(selectedRow);
                LoadReadings();

                SelectComboValue(ItemTypeComboBox, selectedRow.ItemtypeId);
                var selectedItemType = ItemTypeComboBox.SelectedItem as UTG_ItemTypes;
                if (selectedItemType != null)
                {
                    PopulateManufacturers(selectedItemType.ItemTypeID);
                    PopulateStandards(selectedItemType.ItemTypeID);
                }

                SelectComboValue(cmboManufacturer, selectedRow.ManufacturerId);
                SelectComboValue(cmboStandard, selectedRow.StandardId);
                SelectComboValue(CombLocations, selectedRow.LocationId);
                SelectComboValue(CmboInspector, selectedRow.InspectorId);
            }
            catch (Exception ex)
            {
                // -1 makes btnSave_Click refuse to save, so a partly loaded record is not written
                // back.
                Checker = -1;
                ShowAppMessage($"Error loading inspection: {ex.Message}");
            }
        }

        /// <summary>
        /// When adding with no readings yet, nothing is fetched, and the existing, possibly empty,
        /// collection is kept and bound. Otherwise readings are loaded by inspection id and sync
        /// id. A new record that already holds rows keeps them when the load returns none.
        /// </summary>
        private void LoadReadings()
        {
            if (isAdding && (selectedRow.UTGMeasurements == null || selectedRow.UTGMeasurements.Count == 0))
            {
                UTGMeasurements = selectedRow.UTGMeasurements ?? UTGMeasurements ?? new ObservableCollection<UTGMeasurement>();
                selectedRow.UTGMeasurements = UTGMeasurements;
                if (dgPipingReadings != null && !ReferenceEquals(dgPipingReadings.ItemsSource, UTGMeasurements))
                    dgPipingReadings.ItemsSource = UTGMeasurements;
                return;
            }

            var rows = UTGItemInspectionEditViewModel.LoadMeasurements(selectedRow.UTGInspectionId, selectedRow.SyncId);
            if (rows == null) rows = new ObservableCollection<UTGMeasurement>();
            if (isAdding && selectedRow.UTGMeasurements != null && selectedRow.UTGMeasurements.Count > 0 && rows.Count == 0)
                UTGMeasurements = selectedRow.UTGMeasurements;
            else
                UTGMeasurements = rows;

            // Each row's SerialNumber and PointNPosition fill each other when one is blank. A row
            // with SerialNumber empty and PointNPosition "P3" ends with both set to "P3"; rows
            // with both blank stay blank.
            foreach (var row in UTGMeasurements)
            {
                if (string.IsNullOrWhiteSpace(row.SerialNumber)) row.SerialNumber = row.PointNPosition;
                if (string.IsNullOrWhiteSpace(row.PointNPosition)) row.PointNPosition = row.SerialNumber;
            }

            // The row and the grid are pointed at the same collection, so grid edits are what Save
            // and CurrentState see.
            selectedRow.UTGMeasurements = UTGMeasurements;
            if (dgPipingReadings != null)
                dgPipingReadings.ItemsSource = UTGMeasurements;
        }
        /// <summary>
        /// Sends selectedRow and keeps the returned id only when it is positive. SavetoServer
        /// performs the same send inline.
        /// </summary>
        public async Task SendJsonDataAsync()
        {
            int entityId = await PipingVisualEditViewModel.SendInspectionAsync(selectedRow);
            if (entityId > 0) ItemIdforImage = entityId;
        }

        public Task UploadImagesAsync(int itemId)
        {
            // The upload id is selectedRow.UTGInspectionId when set, else ItemIdforImage, else the
            // itemId argument. With UTGInspectionId 0, ItemIdforImage 57 and itemId 9, the upload
            // uses 57. Only pictures that PictureNeedsSync flags are sent.
            var inspectionId = selectedRow.UTGInspectionId == 0 ? ItemIdforImage : selectedRow.UTGInspectionId;
            if (inspectionId == 0) inspectionId = itemId;
            var imagesToSend = AllMedia().Where(PictureNeedsSync).ToList();
            return PipingVisualEditViewModel.UploadPicturesAsync(imagesToSend, inspectionId);
        }

        private IEnumerable<UTG_InspectionItems_Pictures> AllMedia()
        {
            // Images first, then sketches. The null check lets the sequence still enumerate if
            // SelectedSketches is ever unset.
            return SelectedImagesPanel
                .Concat(SelectedSketches ?? Enumerable.Empty<UTG_InspectionItems_Pictures>());
        }

        private void SelectedSketches_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("SketchPromptVisibility");
            RaisePropertyChanged("SketchPreviewVisibility");
            // Also binds the sketch panel, so a sketch added before the sketch tab was opened
            // appears once the panel exists.
            EnsureSketchPanelBound();
        }

        private void PipeMediaTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 1 is the sketch tab. Opening it binds the panel even when the sketch
            // collection has not changed yet.
            if (PipeMediaTabs != null && PipeMediaTabs.SelectedIndex == 1)
                EnsureSketchPanelBound();
        }

        private void EnsureSketchPanelBound()
        {
            // SketchPanel may be null before its content is created. The flag is set only after an
            // actual assignment, so a later call retries.
            if (_sketchPanelBound || SketchPanel == null) return;
            SketchPanel.ItemsSource = SelectedSketches;
            _sketchPanelBound = true;
        }

        public void SaveLocally()
        {
            // The failure flag is cleared before each attempt. On an exception the message is
            // shown, and the flag tells SavetoServer to stop. Grid edits are committed and the
            // readings collection reattached before the view model writes the record with the
            // current add and edit flags.
            try
            {
                _localSaveFailed = false;
                CommitReadingsEdits();
                selectedRow.UTGMeasurements = UTGMeasurements;
                PipingVisualEditViewModel.SaveLocal(selectedRow, isAdding, isEditing);
            }
            catch (Exception ex)
            {
                _localSaveFailed = true;
                ShowAppMessage(ex.Message);
            }
        }

        /// <summary>
        /// Committing the cell first pushes text still in an editing cell into its bound reading;
        /// committing the row then ends the row edit. Without this, the value being typed would be
        /// missing from saves and from the change snapshot.
        /// </summary>
        private void CommitReadingsEdits()
        {
            if (dgPipingReadings == null) return;
            dgPipingReadings.CommitEdit(DataGridEditingUnit.Cell, true);
            dgPipingReadings.CommitEdit(DataGridEditingUnit.Row, true);
        }

        /// <summary>
        /// async void: btnSave_Click returns before this finishes and cannot catch its exceptions,
        /// so every failure is handled here. Connectivity is checked first, and the local copy is
        /// always written before any server call. The progress bar steps through 0, 30, 70 and 100.
        /// </summary>
        public async void SavetoServer()
        {
            var progressBar = new frmProgressBar();
            progressBar.Progress = 0;
            progressBar.Show();
            progressBar.Start();

            try
            {
                bool online = InternetChecker.CheckForInternetConnection();
                SaveLocally();
                if (_localSaveFailed)
                {
                    progressBar.Close();
                    return;
                }
                progressBar.Progress = 30;

                if (online)
                {
                    // A non-positive id means the server did not return an id for the record.
                    // Images are still uploaded, and the user is told to sync later.
                    int entityId = await PipingVisualEditViewModel.SendInspectionAsync(selectedRow);
                    if (entityId > 0) ItemIdforImage = entityId;
                    progressBar.Progress = 70;

                    // Prefers the id from this send, else the stored inspection id.
                    // UploadImagesAsync then chooses again using its own order.
                    await UploadImagesAsync(ItemIdforImage != 0 ? ItemIdforImage : selectedRow.UTGInspectionId);
                    // Refreshes item inspections after the upload; the form closes only after this
                    // call and the result message.
                    await ItemInspectionService.UTG_Item_InspectionsApi();

                    progressBar.Progress = 100;
                    // The one-second pause keeps the full progress bar on screen before it closes.
                    await Task.Delay(1000);
                    progressBar.Close();
                    ShowSaveResult(entityId > 0 ? "Item Saved and Synced Successfully." : "Item not Synced. Please Sync Later");
                    CloseForm();
                }
                else
                {
                    // Offline, the upload call still runs with the known ids before the offline
                    // notice is shown and the form closes.
                    await UploadImagesAsync(ItemIdforImage != 0 ? ItemIdforImage : selectedRow.UTGInspectionId);
                    progressBar.Progress = 100;
                    await Task.Delay(1000);
                    progressBar.Close();
                    new frmMessageBox
                    {
                        Message = "The Record saved offline. Internet is not available now, it will sync only once there is active internet connection.",
                        BoxTitle = "Inspection Management System",
                        SubmitText = "Ok",
                        CancelText = "Cancel"
                    }.ShowDialog();
                    CloseForm();
                }
            }
            catch (Exception ex)
            {
                // A failure to close the progress bar is ignored. The message is shown, and the
                // form stays open so the user can try again.
                try { progressBar.Close(); } catch { }
                new frmMessageBox
                {
                    Message = ex.Message,
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok",
                    CancelText = ""
                }.ShowDialog();
            }
        }

        /// <summary>
        /// Single-button result message shown after an online save.
        /// </summary>
        private static void ShowSaveResult(string message)
        {
            new frmMessageBox
            {
                Message = message,
                BoxTitle = "Inspection Management System",
                SubmitText = "Ok",
                CancelText = ""
            }.ShowDialog();
        }



        /// <summary>
        /// Gathers edits into selectedRow without writing anywhere: the grid commit, the combo ids
        /// and the readings collection reference. btnSave_Click calls it before comparing with the
        /// baseline or preparing a new record.
        /// </summary>
        public void Save()
        {
            CommitReadingsEdits();
            ApplyComboSelection();
            selectedRow.UTGMeasurements = UTGMeasurements;
        }

        //----------New Scenario---------------
        private void Editor_Loaded(object sender, RoutedEventArgs e)
        {
            if (Checker != 0) return; // New: nothing loaded yet
            // ContextIdle runs CaptureOriginal after pending layout and binding work of higher
            // priority, so the baseline holds the values as the controls show them.
            Dispatcher.BeginInvoke(new Action(CaptureOriginal), DispatcherPriority.ContextIdle);
        }

        //Capture the baseline after loading to compare the changes later
        private void CaptureOriginal()
        {
            if (_originalCaptured) return; // guard: capture exactly once
            _originalCaptured = true;
            // The snapshot is a plain string, so later edits to selectedRow do not alter it.
            _originalState = CurrentState();
        }

        /// <summary>
        /// The ordinal comparison covers the whole string, so even a change in letter case counts.
        /// Leading and trailing spaces do not count, because CurrentState trims text fields.
        /// </summary>
        private bool HasUnsavedChanges()
        {
            if (_originalState == null) return true; // safe: if we can't tell, save
            return !string.Equals(_originalState, CurrentState(), StringComparison.Ordinal);
        }

        /// <summary>
        /// Pictures without a SyncId, or not present at load, always need upload. A loaded picture
        /// is skipped only when its recorded status was SYNCED and its comments are unchanged. For
        /// example, a picture loaded with comments "Weld A" and status SYNCED is skipped while its
        /// comments stay "Weld A"; editing them to "Weld B" makes it upload again.
        /// </summary>
        private bool PictureNeedsSync(UTG_InspectionItems_Pictures picture)
        {
            if (picture == null) return false;
            if (string.IsNullOrEmpty(picture.SyncId) || !_loadedPictures.TryGetValue(picture.SyncId, out var loaded))
                return true;
            if (loaded.EndsWith("\nSYNCED", StringComparison.OrdinalIgnoreCase) &&
                string.Equals(loaded, (picture.Comments ?? string.Empty) + "\nSYNCED", StringComparison.Ordinal))
                return false;
            return true;
        }

        private void RememberPictures()
        {
            // Rebuilds the load-time record for every media item with a SyncId. A repeated SyncId
            // keeps the last item's values.
            _loadedPictures.Clear();
            foreach (var picture in AllMedia())
            {
                if (!string.IsNullOrEmpty(picture.SyncId))
                    _loadedPictures[picture.SyncId] = (picture.Comments ?? string.Empty) + "\n" + (picture.SyncStatus ?? string.Empty);
            }
        }

        //snapshot of every edited field, compared with the one captured after loading
        private string CurrentState()
        {
            // Fields are separated by '|', reading columns by '~', and rows and pictures end with
            // newlines. Text is trimmed and null becomes empty, so null, "" and "  " compare
            // equal, and dates keep only the day. Readings follow grid order, so reordering them
            // counts as a change. Pictures are sorted by sketch flag, SyncId and path, so their
            // collection order does not.
            var r = selectedRow;
            var sb = new StringBuilder();
            if (r == null) return sb.ToString();

            sb.Append(r.ItemtypeId).Append('|');
            sb.Append(r.ManufacturerId).Append('|');
            sb.Append(r.StandardId).Append('|');
            sb.Append(r.LocationId).Append('|');
            sb.Append(r.InspectorId).Append('|');
            sb.Append(Clean(r.SerialNumber)).Append('|');
            sb.Append(Clean(r.Revision)).Append('|');
            sb.Append(Clean(r.ExecutedService)).Append('|');
            sb.Append(Clean(r.InspectLineSys)).Append('|');
            sb.Append(Clean(r.Wo)).Append('|');
            sb.Append(Clean(r.TypeAndTag)).Append('|');
            sb.Append(Clean(r.Scope)).Append('|');
            sb.Append(Clean(r.TestExamExecuted)).Append('|');
            sb.Append(Clean(r.Results)).Append('|');
            sb.Append(Clean(r.Equipment)).Append('|');
            sb.Append(Clean(r.ManufactureYear)).Append('|');
            sb.Append(Clean(r.DesignPressure)).Append('|');
            sb.Append(Clean(r.DesignTemperature)).Append('|');
            sb.Append(Clean(r.MAWP)).Append('|');
            sb.Append(Clean(r.HydrotestPressure)).Append('|');
            sb.Append(Clean(r.Fluid)).Append('|');
            sb.Append(Clean(r.MaterialSpecification)).Append('|');
            sb.Append(Clean(r.Feature)).Append('|');
            sb.Append(Clean(r.HighestCorrosionRate)).Append('|');
            sb.Append(Clean(r.LowestRemainingLife)).Append('|');
            sb.Append(Clean(r.Piping)).Append('|');
            sb.Append(Clean(r.CorrosionRate)).Append('|');
            sb.Append(Clean(r.RemainingLife)).Append('|');
            sb.Append(Clean(r.External)).Append('|');
            sb.Append(Clean(r.Internal)).Append('|');
            sb.Append(Clean(r.Transducer)).Append('|');
            sb.Append(Clean(r.CalibrationBlock)).Append('|');
            sb.Append(Clean(r.CalibrationValidity)).Append('|');
            sb.Append(Clean(r.ThicknessRange)).Append('|');
            sb.Append(Clean(r.Technique)).Append('|');
            sb.Append(Clean(r.InstrumentManufacturer)).Append('|');
            sb.Append(Clean(r.InstrumentModel)).Append('|');
            sb.Append(Clean(r.InstrumentSerialNumber)).Append('|');
            sb.Append(Clean(r.TransducerManufacturer)).Append('|');
            sb.Append(Clean(r.TransducerModelFrequency)).Append('|');
            sb.Append(Clean(r.TransducerSerialNumber)).Append('|');
            sb.Append(Clean(r.CalibrationBlockIdentification)).Append('|');
            sb.Append(Clean(r.CalibrationCertificate)).Append('|');
            sb.Append(Clean(r.MeasuredPartTemperature)).Append('|');
            sb.Append(Clean(r.MeasuredSurfaceCondition)).Append('|');
            sb.Append(Clean(r.Couplant)).Append('|');
            sb.Append(Clean(r.RevisionReason)).Append('|');
            sb.Append(Clean(r.RevisionReviewNo)).Append('|');
            sb.Append(Clean(r.Comments)).Append('|');
            sb.Append(Day(r.Insp_Date)).Append('|');
            sb.Append(Day(r.Next_Insp_Date)).Append('|');
            sb.Append(Day(r.Insp_Start_Date)).Append('|');
            sb.Append(Day(r.Insp_End_Date)).Append('|');
            sb.Append(Day(r.CalibrationDate)).Append('|');
            sb.Append(Day(r.RevisionDate)).Append('|');
            sb.Append(Day(r.DeadlineForUTM)).Append('|');

            // include the reading grid 
            if (UTGMeasurements != null)
            {
                foreach (var m in UTGMeasurements)
                {
                    // Only a null SerialNumber falls back to PointNPosition; an empty one is
                    // written as empty.
                    sb.Append(Clean(m.SerialNumber ?? m.PointNPosition)).Append('~');
                    sb.Append(Clean(m.MinThickness)).Append('~');
                    sb.Append(Clean(m.TNominal)).Append('~');
                    sb.Append(Clean(m.Difference)).Append('~');
                    sb.Append(Clean(m.Piping)).Append('~');
                    sb.Append(Clean(m.Drawing)).Append('~');
                    sb.Append(Clean(m.CurrentThickness)).Append('~');
                    sb.Append(Clean(m.CorrosionRate)).Append('~');
                    sb.Append(Clean(m.RemainingLife)).Append('~');
                    sb.Append(Clean(m.Laudo)).Append('~');
                    sb.Append(Clean(m.DesignLife)).Append('~');
                    sb.Append(Clean(m.SEC)).Append('\n');
                }
            }

            // attached images and sketches
            foreach (var picture in AllMedia().OrderBy(p => p.IsSketch).ThenBy(p => p.SyncId).ThenBy(p => p.PicturePath))
            {
                // SyncId is written untrimmed; a null value appends nothing.
                sb.Append(picture.SyncId).Append('~');
                sb.Append(Clean(picture.PicturePath)).Append('~');
                sb.Append(Clean(picture.Comments)).Append('~');
                sb.Append(picture.IsSketch).Append('\n');
            }
            return sb.ToString();
        }

        private static string Clean(string value)
        {
            // Null becomes empty and surrounding whitespace is dropped, so padding typed into a
            // text box is not a change.
            return value == null ? string.Empty : value.Trim();
        }

        private static string Day(DateTime? value)
        {
            // Keeps only the calendar day, so 02:00 and 17:30 on the same date compare equal. Null
            // and DateTime.MinValue both give empty text.
            return value.HasValue && value.Value != DateTime.MinValue
                ? value.Value.ToString("yyyy-MM-dd")
                : string.Empty;
        }

        private void ApplyComboSelection()
        {
            // Copies only the ids that ComboId accepts. A combo with no selection or a
            // non-positive value leaves the row's existing id as it was, so clearing a combo does
            // not clear the stored id.
            var itemTypeId = ComboId(ItemTypeComboBox);
            if (itemTypeId.HasValue) selectedRow.ItemtypeId = itemTypeId.Value;

            var manufacturerId = ComboId(cmboManufacturer);
            if (manufacturerId.HasValue) selectedRow.ManufacturerId = manufacturerId;

            var standardId = ComboId(cmboStandard);
            if (standardId.HasValue) selectedRow.StandardId = standardId;

            var locationId = ComboId(CombLocations);
            if (locationId.HasValue) selectedRow.LocationId = locationId;

            var inspectorId = ComboId(CmboInspector);
            if (inspectorId.HasValue) selectedRow.InspectorId = inspectorId.Value;
        }

        private static int? ComboId(ComboBox combo)
        {
            // Parses the selected value's text as a long and accepts 1 to int.MaxValue. "42" gives
            // 42, while "0", "-3", "abc", DBNull and values above int.MaxValue give null.
            if (combo == null || combo.SelectedValue == null || combo.SelectedValue == DBNull.Value)
                return null;

            return long.TryParse(Convert.ToString(combo.SelectedValue), out var id) && id > 0 && id <= int.MaxValue
                ? (int)id
                : null;
        }

        /// <summary>
        /// Uploads an image
        /// </summary>
        private async void UploadImage_Click(object sender, RoutedEventArgs e)
        {
            // Only the first caller gets 0 back and proceeds. The finally below resets the gate on
            // every exit, including the early return for too many images.
            if (System.Threading.Interlocked.Exchange(ref _imageGate, 1) == 1) return;
            try
            {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "Image files (*.png;*.jpeg;*.jpg)|*.png;*.jpeg;*.jpg",
                Multiselect = true
            };
            if (openFileDialog.ShowDialog() == true)
            {
                int existing = SelectedImagesPanel.Count;
                string[] selectedFiles = openFileDialog.FileNames;

                // The limit counts the whole batch, including files later skipped as duplicates.
                // With 6 images shown, picking 3 gives 9 and none are added; picking 2 gives 8 and
                // all are added. Sketches do not count toward it.
                if (existing + selectedFiles.Length > 8)
                {
                    ImageLimitMessage.Text = "Maximum 8 images are allowed.";
                    ImageLimitMessage.Visibility = Visibility.Visible;
                    return;
                }
                ImageLimitMessage.Visibility = Visibility.Collapsed;

                foreach (string fileName in selectedFiles)
                {
                    // duplicate guard
                    if (SelectedImagesPanel.Any(x => x.PicturePath == fileName) ||
                        SelectedSketches.Any(x => x.PicturePath == fileName)) continue;

                    // The file name without its extension becomes the picture's initial comment.
                    // Files are inserted one at a time in selection order.
                    string comment = Path.GetFileNameWithoutExtension(fileName);
                    await InsertImageToDatabaseAsync(fileName, comment, false);
                }
            }
            }
            finally { _imageGate = 0; }
        }

        private async void UploadSketch_Click()
        {
            if (System.Threading.Interlocked.Exchange(ref _imageGate, 1) == 1) return;
            try
            {
                // Checks the one-sketch limit before opening the dialog. AddSketchFilesAsync
                // checks it again, because drops reach that method without passing through here.
                if (SelectedSketches.Count >= 1)
                {
                    SketchLimitMessage.Text = "Only 1 sketch is allowed.";
                    SketchLimitMessage.Visibility = Visibility.Visible;
                    return;
                }

                OpenFileDialog openFileDialog = new OpenFileDialog
                {
                    Filter = "Image files (*.png;*.jpeg;*.jpg)|*.png;*.jpeg;*.jpg",
                    Multiselect = false
                };

                if (openFileDialog.ShowDialog() != true) return;
                await AddSketchFilesAsync(openFileDialog.FileNames);
            }
            finally { _imageGate = 0; }
        }

        private void UploadSketch_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            UploadSketch_Click();
        }

        private void SketchDropZone_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            // Shows a copy cursor only for file drops; anything else is refused.
            e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop)
                ? System.Windows.DragDropEffects.Copy
                : System.Windows.DragDropEffects.None;
            e.Handled = true;
        }

        private async void SketchDropZone_Drop(object sender, System.Windows.DragEventArgs e)
        {
            e.Handled = true; // never let the window navigate to the dropped file
            if (!e.Data.GetDataPresent(DataFormats.FileDrop)) return;
            var files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (files != null) await AddSketchFilesAsync(files);
        }

        private async Task AddSketchFilesAsync(IEnumerable<string> fileNames)
        {
            // Keeps only paths that exist and have a .png, .jpg or .jpeg extension in any case,
            // and uses the first. Dropping "notes.txt" and "plan.PNG" adds plan.PNG. An empty
            // filtered list shows a format message, an existing sketch shows the limit message,
            // and a path already used by any image or sketch is ignored silently.
            var allowed = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { ".png", ".jpg", ".jpeg" };
            var files = (fileNames ?? Enumerable.Empty<string>())
                .Where(file => !string.IsNullOrWhiteSpace(file) && File.Exists(file) && allowed.Contains(Path.GetExtension(file)))
                .ToArray();
            if (files.Length == 0)
            {
                SketchLimitMessage.Text = "Please choose a PNG or JPG file.";
                SketchLimitMessage.Visibility = Visibility.Visible;
                return;
            }

            if (SelectedSketches.Count >= 1)
            {
                SketchLimitMessage.Text = "Only 1 sketch is allowed.";
                SketchLimitMessage.Visibility = Visibility.Visible;
                return;
            }

            SketchLimitMessage.Visibility = Visibility.Collapsed;
            var fileName = files[0];
            if (SelectedImagesPanel.Any(x => x.PicturePath == fileName) ||
                SelectedSketches.Any(x => x.PicturePath == fileName)) return;
            await InsertImageToDatabaseAsync(fileName, Path.GetFileNameWithoutExtension(fileName), true);
        }

        private async Task InsertImageToDatabaseAsync(string fileName, string comment, bool isSketch)
        {
            // Does nothing unless the form is adding or editing. A positive numeric SyncId on the
            // row serves as the item master id. A blank or "0" SyncId is replaced by
            // NextInspectionSyncId; if that still does not parse as positive,
            // NextInspectionSyncIdAsync supplies the id for this picture without changing
            // selectedRow.SyncId.
            if (!isAdding && !isEditing) return;
            int itemMasterId;
            if (!int.TryParse(selectedRow.SyncId, out itemMasterId) || itemMasterId <= 0)
            {
                if (string.IsNullOrWhiteSpace(selectedRow.SyncId) || selectedRow.SyncId == "0")
                    selectedRow.SyncId = PipingVisualEditViewModel.NextInspectionSyncId();
                if (!int.TryParse(selectedRow.SyncId, out itemMasterId) || itemMasterId <= 0)
                    itemMasterId = await PipingVisualEditViewModel.NextInspectionSyncIdAsync();
            }

            // The stored inspection id is used, else the id from a previous send. That id is 0 for
            // a record that has never been sent.
            var inspectionId = selectedRow.UTGInspectionId == 0 ? ItemIdforImage : selectedRow.UTGInspectionId;
            var image = await PipingVisualEditViewModel.CreateLocalPictureAsync(
                fileName,
                comment,
                inspectionId,
                itemMasterId,
                isSketch);
            // A null result from the view model adds nothing and shows no message.
            if (image == null) return;

            // Adding to SelectedSketches raises its CollectionChanged handler, which swaps the
            // prompt for the preview.
            if (isSketch) SelectedSketches.Add(image);
            else SelectedImagesPanel.Add(image);
        }

        //Generic method to set ComboBox selection by value
        private static void SelectComboValue(ComboBox combo, object value)
        {
            if (combo == null) return;

            // A null, non-numeric or zero value clears the selection. SetCurrentValue is used so
            // any binding on the property stays in place.
            if (value == null || !long.TryParse(Convert.ToString(value), out long targetId) || targetId == 0)
            {
                combo.SetCurrentValue(Selector.SelectedIndexProperty, -1);
                return;
            }

            // Each item's value is read from the DataRowView column named by SelectedValuePath, or
            // by reflection from a property of that name, or is the item itself when no path is
            // set. Values are compared as long, so an int 5 and the text "5" match.
            string valuePath = combo.SelectedValuePath;
            foreach (var item in combo.Items)
            {
                object candidate = item;
                if (item is System.Data.DataRowView rowView && !string.IsNullOrEmpty(valuePath) &&
                    rowView.Row.Table.Columns.Contains(valuePath))
                {
                    candidate = rowView[valuePath];
                }
                else if (!string.IsNullOrEmpty(valuePath))
                {
                    PropertyInfo property = item?.GetType().GetProperty(valuePath);
                    candidate = property?.GetValue(item, null);
                }

                if (candidate != null && candidate != DBNull.Value &&
                    long.TryParse(Convert.ToString(candidate), out long candidateId) && candidateId == targetId)
                {
                    // The first match wins, and SetCurrentValue again leaves bindings on
                    // SelectedItem intact.
                    combo.SetCurrentValue(Selector.SelectedItemProperty, item);
                    return;
                }
            }

            // WPF fallback for combos whose ItemsSource does not expose a column/property.
            try { combo.SetCurrentValue(Selector.SelectedValueProperty, targetId); }
            catch { combo.SelectedIndex = -1; }
        }

        //-------Add New section------

        /// <summary>
        /// Add an Item Type under the Piping Visual category.
        /// </summary>
        private void AddItemType_Click(object sender, RoutedEventArgs e)
        {
            var popup = new frmAddEditItemType();
            // The view model is built for the "Piping Visual" category looked up by name, which is
            // null when no such category exists. Both model objects are flagged new, so the popup
            // creates an item type rather than editing one.
            var vm = new ItemTypeViewModel(CategoryNamed("Piping Visual"));
            vm.CurrentModel.IsNew = true;
            vm.PopupModel.ItemType.IsNew = true;
            vm.OnCompleted += (s, args) =>
            {
                // Completion is marshalled onto the UI thread before the popup and combos are
                // touched. The sender carries the created type, and anything other than an
                // ItemTypeModel is treated as a failure.
                Dispatcher.Invoke(() =>
                {
                    popup.Close();
                    var created = s as ItemTypeModel;
                    if (created == null)
                    {
                        new frmMessageBox
                        {
                            Message = "Process Not Completed Successfully",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "OK",
                            CancelText = "Cancel"
                        }.ShowDialog();
                    }
                    else
                    {
                        ReloadItemTypes(created);
                    }
                });
            };
            popup.DataContext = vm;
            popup.ShowDialog();
        }

        /// <summary>Case-insensitive category lookup; null when not found.</summary>
        private static DORVERIX.Entities.CategoryModel CategoryNamed(string name)
        {
            // Reads all categories and matches the name ignoring case and surrounding spaces on
            // the stored name; the first match wins.
            var categories = new LiftingGear_Windows.DAL.Category().Get(null);
            return categories?.FirstOrDefault(c => c != null &&
                string.Equals((c.CategoryName ?? string.Empty).Trim(), name, StringComparison.OrdinalIgnoreCase));
        }
        private void AddManufacturer_Click(object sender, RoutedEventArgs e)
        {
            // Manufacturers are stored per item type, so without one selected the popup is not
            // opened.
            var selected = ItemTypeComboBox.SelectedItem as UTG_ItemTypes;
            if (selected == null)
            {
                new frmMessageBox
                {
                    Message = "Please select Item Type first.",
                    BoxTitle = "Inspection Management System",
                    SubmitText = "Ok, Got It",
                    CancelText = ""
                }.ShowDialog();
                return;
            }

            // Names present before the popup are remembered, so the newly added manufacturer can
            // be found as the one name not in this set.
            var previousNames = ManufacturerNames();
            var popup = new frmNewManufacturerPopup();
            var vm = new ItemTypeManufacturerViewModel(ToItemTypeModel(selected));
            vm.OnCompleted += (s, args) =>
            {
                Dispatcher.Invoke(() =>
                {
                    try { popup.Close(); } catch { }
                    // Repopulating replaces the item source, so the new entry is selected
                    // afterwards. With A1 and B2 before and A1, B2, C3 after, C3 is selected; when
                    // no name is new, nothing is selected here.
                    PopulateManufacturers(selected.ItemTypeID);
                    SelectNewManufacturer(previousNames);
                });
            };
            popup.DataContext = vm;
            popup.ShowDialog();
        }

        private void AddStandard_Click(object sender, RoutedEventArgs e)
        {
            // There is no item type check here. With none selected, the popup gets whatever
            // ToItemTypeModel returns for null and the list is not refreshed, though the
            // name-based selection still runs on the current list.
            var selected = ItemTypeComboBox.SelectedItem as UTG_ItemTypes;
            var previousNames = StandardNames();

            var popup = new frmAddUpdateStandards();
            var vm = new StandardsViewModel(ToItemTypeModel(selected));
            vm.OnCompleted += (s, args) =>
            {
                Dispatcher.Invoke(() =>
                {
                    popup.Close();
                    if (selected != null) PopulateStandards(selected.ItemTypeID);
                    SelectNewStandard(previousNames);
                });
            };
            popup.DataContext = vm;
            popup.ShowDialog();
        }

        private void AddLocation_Click(object sender, RoutedEventArgs e)
        {
            // Location names are snapshotted, ignoring case, before the popup. A null sender on
            // completion means the add did not succeed.
            var names = new HashSet<string>(Locations?.Select(x => x.name ?? string.Empty) ?? new string[0], StringComparer.OrdinalIgnoreCase);
            var popup = new frmAddEditLocation();
            var vm = new LocationViewModel(true);
            vm.IsAddNew = true;
            vm.OnCompleted += (s, args) =>
            {
                Dispatcher.Invoke(() =>
                {
                    popup.Close();
                    if (s == null)
                    {
                        new frmMessageBox
                        {
                            Message = "Process Not Completed Successfully",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "OK",
                            CancelText = "Cancel"
                        }.ShowDialog();
                    }
                    else ReloadLocations(names);
                });
            };
            popup.DataContext = vm;
            popup.ShowDialog();
        }

        private static ItemTypeModel ToItemTypeModel(UTG_ItemTypes selected)
        {
            return UTGItemInspectionEditViewModel.ItemTypeForPopup(selected);
        }

        /// <summary>
        /// The existing collection is cleared and refilled rather than replaced, so the combo bound
        /// to ItemTypes keeps its source. Selection uses the id when positive, otherwise a
        /// case-insensitive name match, with the selection handler muted; the dependent lists are
        /// then loaded here explicitly.
        /// </summary>
        private void ReloadItemTypes(ItemTypeModel created)
        {
            if (ItemTypes == null) ItemTypes = new ObservableCollection<UTG_ItemTypes>();
            ItemTypes.Clear();
            foreach (var item in GetItemTypes()) ItemTypes.Add(item);

            _loadingSelection = true;
            if (created.ItemTypeID > 0)
            {
                SelectComboValue(ItemTypeComboBox, created.ItemTypeID);
            }
            else
            {
                var selected = ItemTypes.FirstOrDefault(x => string.Equals(x.Name, created.Name, StringComparison.OrdinalIgnoreCase));
                ItemTypeComboBox.SelectedItem = selected;
            }
            _loadingSelection = false;

            var selectedItem = ItemTypeComboBox.SelectedItem as UTG_ItemTypes;
            if (selectedItem != null)
            {
                PopulateManufacturers(selectedItem.ItemTypeID);
                PopulateStandards(selectedItem.ItemTypeID);
            }
        }

        private HashSet<string> ManufacturerNames()
        {
            // Collects the names of UTG_Manufactures items in the combo, ignoring case and blank
            // names. It returns an empty set when the combo has no items.
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (cmboManufacturer.Items == null) return names;
            foreach (var item in cmboManufacturer.Items)
            {
                if (item is UTG_Manufactures m && !string.IsNullOrWhiteSpace(m.ManufactureName))
                    names.Add(m.ManufactureName);
            }
            return names;
        }

        private void SelectNewManufacturer(HashSet<string> previousNames)
        {
            // Picks the first item whose name is not in the snapshot; a null name is compared as
            // empty text.
            foreach (var item in cmboManufacturer.Items)
            {
                if (item is UTG_Manufactures m && !previousNames.Contains(m.ManufactureName ?? string.Empty))
                {
                    cmboManufacturer.SelectedItem = m;
                    break;
                }
            }
        }

        private HashSet<string> StandardNames()
        {
            // Same approach as ManufacturerNames, for standards keyed by Name.
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var item in cmboStandard.Items)
            {
                if (item is UTG_Standards s && !string.IsNullOrWhiteSpace(s.Name)) names.Add(s.Name);
            }
            return names;
        }

        private void SelectNewStandard(HashSet<string> previousNames)
        {
            foreach (var item in cmboStandard.Items)
            {
                if (item is UTG_Standards s && !previousNames.Contains(s.Name ?? string.Empty))
                {
                    cmboStandard.SelectedItem = s;
                    break;
                }
            }
        }


        private void ReloadLocations(HashSet<string> previousNames)
        {
            // Refills Locations in place from GetEditLocations for FetchDataParam.rigId. It then
            // selects the first location whose name was not in the snapshot, provided that
            // location has an id.
            if (Locations == null) Locations = new ObservableCollection<LocationList>();
            Locations.Clear();
            foreach (var location in UtgInspectionLookup.GetEditLocations(FetchDataParam.rigId))
                Locations.Add(location);

            var newLocation = Locations.FirstOrDefault(x => !previousNames.Contains(x.name ?? string.Empty));
            if (newLocation != null && newLocation.id.HasValue) SelectComboValue(CombLocations, newLocation.id.Value);
        }

        private void LocationCombo_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var combo = sender as ComboBox;
            // With the dropdown closed, a wheel turn would change the combo's selection. Marking
            // the event handled stops that, and a copy of the event raised on the nearest
            // ScrollViewer scrolls the page instead. With the dropdown open, the combo keeps the
            // wheel for its list.
            if (combo == null || combo.IsDropDownOpen) return;
            e.Handled = true;
            var scrollViewer = FindScrollViewer(combo);
            if (scrollViewer == null) return;
            var forwarded = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = UIElement.MouseWheelEvent,
                Source = scrollViewer
            };
            scrollViewer.RaiseEvent(forwarded);
        }

        private static ScrollViewer FindScrollViewer(DependencyObject child)
        {
            // Walks up the visual tree from the given element, itself included, and returns the
            // first ScrollViewer, or null at the root.
            while (child != null)
            {
                var scrollViewer = child as ScrollViewer;
                if (scrollViewer != null) return scrollViewer;
                child = VisualTreeHelper.GetParent(child);
            }
            return null;
        }

        /// <summary>
        /// Load Manufacturers and Standards For Selected Item Type
        /// </summary>

        private void ItemTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Code-driven selections during load or reload skip this handler; those callers load
            // the dependent lists themselves.
            if (_loadingSelection) return;
            var selected = ItemTypeComboBox.SelectedItem as UTG_ItemTypes;
            if (selected != null)
            {
                int selectedId = selected.ItemTypeID;
                PopulateManufacturers(selectedId);
                PopulateStandards(selectedId);
            }
            else if (Manufactures != null)
            {
                // When the selection is cleared, only the Manufactures table is emptied; the combo
                // item sources assigned earlier are left as they are.
                Manufactures.Clear();
            }
        }

        public void PopulateManufacturers(int itemTypeId)
        {          //ItemId with Manufacturers
            var manufacturers = GetManufacturersForItemType(itemTypeId);
            // A fresh list becomes the combo's item source on every call, together with the value
            // and display paths that SelectComboValue and ComboId rely on. The previous selection
            // does not carry over unless a caller selects again.
            cmboManufacturer.ItemsSource = manufacturers;
            cmboManufacturer.SelectedValuePath = "ManufactureId";
            cmboManufacturer.DisplayMemberPath = "ManufactureName";
        }


        public void PopulateStandards(int itemTypeId)
        {
            // Empties the Standards table, then sets a fresh list on the standard combo, keyed by
            // StandardID and shown by Name.
            if (Standards != null) Standards.Clear();

            var standards = GetStandardsForItemType(itemTypeId);
            cmboStandard.ItemsSource = standards;
            cmboStandard.SelectedValuePath = "StandardID";
            cmboStandard.DisplayMemberPath = "Name";
        }


        private List<UTG_Manufactures> GetManufacturersForItemType(int itemTypeId)
        {
            return UtgInspectionLookup.GetManufacturers(itemTypeId, false);
        }

        private List<UTG_Standards> GetStandardsForItemType(int itemTypeId)
        {
            return UtgInspectionLookup.GetStandards(itemTypeId);
        }
        //----------------------------------------------------------------

        public void LoadImages(int inspectionId, string syncId)
        {
            // Clears both panels, then loads pictures for the inspection and sync id. A picture is
            // skipped when its path, or its SyncId when the path is blank, was already seen,
            // ignoring case; entries with neither are all kept. Pictures are split by IsSketch,
            // and RememberPictures records the loaded state that later decides which pictures need
            // upload.
            try
            {
                SelectedImagesPanel.Clear();
                SelectedSketches.Clear();

                // guard against duplicate tiles
                var seenPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (var image in UTGItemInspectionEditViewModel.LoadPictures(inspectionId, syncId))
                {
                    string key = string.IsNullOrWhiteSpace(image.PicturePath) ? image.SyncId : image.PicturePath;
                    if (!string.IsNullOrWhiteSpace(key) && !seenPaths.Add(key)) continue;
                    if (image.IsSketch) SelectedSketches.Add(image);
                    else SelectedImagesPanel.Add(image);
                }
                RememberPictures();
            }
            catch (Exception ex)
            {
                // On error the message is shown, the panels keep whatever was added before the
                // failure, and the remembered state is not updated.
                MessageBox.Show("Error loading images: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void AddImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Delegates to the upload button's handler, so the image gate and the eight-image
            // limit apply to both.
            UploadImage_Click(sender, e);
        }

        private bool AskDeleteMedia(bool isSketch)
        {
            var dialog = new frmMessageBox
            {
                Message = isSketch ? "Are you sure you want to delete this sketch?" : "Are you sure you want to delete this image?",
                BoxTitle = "Inspection Management System",
                SubmitText = "Yes",
                CancelText = "No"
            };
            dialog.ShowDialog();
            // True only when the user presses Yes.
            return dialog.OkClicked;
        }

        private async void DeleteImage_Click(object sender, RoutedEventArgs e)
        {
            // The picture comes from the button's Tag. It leaves the panel only when the view
            // model reports a successful delete, so a failed delete leaves the tile visible.
            if (sender is Button btn && btn.Tag is UTG_InspectionItems_Pictures imageItem)
            {
                try
                {
                    if (!AskDeleteMedia(false)) return;
                    bool success = await PipingVisualEditViewModel.DeletePictureAsync(imageItem);
                    if (success) SelectedImagesPanel.Remove(imageItem);
                }
                catch (Exception ex)
                {
                    new frmMessageBox { Message = ex.Message, BoxTitle = "Inspection Management System", SubmitText = "Ok, Got It", CancelText = "" }.ShowDialog();
                }
            }
        }

        private async void DeleteSketch_Click(object sender, RoutedEventArgs e)
        {
            // Same flow for sketches. Removing the sketch raises the collection handler, which
            // shows the upload prompt again.
            if (sender is Button btn && btn.Tag is UTG_InspectionItems_Pictures sketchItem)
            {
                try
                {
                    if (!AskDeleteMedia(true)) return;
                    bool success = await PipingVisualEditViewModel.DeletePictureAsync(sketchItem);
                    if (success) SelectedSketches.Remove(sketchItem);
                }
                catch (Exception ex)
                {
                    new frmMessageBox { Message = ex.Message, BoxTitle = "Inspection Management System", SubmitText = "Ok, Got It", CancelText = "" }.ShowDialog();
                }
            }
        }

        private void AddReadingRowButton_Click(object sender, RoutedEventArgs e)
        {
            // The grid is reattached if it is not already showing UTGMeasurements. Pending edits
            // are committed before the emptiness check, so text still being typed counts.
            if (UTGMeasurements == null)
            {
                UTGMeasurements = new ObservableCollection<UTGMeasurement>();
                selectedRow.UTGMeasurements = UTGMeasurements;
            }
            if (dgPipingReadings != null && !ReferenceEquals(dgPipingReadings.ItemsSource, UTGMeasurements))
                dgPipingReadings.ItemsSource = UTGMeasurements;

            CommitReadingsEdits();
            // Only one blank row may exist at a time. If any row has every reading field blank,
            // focus moves to that row instead of adding another.
            var emptyRow = UTGMeasurements.FirstOrDefault(IsReadingEmpty);
            if (emptyRow != null)
            {
                ShowAppMessage("Please fill the current reading row before adding another.");
                FocusReadingCell(emptyRow);
                return;
            }

            // New rows carry SyncId "0" and the logged-in user's ID, with the current time
            // recorded as both creation and modification time.
            var row = new UTGMeasurement
            {
                CreatedOn = DateTime.Now,
                ModifiedOn = DateTime.Now,
                CreatedBy = VelteVel.Classes.LoginModel.ID,
                ModifiedBy = VelteVel.Classes.LoginModel.ID,
                SyncId = "0"
            };
            UTGMeasurements.Add(row);
            FocusReadingCell(row);
        }

        private static bool IsReadingEmpty(UTGMeasurement row)
        {
            // A row counts as empty only when every one of its thirteen text fields is null or
            // whitespace; a null row also counts as empty.
            if (row == null) return true;
            return string.IsNullOrWhiteSpace(row.SerialNumber)
                && string.IsNullOrWhiteSpace(row.PointNPosition)
                && string.IsNullOrWhiteSpace(row.MinThickness)
                && string.IsNullOrWhiteSpace(row.TNominal)
                && string.IsNullOrWhiteSpace(row.Difference)
                && string.IsNullOrWhiteSpace(row.Piping)
                && string.IsNullOrWhiteSpace(row.Drawing)
                && string.IsNullOrWhiteSpace(row.CurrentThickness)
                && string.IsNullOrWhiteSpace(row.CorrosionRate)
                && string.IsNullOrWhiteSpace(row.RemainingLife)
                && string.IsNullOrWhiteSpace(row.Laudo)
                && string.IsNullOrWhiteSpace(row.DesignLife)
                && string.IsNullOrWhiteSpace(row.SEC);
        }

        private void FocusReadingCell(UTGMeasurement row)
        {
            // Selects and scrolls to the row right away. At Background priority, once the row's
            // container has been generated, it repeats the selection, focuses the grid and starts
            // editing the first cell.
            if (row == null || dgPipingReadings == null || dgPipingReadings.Columns.Count == 0) return;
            var firstColumn = dgPipingReadings.Columns[0];
            dgPipingReadings.SelectedItem = row;
            dgPipingReadings.ScrollIntoView(row, firstColumn);
            dgPipingReadings.CurrentCell = new DataGridCellInfo(row, firstColumn);
            // focus the grid and start editing once the row has been rendered
            dgPipingReadings.Dispatcher.BeginInvoke(new Action(() =>
            {
                dgPipingReadings.Focus();
                dgPipingReadings.SelectedItem = row;
                dgPipingReadings.CurrentCell = new DataGridCellInfo(row, dgPipingReadings.Columns[0]);
                dgPipingReadings.BeginEdit();
            }), DispatcherPriority.Background);
        }

        private async void PipingReadingDeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            // The row comes from the button's DataContext. After confirmation the reading is
            // deleted through the view model, and it is removed from the grid only if that call
            // did not throw.
            if (!(sender is Button button)) return;
            var row = button.DataContext as UTGMeasurement;
            if (row == null)
            {
                ShowAppMessage("Invalid row selected for deletion.");
                return;
            }

            var confirm = new frmMessageBox
            {
                Message = "Are you sure you want to delete this reading?",
                BoxTitle = "Inspection Management System - CONFIRMATION",
                SubmitText = "Yes, Delete",
                CancelText = "No, Keep"
            };
            confirm.ShowDialog();
            if (!confirm.OkClicked) return;

            try
            {
                await UTGItemInspectionEditViewModel.DeleteMeasurementAsync(row);
                UTGMeasurements.Remove(row);
            }
            catch (Exception ex)
            {
                ShowAppMessage("Error deleting reading: " + ex.Message);
            }
        }
    }
}
