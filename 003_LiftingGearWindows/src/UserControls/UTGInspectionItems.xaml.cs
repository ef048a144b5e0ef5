/*
 * Lists the UTG inspection records of the current job from the local database, fills in readable
 * item type, manufacturer and standard names, and lets the user filter, export, add, edit, copy,
 * paste, save, sync and delete them. DisplayList holds every loaded row. ApplyCombinedFilter
 * builds the grid's ItemsSource from it using the date range and the search text, and
 * UpdateListChrome then reads the counts from the grid. Every editor opens through OpenUtgEditor,
 * whose close handler reloads DisplayList from the local store. Save and delete write locally
 * first and reach the server only when InternetChecker reports a connection, and the sync label
 * and header are refreshed afterwards.
 */
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.UserControls.NDTSection;
using LiftingGear_Windows.ViewModels.NDTSection;
using Newtonsoft.Json;
using VelteVel.APIResponses;
using VelteVel.Classes;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace LiftingGear_Windows.UserControls
{
    public partial class UTGInspectionItems : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Filled in the constructor by the same query as DisplayList, but by a separate call.
        /// Filtering, saving and deleting in this class all work on DisplayList instead.
        /// </summary>
        public ObservableCollection<UTG_Item_InspectionsResponse.UTG_Item_Inspections> UTG_Item_InspectionsList { get; set; }
        /// <summary>
        /// The row that copy, paste and edit act on. It is set when a cell is clicked, by Ctrl+C
        /// and by OpenInspection, and PasteSelectedRow clones it.
        /// </summary>
        public
        UTG_Item_InspectionsResponse.UTG_Item_Inspections selectedRow;
        /// <summary>
        /// Static, so every instance shares one list and each constructor or reload replaces it. It
        /// holds all loaded rows, while the grid shows a filtered List built from it. Changes to
        /// DisplayList only appear in the grid after ApplyCombinedFilter runs again.
        /// </summary>
        public static
        ObservableCollection<UTG_Item_InspectionsResponse.UTG_Item_Inspections> DisplayList { get; set; }
        /// <summary>
        /// Lookup tables read in the constructor. ItemTypes is read again on every
        /// SetListDisplayNames call, so item type names always come from a fresh table.
        /// </summary>
        public DataTable Inspectors { get; set; }
        public DataTable ItemTypes { get; set; }
        public DataTable Manufactures { get; set; }
        public DataTable Standards { get; set; }
        public int InspectorId { get; set; }
        public string InspectorName { get; set; }
        /// <summary>
        /// Reads, counts, sync status and deletes for UTG rows in the local store all go through
        /// this view model.
        /// </summary>
        private readonly UtgPipingInspectionListViewModel _listModel = new UtgPipingInspectionListViewModel();
        private int Number = 0;

        public UTGInspectionItems()
        {
            InitializeComponent();
            UTG_Item_InspectionsList = new ObservableCollection<UTG_Item_InspectionsResponse.UTG_Item_Inspections>();
            DisplayList = new ObservableCollection<UTG_Item_InspectionsResponse.UTG_Item_Inspections>();
            // Any exception while loading is swallowed so the control is still built. Lists and
            // labels set before the failure keep their values.
            try
            {
                // If the loader returns null, the empty collection created above is kept.
                UTG_Item_InspectionsList = FetchDataFromSQLiteForGrid() ?? UTG_Item_InspectionsList;
                Inspectors = UtgInspectionLookup.GetDistinctInspectors();
                ItemTypes = UtgInspectionLookup.GetListItemTypes();
                // A second load rather than a reference to the list above, so DisplayList and
                // UTG_Item_InspectionsList are separate collections.
                DisplayList = FetchDataFromSQLiteForGrid() ?? DisplayList;
                // ApplyLinkedLookups must run before SetListDisplayNames. That method resolves
                // names from each row's FilteredManufacturers and FilteredStandards before it
                // falls back to the full lists.
                _listModel.ApplyLinkedLookups(DisplayList);
                SetListDisplayNames(DisplayList);
                ShowSyncCount();
                syncLablColorChanged();
                LblUser.Content = LoginModel.Username;
                // LookupLabel shows the error and returns null, so one failed lookup blanks only
                // its own label and the others still load.
                LblRig.Content = LookupLabel(() => UtgInspectionLookup.GetRigName(Validations.ComboRigID));
                LblJob.Content = LookupLabel(() => UtgInspectionLookup.GetJobNumber(Validations.ComboJobID));
                LblClient.Content = LookupLabel(() => UtgInspectionLookup.GetClientName(Validations.ClientID));
                lblInspector1.Content = GetAllInspectors();
            }
            catch
            {
            }
            // ApplyCombinedFilter sits outside the try, so the grid and counts are set even when
            // loading failed.
            DataContext = this;
            ApplyCombinedFilter();
        }

        /// <summary>
        /// Counts the rows the grid is showing after filtering, not DisplayList. For example, 3
        /// matching rows give "Displaying 1 - 3 of 3 records". A null ItemsSource, or one that is
        /// not an ICollection, counts as zero.
        /// </summary>
        private void UpdateListChrome()
        {
            int count = 0;
            var items = MyDataGrid.ItemsSource as System.Collections.ICollection;
            if (items != null)
                count = items.Count;
            lblTotalRecords.Content = count.ToString();
            lblDisplaying.Text = count == 0
                ? "Displaying 0 of 0 records"
                : "Displaying 1 - " + count + " of " + count + " records";
        }

        /// <summary>
        /// Shows a modal box and blocks until the user dismisses it.
        /// </summary>
        private static void ShowAppMessage(string message)
        {
            new Views.frmMessageBox
            {
                Message = message,
                BoxTitle = "Inspection Management System",
                SubmitText = "Ok, Got It",
                CancelText = "Cancel"
            }.ShowDialog();
        }

        /// <summary>
        /// Navigation happens only when the control is hosted inside MainWindow. Otherwise the
        /// click does nothing.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            if (Window.GetWindow(this) is MainWindow mainWindow)
                mainWindow.NavigateBack();
        }

        /// <summary>
        /// Attaches a close handler to the editor, then asks MainWindow to show it. When the editor
        /// closes, the handler reloads the grid from the local store and updates the counts and the
        /// sync colour, so rows added or changed in the editor appear here.
        /// </summary>
        private void OpenUtgEditor(NDTSection.UTGItemInspectionEdit editor)
        {
            void Handler(object s, EventArgs ev)
            {
                RefreshDataGrid();
                UpdateListChrome();
                syncLablColorChanged();
            }
            editor.EditorClosed += Handler;

            if (Window.GetWindow(this) is MainWindow mainWindow)
                mainWindow.OpenContentScreen(editor);
        }

        /// <summary>
        /// A null row is ignored. With editing true, the row is opened through the three-argument
        /// constructor and its images are loaded by inspection id and SyncId. Otherwise the
        /// one-argument constructor is used. Both callers in this class pass true.
        /// </summary>
        private void OpenInspection(UTG_Item_InspectionsResponse.UTG_Item_Inspections row, bool editing)
        {
            if (row == null) return;

            selectedRow = row;
            var editor = editing
                ? new NDTSection.UTGItemInspectionEdit(selectedRow, true, false)
                : new NDTSection.UTGItemInspectionEdit(selectedRow);

            if (editing) editor.LoadImages(selectedRow.UTGInspectionId, selectedRow.SyncId);

            OpenUtgEditor(editor);
        }

        /// <summary>
        /// Exports the grid's current Items, which are the filtered rows in view order, not the
        /// whole of DisplayList. Items that are not UTG inspection rows are skipped. A missing
        /// inspection date becomes an empty cell, and others are written as dd/MM/yyyy.
        /// </summary>
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            var rows = new List<Classes.UtgPipingDraftPdf.DraftRow>();
            if (MyDataGrid.Items != null)
            {
                foreach (var item in MyDataGrid.Items)
                {
                    var row = item as UTG_Item_InspectionsResponse.UTG_Item_Inspections;
                    if (row == null)
                        continue;
                    rows.Add(new Classes.UtgPipingDraftPdf.DraftRow
                    {
                        PicturePath = row.ListPicturePath,
                        Cells = new[]
                        {
                            row.ListInspectionDate.HasValue ? row.ListInspectionDate.Value.ToString("dd/MM/yyyy") : string.Empty,
                            row.ItemTypeName,
                            row.ManufacturerName,
                            row.StandardName,
                            row.SerialNumber,
                            row.TypeAndTag,
                            row.Transducer,
                            row.CalibrationBlock,
                            row.Revision,
                            row.InspectLineSys
                        }
                    });
                }
            }
            // There are 11 headers and 11 widths: the first pair is for the photo taken from
            // PicturePath, and the other ten match the ten Cells in order.
            Classes.UtgPipingDraftPdf.Download(
                "UTG Inspection Register",
                new[] { "Photo", "Inspection Date", "Item Type", "Manufacturer", "Standard", "Serial Number", "Type and Tag", "Transducer", "Calibration Block", "Revision", "Inspect Line Sys" },
                new[] { 10f, 12, 12, 12, 10, 10, 10, 10, 12, 8, 12 },
                rows);
        }

        /// <summary>
        /// Rejects the range only when both dates are set and the From day is later than the To
        /// day. Only the date parts are compared, so a From equal to To is accepted. On rejection
        /// the current filter stays as it was.
        /// </summary>
        private void ApplyDateFilter_Click(object sender, RoutedEventArgs e)
        {
            DateTime? from = dpFrom.SelectedDate;
            DateTime? to = dpTo.SelectedDate;
            if (from.HasValue && to.HasValue && from.Value.Date > to.Value.Date)
            {
                new Views.frmMessageBox
                {
                    BoxTitle = "Inspection Management System",
                    Message = "\"Date From\" cannot be later than \"Date To\".\nPlease adjust the range.",
                    SubmitText = "OK",
                    CancelText = ""
                }.ShowDialog();
                return;
            }
            ApplyCombinedFilter();
        }

        /// <summary>
        /// Clears both date bounds and filters again. The search text is kept.
        /// </summary>
        private void ClearDateFilter_Click(object sender, RoutedEventArgs e)
        {
            dpFrom.SelectedDate = null;
            dpTo.SelectedDate = null;
            ApplyCombinedFilter();
        }
        /// <summary>
        /// Builds a new list for the grid from DisplayList. The date test runs first, then the
        /// search. The `?.` guards let this run before the named controls exist.
        /// </summary>
        private void ApplyCombinedFilter()
        {
            if (DisplayList == null)
            {
                MyDataGrid.ItemsSource = null;
                ShowDateRange(false, null, null);
                UpdateListChrome();
                return;
            }

            string search = txtSerachBox?.Text == null ? string.Empty : txtSerachBox.Text.Trim();
            DateTime? from = dpFrom?.SelectedDate;
            DateTime? to = dpTo?.SelectedDate;
            // Setting either bound turns the date test on. An open side is then unbounded, but
            // rows without a date are still excluded.
            bool dateActive = from.HasValue || to.HasValue;

            var filtered = DisplayList.Where(item =>
            {
                if (dateActive)
                {
                    DateTime? day = InspectionDay(item.ListInspectionDate);
                    if (!day.HasValue) return false;
                    // Both bounds are inclusive by day. From the 1st to the 31st keeps a row timed
                    // late on the 31st, because only day values are compared.
                    if (from.HasValue && day.Value < from.Value.Date) return false;
                    if (to.HasValue && day.Value > to.Value.Date) return false;
                }
                // An empty or whitespace-only search keeps every row that passed the date test.
                // Otherwise the trimmed text must appear, ignoring case, in at least one of the
                // nine text fields.
                if (search.Length == 0) return true;
                return Contains(item.SerialNumber, search)
                    || Contains(item.ItemTypeName, search)
                    || Contains(item.ManufacturerName, search)
                    || Contains(item.StandardName, search)
                    || Contains(item.TypeAndTag, search)
                    || Contains(item.Transducer, search)
                    || Contains(item.CalibrationBlock, search)
                    || Contains(item.Revision, search)
                    || Contains(item.InspectLineSys, search);
            }).ToList();

            // The grid gets a plain List snapshot. Later adds to or removals from DisplayList do
            // not reach it until this method runs again.
            MyDataGrid.ItemsSource = filtered;
            ShowDateRange(dateActive, from, to);
            UpdateListChrome();
        }

        /// <summary>
        /// Treats DateTime.MinValue like null, as "no date". Otherwise it drops the time part, so a
        /// timed value compares by its day.
        /// </summary>
        private static DateTime? InspectionDay(DateTime? value)
        {
            if (!value.HasValue || value.Value == DateTime.MinValue)
                return null;
            return value.Value.Date;
        }

        /// <summary>
        /// Null or empty field values never match. Any other value matches if it contains the
        /// search as a substring, ignoring case.
        /// </summary>
        private static bool Contains(string value, string search)
        {
            return !string.IsNullOrEmpty(value)
                && value.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// The clear button and the badge are shown only while a bound is set. An unset bound is
        /// shown as "Any", so a From-only filter reads "&lt;from&gt; – Any".
        /// </summary>
        private void ShowDateRange(bool active, DateTime? from, DateTime? to)
        {
            btnClearFilter.Visibility = active ? Visibility.Visible : Visibility.Collapsed;
            dateRangeBadge.Visibility = active ? Visibility.Visible : Visibility.Collapsed;
            if (!active) return;
            string left = from.HasValue ? from.Value.ToString("dd MMM yyyy") : "Any";
            string right = to.HasValue ? to.Value.ToString("dd MMM yyyy") : "Any";
            txtDateRange.Text = left + " – " + right;
        }

        /// <summary>
        /// Used by buttons inside grid rows. It climbs from the clicked element to its DataGridRow
        /// and selects that row's item, so the handler acts on the clicked row rather than an
        /// earlier selection. Outside a row, the selection is left unchanged.
        /// </summary>
        private void EnsureSelectedRow(object sender)
        {
            var source = sender as DependencyObject;
            var row = source == null ? null : FindParent<System.Windows.Controls.DataGridRow>(source);
            if (row != null)
                MyDataGrid.SelectedItem = row.Item;
        }
        public List<UTG_Manufacturer_Response.UTG_Manufactures> GetAllManufacturers()
        {
            return UtgInspectionLookup.GetAllManufacturers();
        }
        public List<UTG_Standards_Response.UTG_Standards> GetAllStandards()
        {
            return UtgInspectionLookup.GetAllStandards();
        }

        /// <summary>
        /// CountUtg(true) gives the synced count and CountUtg(false) the total, shown as "Synced
        /// Items : x of y".
        /// </summary>
        private void ShowSyncCount()
        {
            var synced = _listModel.CountUtg(true);
            var total = _listModel.CountUtg(false);
            lblSync.Content = "Synced Items : " + synced + " of " + total;
        }
        /// <summary>
        /// On failure the error is shown and the inspector label gets an empty string instead of
        /// the exception spreading.
        /// </summary>
        public string GetAllInspectors()
        {
            try
            {
                return UtgInspectionLookup.GetInspectorNamesText();
            }
            catch (Exception exp)
            {
                ShowAppMessage(exp.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Wraps one label lookup. An exception is shown to the user and becomes null, so the
        /// caller keeps going.
        /// </summary>
        private string LookupLabel(Func<string> read)
        {
            try { return read(); }
            catch (Exception ex) { ShowAppMessage(ex.Message); return null; }
        }

        /// <summary>
        /// Asks the hosting MainWindow, if there is one, to refresh its own sync display after
        /// local data changes.
        /// </summary>
        private void RefreshHeaderSync()
        {
            if (Window.GetWindow(this) is MainWindow mainWindow)
                mainWindow.RefreshSyncInfo();
        }
        /// <summary>
        /// Red means at least one unsynced record and green means none. CheckForNotSyncedRecords
        /// returns false on error, so a failed check shows green.
        /// </summary>
        public void syncLablColorChanged()
        {
            bool notSynced = CheckForNotSyncedRecords();

            if (notSynced)
            {
                lblSync.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
            }
            else
            {
                lblSync.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Green);
            }
        }
        private bool CheckForNotSyncedRecords()
        {
            try
            {
                return _listModel.HasUnsyncedUtg();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An error occurred while checking for 'NOT SYNCED' records: {ex.Message}",
                                "Error",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                return false;
            }
        }
        /// <summary>
        /// Loads the rows for the job in Validations.ComboJobID. Every reload in this class assigns
        /// the result to DisplayList or UTG_Item_InspectionsList.
        /// </summary>
        public ObservableCollection<UTG_Item_InspectionsResponse.UTG_Item_Inspections> FetchDataFromSQLiteForGrid()
        {
            return _listModel.LoadUtg(Validations.ComboJobID);
        }
        /// <summary>
        /// Only records which row is selected. Nothing is copied to the system clipboard, and the
        /// clone is made later by PasteSelectedRow.
        /// </summary>
        private void CopySelectedRow()
        {
            try
            {
                selectedRow = MyDataGrid.SelectedItem as UTG_Item_InspectionsResponse.UTG_Item_Inspections;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Clones selectedRow through a JSON round trip and adds the clone to DisplayList as a new
        /// record. Any exception is swallowed, so nothing is pasted and no message appears.
        /// </summary>
        private void PasteSelectedRow()
        {
            try
            {
                if (selectedRow != null)
                {
                    // The new SyncId is one more than the largest numeric SyncId in DisplayList:
                    // SyncIds 12 and 40 give "41". An empty list or a SyncId that does not parse
                    // throws here, and the paste is dropped.
                    var SyncId = DisplayList.Max(item => long.Parse(item.SyncId));
                    var NewSyncID = (SyncId + 1).ToString();
                    // Deep copy the selected row
                    var selectedRowJson = JsonConvert.SerializeObject(selectedRow);
                    var newRow = JsonConvert.DeserializeObject<UTG_Item_InspectionsResponse.UTG_Item_Inspections>(selectedRowJson);
                    // The inspection id is reset to 0 and the serial number cleared, so
                    // SaveEditedRowsToLocalDatabase and delete treat the clone as a local-only row
                    // keyed by its SyncId.
                    newRow.SyncId = NewSyncID;
                    newRow.UTGInspectionId = 0;
                    newRow.SerialNumber = string.Empty;
                    Clipboard.Clear();
                    // The clone is added and shown before the editor opens in new-record mode.
                    DisplayList.Add(newRow);
                    ApplyCombinedFilter();
                    OpenUtgEditor(new NDTSection.UTGItemInspectionEdit(newRow, false, true));
                }
                else { return; }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Climbs the visual tree recursively and returns the nearest ancestor of type T. The start
        /// element itself is never returned, and null is returned at the root.
        /// </summary>
        public static T FindParent<T>(DependencyObject current) where T : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent(current);

            if (parent == null)
            {
                return null;
            }

            if (parent is T parentWithType)
            {
                return parentWithType;
            }

            return FindParent<T>(parent);
        }
        #region Find Generic Cell
        /// <summary>
        /// Searches depth-first in child order. Each child is tested before its descendants, and
        /// the first match wins.
        /// </summary>
        private T FindVisualChild<T>(DependencyObject visual) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++)
            {
                var child = VisualTreeHelper.GetChild(visual, i);
                if (child != null && child is T)
                {
                    return (T)child;
                }
                else
                {
                    T childItem = FindVisualChild<T>(child);
                    if (childItem != null)
                    {
                        return childItem;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the cell only if it contains a TextBox, so non-text cells, rows that are not
        /// generated and missing presenters all give null.
        /// </summary>
        private DataGridCell GetCell(DataGridRow row, int columnIndex)
        {
            if (row != null)
            {
                var presenter = FindVisualChild<DataGridCellsPresenter>(row);
                if (presenter != null)
                {
                    var cell = presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex) as DataGridCell;
                    if (cell != null)
                    {
                        var textBox = FindVisualChild<TextBox>(cell);
                        if (textBox != null)
                        {
                            return cell;
                        }
                    }
                }
            }
            return null;
        }
        #endregion
        /// <summary>
        /// Online, edits are saved locally first, then the UTG and piping-visual uploads run, then
        /// the UTG list is pulled, and only then is the grid reloaded. Offline, the edits are only
        /// saved locally. Any exception hides the overlay and shows the message, but a local save
        /// that already finished is kept.
        /// </summary>
        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Classes.InternetChecker.CheckForInternetConnection())
                {
                    loadingGrid.Visibility = Visibility.Visible;
                    SaveEditedRowsToLocalDatabase();
                    await ItemInspectionService.SendJsonDataAsyncUTGInspection();
                    await ItemInspectionService.SendJsonDataAsyncPipingVisual();
                    await ItemInspectionService.UTG_Item_InspectionsApi();
                    // RefreshInventoryData is async void and is not awaited here, so the lines
                    // after it run without waiting for it to finish.
                    RefreshInventoryData();
                    syncLablColorChanged();
                    RefreshHeaderSync();
                    loadingGrid.Visibility = Visibility.Collapsed;
                }
                else
                {
                    SaveEditedRowsToLocalDatabase();
                    RefreshHeaderSync();
                    ShowAppMessage("Data Updated Locally, Sync after Internet Connected! ");
                }
            }
            catch (Exception exp)
            {
                loadingGrid.Visibility = Visibility.Collapsed;
                ShowAppMessage(exp.Message);
            }
        }
        /// <summary>
        /// Writes every row in DisplayList, including rows hidden by the filter. Rows with neither
        /// a server id nor a SyncId are skipped. Rows not yet on the server (id 0) are matched by
        /// SyncId, and the rest by UTGInspectionId.
        /// </summary>
        private void SaveEditedRowsToLocalDatabase()
        {
            foreach (var listItem in DisplayList)
            {
                if (listItem.UTGInspectionId == 0 && string.IsNullOrWhiteSpace(listItem.SyncId))
                    continue;

                if (listItem.UTGInspectionId == 0)
                    UtgInspectionStore.UpdateBySyncId(listItem);
                else
                    UtgInspectionStore.UpdateByInspectionId(listItem);
            }
        }
        /// <summary>
        /// Recomputed on every key press in the grid, so it reflects only the current key and
        /// modifiers.
        /// </summary>
        public bool isCtrlPressed = false;
        /// <summary>
        /// Ctrl is detected from the pressed key itself or from the current modifiers. Ctrl+C
        /// records the row and Ctrl+V pastes it. Any other key goes to Validations.KeyDown, but
        /// only when the current cell holds a TextBox.
        /// </summary>
        private void MyDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                isCtrlPressed = true;
            }
            else
            {
                isCtrlPressed = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            }

            if (isCtrlPressed && e.Key == Key.C)
            {
                CopySelectedRow();
            }
            else if (isCtrlPressed && e.Key == Key.V)
            {
                PasteSelectedRow();
            }
            else
            {
                var cellInfo = MyDataGrid.CurrentCell;
                var currentRow = (DataGridRow)MyDataGrid.ItemContainerGenerator.ContainerFromItem(cellInfo.Item);
                var currentCell = GetCell(currentRow, MyDataGrid.Columns.IndexOf(cellInfo.Column));
                if (currentCell != null)
                {
                    var textBox = FindVisualChild<TextBox>(currentCell);
                    if (textBox != null)
                        Validations.KeyDown(e, textBox);
                }
            }
        }
        #region Edit, Copy, Delete Row

        /// <summary>
        /// Opens the selected row for editing. With no row selected, OpenInspection ignores the
        /// call.
        /// </summary>
        private void MyDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                OpenInspection(MyDataGrid.SelectedItem as UTG_Item_InspectionsResponse.UTG_Item_Inspections, true);
            }
            catch (Exception exp)
            {
                MessageBox.Show("An error occurred: " + exp.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// Climbs from the clicked element to its DataGridCell and selects that cell's data item,
        /// also recording it as selectedRow. Clicks that are not inside a cell, such as on headers
        /// or empty space, change nothing.
        /// </summary>
        private void MyDataGrid_PreviewMouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
        {
            DependencyObject dependencyObject = (DependencyObject)e.OriginalSource;

            while (dependencyObject != null && !(dependencyObject is DataGridCell))
            {
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
            }

            if (dependencyObject is DataGridCell cell)
            {
                MyDataGrid.SelectedItem = cell.DataContext;
                selectedRow = MyDataGrid.SelectedItem as UTG_Item_InspectionsResponse.UTG_Item_Inspections;
            }
        }
        /// <summary>
        /// The blank record is not added to DisplayList. It appears only if the editor stores it
        /// and the close handler reloads the grid.
        /// </summary>
        private void btnAddNew_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var newInspection = new UTG_Item_InspectionsResponse.UTG_Item_Inspections();
                var editor = new NDTSection.UTGItemInspectionEdit(newInspection, false, true);
                OpenUtgEditor(editor);
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Detaches the grid before forcing a garbage collection and waiting for finalizers, both
        /// on the UI thread. It then repeats the constructor's load, lookup and naming steps. The
        /// filter is applied again, so the user's search and dates still hold after the reload.
        /// </summary>
        private void RefreshDataGrid()
        {
            MyDataGrid.ItemsSource = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            DisplayList = FetchDataFromSQLiteForGrid();
            _listModel.ApplyLinkedLookups(DisplayList);
            SetListDisplayNames(DisplayList);
            ApplyCombinedFilter();
            ShowSyncCount();
        }
        #endregion
        #region Context Menu

        /// <summary>
        /// Context-menu version of Ctrl+V.
        /// </summary>
        private void PsatePipeItem_menu_Click(object sender, RoutedEventArgs e)
        {
            PasteSelectedRow();
        }

        /// <summary>
        /// Runs the server delete on a thread-pool thread. Returns true only if the server delete
        /// succeeded and the UTG list was pulled again, and false if the delete reported failure.
        /// Exceptions are rethrown as a new Exception carrying only the message.
        /// </summary>
        private async Task<bool> DeleteRecordFromServerUTG(List<int> inspectionIds)
        {
            try
            {
                // Run database operations on a background thread
                bool deleted = await Task.Run(() =>
                {
                    var dal = new UTGInspectionDAL(UTGInspectionDAL.UTGSubcategoryId);
                    return dal.DeleteOnServer(inspectionIds);
                });

                if (deleted)
                {
                    await ItemInspectionService.UTG_Item_InspectionsApi();
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Error deleting records from server: {ex.Message}");
            }

            return false;
        }

        /// <summary>
        /// Filters again on every keystroke in the search box.
        /// </summary>
        private void txtSerachBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            ApplyCombinedFilter();
        }

        /// <summary>
        /// Deletes every selected row after confirmation, not just the row whose button was
        /// clicked, which EnsureSelectedRow adds to the selection.
        /// </summary>
        private async void PipeItemDeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            EnsureSelectedRow(sender);
            if (MyDataGrid.SelectedItem != null)
            {
                var selectedItems = MyDataGrid.SelectedItems.Cast<UTG_Item_InspectionsResponse.UTG_Item_Inspections>().ToList();

                Views.frmMessageBox confirm = new Views.frmMessageBox
                {
                    Message = "Sure to Delete this Item",
                    BoxTitle = "Inspection Management System - CONFIRMATION",
                    SubmitText = "Yes, Delete This",
                    CancelText = "No, Keep This"
                };
                confirm.ShowDialog();
                if (!confirm.OkClicked)
                {
                    return;
                }
                // Show progress bar
                var progressBar = new LiftingGear_Windows.Views.frmProgressBar
                {
                    IsIndeterminate = true,
                    Progress = 0
                };
                progressBar.Show();
                // Start animation
                progressBar.Start();
                try
                {
                    bool synced = false;
                    // Rows with a server id are soft-deleted. Rows with id 0 whose status is "NOT
                    // SYNCED" are hard-deleted. Rows with id 0 and any other status fall in
                    // neither group, yet are still removed from the list below.
                    var itemsToSoftDelete = selectedItems.Where(item => item.UTGInspectionId > 0).ToList();
                    var itemsToHardDelete = selectedItems.Where(item =>
                        item.UTGInspectionId == 0 && _listModel.SyncStatus(item.SyncId) == "NOT SYNCED").ToList();
                    // Online, the server delete runs before the local steps, and its result
                    // decides the final message. With only hard deletes, synced stays true.
                    if (Classes.InternetChecker.CheckForInternetConnection())
                    {
                        synced = true;
                        if (itemsToSoftDelete.Any())
                        {
                            var inspectionIdsToDelete = itemsToSoftDelete.Select(item => item.UTGInspectionId).ToList();
                            // The local soft delete below runs even when this returns false.
                            synced = await DeleteRecordFromServerUTG(inspectionIdsToDelete);
                        }
                        if (itemsToHardDelete.Any())
                        {
                            await HardDeleteFromDatabase(itemsToHardDelete);
                        }
                        if (itemsToSoftDelete.Any())
                        {
                            await _listModel.SoftDeleteUtg(itemsToSoftDelete, LoginModel.ID);
                        }

                    }
                    else
                    {
                        if (itemsToHardDelete.Any())
                        {
                            await HardDeleteFromDatabase(itemsToHardDelete);
                        }
                        if (itemsToSoftDelete.Any())
                        {
                            await _listModel.SoftDeleteUtg(itemsToSoftDelete, LoginModel.ID);
                        }
                    }

                    // Update DisplayList and DataGrid
                    foreach (var item in selectedItems)
                    {
                        // Removal happens after the database steps succeed. If any step throws,
                        // the catch reloads from the local store instead.
                        DisplayList.Remove(item);
                    }
                    ApplyCombinedFilter();
                    // Refresh sync count
                    ShowSyncCount();

                    syncLablColorChanged();
                    RefreshHeaderSync();
                    // The progress window is closed before the result box opens, because the box
                    // is modal.
                    progressBar.Close();
                    if (synced)
                        new Views.frmMessageBox
                        {
                            Message = "Item Deleted and Synced Successfully.",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok",
                            CancelText = ""
                        }.ShowDialog();
                    else
                        new Views.frmMessageBox
                        {
                            Message = "Record deleted locally.\n " +
                                      "Please sync changes to the server when an internet connection is available. \n " +
                                      "If the problem persists, contact the Product Administrator for assistance.",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok",
                            CancelText = "Cancel"
                        }.ShowDialog();
                }
                catch (Exception ex)
                {
                    progressBar.Close();
                    MessageBox.Show($"Error deleting records: {ex.Message}", "Error",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                    // Refresh to show current state
                    DisplayList = FetchDataFromSQLiteForGrid();
                    _listModel.ApplyLinkedLookups(DisplayList);
                    SetListDisplayNames(DisplayList);
                    ApplyCombinedFilter();
                }

            }
            else
            {
                MessageBox.Show("Please select a record to delete.", "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Uses one connection and one transaction for all rows. For each SyncId, pictures and
        /// measurements are deleted before the master record. The commit comes only after every
        /// row, so an exception leaves the transaction uncommitted and it is discarded on disposal.
        /// The error is rethrown with only its message.
        /// </summary>
        private async Task HardDeleteFromDatabase(List<UTG_Item_InspectionsResponse.UTG_Item_Inspections> itemsToDelete)
        {
            try
            {
                using (var connection = new System.Data.SQLite.SQLiteConnection(DataAccess.Connection.ConnectionString))
                {
                    await connection.OpenAsync();
                    using (var transaction = connection.BeginTransaction())
                    {
                        foreach (var item in itemsToDelete)
                        {
                            await _listModel.DeletePicturesForMaster(connection, transaction, item.SyncId);

                            await _listModel.DeleteMeasurementsForMaster(connection, transaction, item.SyncId);

                            await _listModel.DeleteUtgInspection(connection, transaction, item.SyncId);

                        }
                        transaction.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Error hard deleting records from database: {ex.Message}");
            }
        }

        /// <summary>
        /// Selects the clicked row, then opens it for editing. Errors are shown in a message box.
        /// </summary>
        private void PipeItemEditBtn_Click(object sender, RoutedEventArgs e)
        {
            EnsureSelectedRow(sender);
            try
            {
                OpenInspection(MyDataGrid.SelectedItem as UTG_Item_InspectionsResponse.UTG_Item_Inspections, true);
            }
            catch (Exception exp)
            {
                MessageBox.Show("An error occurred: " + exp.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Unlike paste, this version loads the source row's measurements, takes a new SyncId from
        /// NextSyncId, and does not add the clone to DisplayList. The clone appears only after the
        /// editor closes and the grid reloads.
        /// </summary>
        private void PipeItemCopyBtn_Click(object sender, RoutedEventArgs e)
        {
            EnsureSelectedRow(sender);
            try
            {
                if (!(MyDataGrid.SelectedItem is UTG_Item_InspectionsResponse.UTG_Item_Inspections item))
                    return;

                // This local selectedRow hides the field, so the field keeps its earlier value.
                var selectedRow = MyDataGrid.SelectedItem as UTG_Item_InspectionsResponse.UTG_Item_Inspections;
                var selectedRowJson = JsonConvert.SerializeObject(selectedRow);
                var newRow = JsonConvert.DeserializeObject<UTG_Item_InspectionsResponse.UTG_Item_Inspections>(selectedRowJson);
                _listModel.LoadCopyMeasurements(selectedRow);
                // Measurements are taken from the source row after LoadCopyMeasurements has run on
                // it, instead of from the JSON copy made before that call.
                newRow.UTGMeasurements = selectedRow.UTGMeasurements;
                newRow.SyncId = _listModel.NextSyncId();
                newRow.UTGInspectionId = 0;
                newRow.SerialNumber = string.Empty;
                var editor = new NDTSection.UTGItemInspectionEdit(newRow, false, true);
                OpenUtgEditor(editor);
            }
            catch (Exception exp)
            {
                MessageBox.Show("An error occurred: " + exp.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion
        /// <summary>
        /// Sets ItemTypeName, ManufacturerName and StandardName on each row. Each manufacturer or
        /// standard id is looked up first in the row's filtered list and then in the full list. For
        /// example, ManufacturerId 7 missing from the filtered list but present in the full list
        /// takes the full list's name. A missing id or no match gives an empty string.
        /// </summary>
        private void SetListDisplayNames(IEnumerable<UTG_Item_InspectionsResponse.UTG_Item_Inspections> items)
        {
            if (items == null) return;
            ItemTypes = UtgInspectionLookup.GetListItemTypes();
            var allManufacturers = GetAllManufacturers() ?? new List<UTG_Manufacturer_Response.UTG_Manufactures>();
            var allStandards = GetAllStandards() ?? new List<UTG_Standards_Response.UTG_Standards>();
            foreach (var item in items)
            {
                item.ItemTypeName = LookupItemTypeName(item.ItemtypeId);
                var manufacturer = item.FilteredManufacturers == null ? null
                    : item.FilteredManufacturers.FirstOrDefault(m => item.ManufacturerId.HasValue && m.ManufactureId == item.ManufacturerId.Value);
                if (manufacturer == null && item.ManufacturerId.HasValue)
                    manufacturer = allManufacturers.FirstOrDefault(m => m.ManufactureId == item.ManufacturerId.Value);
                item.ManufacturerName = manufacturer == null ? string.Empty : manufacturer.ManufactureName;
                UTG_Standards_Response.UTG_Standards standard = null;
                if (item.StandardId.HasValue)
                {
                    standard = item.FilteredStandards == null ? null
                        : item.FilteredStandards.FirstOrDefault(s => s.StandardID == item.StandardId.Value);
                    if (standard == null)
                        standard = allStandards.FirstOrDefault(s => s.StandardID == item.StandardId.Value);
                }
                item.StandardName = standard == null ? string.Empty : standard.Name;
            }
        }

        /// <summary>
        /// Returns an empty string if the table has no Name column or the id is not positive. Each
        /// row is checked by ItemTypeID first, then by Id, using whichever of those columns exist,
        /// and the first matching row's Name is returned (empty if DBNull).
        /// </summary>
        private string LookupItemTypeName(int itemTypeId)
        {
            if (ItemTypes == null || itemTypeId <= 0 || !ItemTypes.Columns.Contains("Name"))
                return string.Empty;
            bool byDataId = ItemTypes.Columns.Contains("ItemTypeID");
            bool byId = ItemTypes.Columns.Contains("Id");
            foreach (DataRow row in ItemTypes.Rows)
            {
                if (byDataId && row["ItemTypeID"] != DBNull.Value && Convert.ToInt32(row["ItemTypeID"]) == itemTypeId)
                    return row["Name"] == DBNull.Value ? string.Empty : row["Name"].ToString();
                if (byId && row["Id"] != DBNull.Value && Convert.ToInt32(row["Id"]) == itemTypeId)
                    return row["Name"] == DBNull.Value ? string.Empty : row["Name"].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// When an item type combo in a row changes, that row's manufacturer and standard choices
        /// are refilled with the ones linked to the row's current ItemtypeId. The row's chosen
        /// ManufacturerId and StandardId are left as they are.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ComboBox cb && cb.DataContext is UTG_Item_InspectionsResponse.UTG_Item_Inspections row)
            {
                int itemTypeId = row.ItemtypeId;
                row.FilteredManufacturers.Clear();
                foreach (var m in UtgInspectionLookup.GetLinkedManufacturers(itemTypeId))
                    row.FilteredManufacturers.Add(m);
                row.FilteredStandards.Clear();
                foreach (var s in UtgInspectionLookup.GetLinkedStandards(itemTypeId))
                    row.FilteredStandards.Add(s);
            }
        }
        /// <summary>
        /// Runs synchronously and always returns an already-completed task. It reloads DisplayList
        /// and builds each row's filtered lists from the full lists by item type. Rows with item
        /// type 0 or less keep whatever the loader gave them. It then sets names and filters again,
        /// and shows any error instead of throwing it.
        /// </summary>
        public Task InventoryItemInspections()
        {
            try
            {
                DisplayList = FetchDataFromSQLiteForGrid();
                var allManufacturers = GetAllManufacturers();
                var allStandards = GetAllStandards();
                foreach (var item in DisplayList)
                {
                    if (item.ItemtypeId > 0)
                    {
                        item.FilteredManufacturers = new ObservableCollection<UTG_Manufacturer_Response.UTG_Manufactures>(
                            allManufacturers.Where(m => m.ItemtypeId == item.ItemtypeId));
                        item.FilteredStandards = new ObservableCollection<UTG_Standards_Response.UTG_Standards>(
                        allStandards.Where(s => s.ItemtypeID == item.ItemtypeId));
                    }
                }
                SetListDisplayNames(DisplayList);
                ApplyCombinedFilter();
            }
            catch (Exception ex)
            {
                ShowAppMessage(ex.Message);
            }
            return Task.CompletedTask;
        }
        /// <summary>
        /// Async void, so callers cannot await it, and any exception is swallowed. The sync colour
        /// and count are updated after the reload.
        /// </summary>
        private async void RefreshInventoryData()
        {
            try
            {
                await InventoryItemInspections();
                syncLablColorChanged();
                ShowSyncCount();
            }
            catch (Exception)
            {
            }
        }
    }
}
