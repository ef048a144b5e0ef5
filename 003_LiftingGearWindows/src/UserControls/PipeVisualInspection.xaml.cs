/*
 * Lists the piping visual inspection records of the current job in a WPF grid and handles search,
 * a date range, editing, copy and paste, deletion, PDF export and syncing with the server. Records
 * are loaded from the local store through the list view model into the static DisplayList, then
 * given linked lookups and display names for item type, manufacturer and standard.
 * ApplyCombinedFilter narrows that list into a separate List that becomes the grid's ItemsSource,
 * and it updates the footer counts. After an edit, save, sync or delete, the list is reloaded from
 * the store and the filter is applied again, so the grid always shows a filtered snapshot rather
 * than DisplayList itself.
 */
using System;
using System.Collections;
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
using Newtonsoft.Json;
using static VelteVel.APIResponses.PipeVisual_Inspection_Response;
using VelteVel.Classes;
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.ViewModels.NDTSection;
using UtgManufacturer = VelteVel.APIResponses.UTG_Manufacturer_Response.UTG_Manufactures;
using UtgStandard = VelteVel.APIResponses.UTG_Standards_Response.UTG_Standards;

namespace LiftingGear_Windows.UserControls
{
    public partial class PipeVisualInspection : UserControl
    {
        /// <summary>
        /// Row that Ctrl+V copies from and that OpenInspection passes to the editor. Ctrl+C sets
        /// it, and so do a left click on a cell and opening a row.
        /// </summary>
        public Pipe_Visual_Inspections selectedRow;

        /// <summary>
        /// Data access and lookup logic for the list: loading, sync counts, linked lookups and
        /// local and server deletes all go through this instance.
        /// </summary>
        private readonly ViewModels.NDTSection.UtgPipingInspectionListViewModel _listModel
            = new ViewModels.NDTSection.UtgPipingInspectionListViewModel();

        /// <summary>
        /// Static, so every instance of this control shares one list, and each constructor or
        /// reload replaces it. The grid never binds to it directly and only sees what
        /// ApplyCombinedFilter copies out of it.
        /// </summary>
        public static ObservableCollection<Pipe_Visual_Inspections> DisplayList { get; set; }

        /// <summary>
        /// Item type register as a table. SetListDisplayNames reloads it on every call, and
        /// LookupItemTypeName reads it.
        /// </summary>
        public DataTable ItemTypes { get; set; }

        /// <summary>
        /// Set again on every key press in the grid from the current modifier state. Only the copy
        /// and paste shortcuts read it.
        /// </summary>
        public bool isCtrlPressed = false;

        public PipeVisualInspection()
        {
            InitializeComponent();

            // Start with an empty collection so the filter and footer have a list to work on, even
            // if loading below fails.
            DisplayList = new ObservableCollection<Pipe_Visual_Inspections>();

            try
            {
                ItemTypes = UtgInspectionLookup.GetListItemTypes();
                // A null result from the store keeps the empty collection instead of leaving the
                // list null.
                DisplayList = FetchDataFromSQLiteForGrid() ?? DisplayList;
                // Linked lookups are applied before display names are set, because
                // SetListDisplayNames reads each row's filtered manufacturer and standard lists
                // first.
                _listModel.ApplyLinkedLookups(DisplayList);
                SetListDisplayNames(DisplayList);
                ShowSyncCount();
                syncLablColorChanged();

                LblUser.Content = LoginModel.Username;
                LblRig.Content = LookupLabel(() => UtgInspectionLookup.GetRigName(Validations.ComboRigID));
                LblJob.Content = LookupLabel(() => UtgInspectionLookup.GetJobNumber(Validations.ComboJobID));
                LblClient.Content = LookupLabel(() => UtgInspectionLookup.GetClientName(Validations.ClientID));
                lblInspector1.Content = GetAllInspectors();
            }
            catch
            {
                // keep what loaded
            }
            // These run outside the try, so binding and the first filter pass happen even when a
            // lookup above threw and left later labels unset.
            DataContext = this;
            ApplyCombinedFilter();
        }

        /// <summary>
        /// Footer text based on the rows actually bound to the grid. There is no paging, so 5
        /// filtered rows show "Displaying 1 - 5 of 5 records", and an empty result gets its own
        /// wording.
        /// </summary>
        private void UpdateListChrome()
        {
            var count = 0;
            // ApplyCombinedFilter binds a List, which implements ICollection. A null or other
            // source counts as 0.
            var source = MyDataGrid.ItemsSource as ICollection;
            if (source != null) count = source.Count;
            lblTotalRecords.Content = count.ToString();
            lblDisplaying.Text = count == 0 ? "Displaying 0 of 0 records" : "Displaying 1 - " + count + " of " + count + " records";
        }

        private static void ShowAppMessage(string message)
        {
            new Views.frmMessageBox { Message = message, BoxTitle = "Inspection Management System", SubmitText = "Ok, Got It", CancelText = "Cancel" }.ShowDialog();
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this) as MainWindow;
            window?.NavigateBack();
        }

        /// <summary>
        /// Opens the editor in the main window and refreshes the list when it closes.
        /// </summary>
        private void OpenPipeEditor(NDTSection.PipeVisualAddEditForm editor)
        {
            // Subscribed before the editor opens. However the editor closes, the grid is reloaded
            // from the store, so saved changes and newly added rows appear.
            editor.EditorClosed += (s, ev) =>
            {
                RefreshDataGrid();
                UpdateListChrome();
                syncLablColorChanged();
            };
            (Window.GetWindow(this) as MainWindow)?.OpenContentScreen(editor);
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so the unsynced check and any error dialog it raises only
        /// happen when a connection is found.
        /// </summary>
        private bool OnlineWithUnsyncedRows()
        {
            return InternetChecker.CheckForInternetConnection() && CheckForNotSyncedRecords();
        }

        private void OpenInspection(Pipe_Visual_Inspections row, bool editing)
        {
            // A double click or button press with nothing selected reaches here with null and does
            // nothing.
            if (row == null) return;
            selectedRow = row;

            if (editing)
            {
                // When editing, the row reaches the editor with its measurements cleared. The
                // change is made on the shared row object itself, not on a copy.
                selectedRow.UTGMeasurements = null;
            }

            var editor = editing
                ? new NDTSection.PipeVisualAddEditForm(selectedRow, true, false)
                : new NDTSection.PipeVisualAddEditForm(selectedRow);

            // Images are looked up by both the server inspection id and the local sync id, so rows
            // that have never synced (id 0) can still find their pictures.
            editor.LoadImages(selectedRow.UTGInspectionId, selectedRow.SyncId);

            OpenPipeEditor(editor);
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            // Exports what the grid currently shows, in grid order, so the active search and date
            // range also limit the PDF.
            var draftRows = new List<Classes.UtgPipingDraftPdf.DraftRow>();
            if (MyDataGrid.Items != null)
            {
                foreach (var item in MyDataGrid.Items)
                {
                    var row = item as Pipe_Visual_Inspections;
                    if (row == null) continue;

                    // Nine text cells plus the picture path, which fills the first "Photo" column.
                    // This gives ten columns, matching the ten headers and the ten widths below.
                    draftRows.Add(new Classes.UtgPipingDraftPdf.DraftRow
                    {
                        PicturePath = row.ListPicturePath,
                        Cells = new[]
                        {
                            row.ItemTypeName, row.ManufacturerName, row.StandardName, row.SerialNumber,
                            row.Revision, row.ExecutedService, row.InspectLineSys, row.Wo, row.Scope
                        }
                    });
                }
            }

            Classes.UtgPipingDraftPdf.Download(
                "Piping Visual Inspection Register",
                new[]
                {
                    "Photo", "Item Type", "Manufacturer", "Standard", "Serial Number",
                    "Revision", "Executed Service", "Inspect Line Sys", "Wo", "Scope"
                },
                new float[] { 10, 12, 12, 10, 10, 8, 12, 12, 8, 12 },
                draftRows);
        }

        private void ApplyDateFilter_Click(object sender, RoutedEventArgs e)
        {
            var from = dpFrom.SelectedDate;
            var to = dpTo.SelectedDate;

            // Only calendar days are compared, so the same day on both ends is accepted. When the
            // range is rejected, the filter is not reapplied and the grid keeps its previous
            // contents.
            if (from.HasValue && to.HasValue && from.Value.Date > to.Value.Date)
            {
                new Views.frmMessageBox
                {
                    BoxTitle = "Inspection Management System",
                    Message = "\"Date From\" cannot be later than \"Date To\".\nPlease adjust the range.",
                    SubmitText = "OK",
                    CancelText = string.Empty
                }.ShowDialog();
                return;
            }

            ApplyCombinedFilter();
        }

        private void ClearDateFilter_Click(object sender, RoutedEventArgs e)
        {
            // Clearing both pickers makes dateActive false, so the next pass drops the date test
            // and hides the badge and the clear button.
            dpFrom.SelectedDate = null;
            dpTo.SelectedDate = null;
            ApplyCombinedFilter();
        }

        /// <summary>
        /// One predicate over the loaded list, so the date range and the search text narrow each other.
        /// </summary>
        private void ApplyCombinedFilter()
        {
            // DisplayList can be null after a reload from the store, because the reload paths have
            // no null fallback. In that case the grid is emptied and the footer shows zero.
            if (DisplayList == null) { MyDataGrid.ItemsSource = null; ShowDateRange(false, null, null); UpdateListChrome(); return; }
            // The null-conditional reads treat a missing search box or date picker as an empty
            // search or an open bound.
            var search = txtSerachBox?.Text == null ? string.Empty : txtSerachBox.Text.Trim();
            var from = dpFrom?.SelectedDate;
            var to = dpTo?.SelectedDate;
            var dateActive = from.HasValue || to.HasValue;

            var filtered = DisplayList
                .Where(item =>
                {
                    // Once either bound is set, rows without a usable inspection date are
                    // excluded. Both bounds are inclusive and compared by day, so a row stamped
                    // late on the To day still passes.
                    if (dateActive)
                    {
                        var day = InspectionDay(item.Insp_Date);
                        if (day == null) return false;
                        if (from.HasValue && day.Value < from.Value.Date) return false;
                        if (to.HasValue && day.Value > to.Value.Date) return false;
                    }

                    // The search is a case-insensitive substring test across nine text fields, and
                    // a match in any one of them keeps the row. For example, "abc" matches a
                    // serial "XABC1". An empty or all-blank search keeps every row that passed the
                    // date test.
                    if (search.Length == 0) return true;
                    return Contains(item.SerialNumber, search)
                        || Contains(item.ItemTypeName, search)
                        || Contains(item.ManufacturerName, search)
                        || Contains(item.StandardName, search)
                        || Contains(item.Revision, search)
                        || Contains(item.ExecutedService, search)
                        || Contains(item.InspectLineSys, search)
                        || Contains(item.Wo, search)
                        || Contains(item.Scope, search);
                })
                .ToList();

            // ToList makes a fixed copy, so rows later added to or removed from DisplayList only
            // show after this runs again.
            MyDataGrid.ItemsSource = filtered;
            ShowDateRange(dateActive, from, to);
            UpdateListChrome();
        }

        private static DateTime? InspectionDay(DateTime? value)
        {
            // DateTime.MinValue is treated like null, so default dates count as "no date" under
            // the date filter.
            return value == null || value == DateTime.MinValue ? null : value.Value.Date;
        }

        private static bool Contains(string value, string search)
        {
            return !string.IsNullOrEmpty(value)
                && value.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private void ShowDateRange(bool active, DateTime? from, DateTime? to)
        {
            btnClearFilter.Visibility = active ? Visibility.Visible : Visibility.Collapsed;
            dateRangeBadge.Visibility = active ? Visibility.Visible : Visibility.Collapsed;
            if (!active) return;

            // An open bound shows as "Any". With only From set, the badge reads the From date, a
            // dash, then "Any".
            var fromText = from.HasValue ? from.Value.ToString("dd MMM yyyy") : "Any";
            var toText = to.HasValue ? to.Value.ToString("dd MMM yyyy") : "Any";
            txtDateRange.Text = fromText + " – " + toText;
        }

        /// <summary>
        /// Selects the grid row that holds the clicked row button.
        /// </summary>
        private void EnsureSelectedRow(object sender)
        {
            // Row buttons can be clicked without the grid selecting their row first. Walking up
            // from the button to its DataGridRow makes the delete, edit and copy handlers act on
            // that row. If no row is found, the existing selection is used.
            var row = (sender as DependencyObject) == null
                ? null
                : FindParent<DataGridRow>((DependencyObject)sender);
            if (row != null) MyDataGrid.SelectedItem = row.Item;
        }
        private void ShowSyncCount()
        {
            // The first figure comes from CountPiping(true) and the second from
            // CountPiping(false).
            lblSync.Content = "Synced Items : " + _listModel.CountPiping(true)
                                                + " of " + _listModel.CountPiping(false);
        }



        public string GetAllInspectors()
        {
            try
            {
                // On failure the error is shown and the inspector label is left empty, so the
                // constructor keeps going.
                return UtgInspectionLookup.GetInspectorNamesText();
            }
            catch (Exception ex)
            {
                ShowAppMessage(ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Runs one label lookup, shows any error in the app dialog and returns null so the label
        /// stays blank.
        /// </summary>
        private string LookupLabel(Func<string> read)
        {
            try
            {
                return read();
            }
            catch (Exception ex)
            {
                ShowAppMessage(ex.Message);
                return null;
            }
        }

        private void RefreshHeaderSync()
        {
            var window = Window.GetWindow(this) as MainWindow;
            window?.RefreshSyncInfo();
        }

        public void syncLablColorChanged()
        {
            // Red while any unsynced piping row exists, green otherwise. If the check fails, it
            // shows an error and reports false, so the label turns green.
            var hasNotSynced = CheckForNotSyncedRecords();
            if (hasNotSynced)
            {
                lblSync.Foreground = new SolidColorBrush(Colors.Red);
            }
            else
            {
                lblSync.Foreground = new SolidColorBrush(Colors.Green);
            }
        }

        private bool CheckForNotSyncedRecords()
        {
            try
            {
                return _listModel.HasUnsyncedPiping();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An error occurred while checking for 'NOT SYNCED' records: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        public ObservableCollection<Pipe_Visual_Inspections> FetchDataFromSQLiteForGrid()
        {
            // Loads rows for the job chosen in the combo selection (Validations.ComboJobID).
            return _listModel.LoadPiping(Validations.ComboJobID);
        }

        private void CopySelectedRow()
        {
            try
            {
                // Only a reference is kept and nothing is put on the clipboard. Paste serializes
                // the row at that time, so edits made between copy and paste are carried over.
                selectedRow = MyDataGrid.SelectedItem as Pipe_Visual_Inspections;
            }
            catch (Exception)
            {
            }
        }

        private void PasteSelectedRow()
        {
            try
            {
                if (selectedRow != null)
                {
                    // The new sync id is one past the largest in the whole list. For example, ids
                    // "3" and "7" give "8". A null or non-numeric id makes long.Parse throw, and
                    // an empty list makes Max throw; either way the catch ends the paste with
                    // nothing added.
                    var maxSyncId = DisplayList.Max(item => long.Parse(item.SyncId));
                    var newSyncId = (maxSyncId + 1).ToString();
                    // A JSON round trip gives a separate object, so changing the pasted row leaves
                    // the copied row untouched.
                    var json = JsonConvert.SerializeObject(selectedRow);
                    var pasted = JsonConvert.DeserializeObject<Pipe_Visual_Inspections>(json);
                    pasted.SyncId = newSyncId;
                    // Id 0 and a blank serial mark the copy as a new, unsynced record, so saving
                    // matches it by its sync id.
                    pasted.UTGInspectionId = 0;
                    pasted.SerialNumber = string.Empty;
                    Clipboard.Clear();
                    // The grid shows a separate filtered list, so it is rebuilt after DisplayList
                    // grows. Saving the list only updates stored rows, so the pasted row opens in
                    // the editor as a new record.
                    DisplayList.Add(pasted);
                    ApplyCombinedFilter();
                    OpenPipeEditor(new NDTSection.PipeVisualAddEditForm(pasted, false, true));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the nearest ancestor of type T, never the element itself, and null once the
        /// visual root is passed.
        /// </summary>
        public static T FindParent<T>(DependencyObject current) where T : DependencyObject
        {
            var parent = VisualTreeHelper.GetParent(current);
            if (parent == null) return null;

            if (parent is T result) return result;

            return FindParent<T>(parent);
        }

        // Helper method to find visual child of type T
        private T FindVisualChild<T>(DependencyObject visual) where T : DependencyObject
        {
            // Depth-first and in child order, so the first match in the subtree is returned.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++)
            {
                var child = VisualTreeHelper.GetChild(visual, i);
                if (child != null && child is T)
                {
                    return (T)child;
                }
                var childOfChild = FindVisualChild<T>(child);
                if (childOfChild != null)
                {
                    return childOfChild;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the cell only if it holds a TextBox, and null when the row, its cells presenter,
        /// or the cell container has not been generated.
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
                        var TextCellContent = FindVisualChild<TextBox>(cell);
                        if (TextCellContent != null)
                        {
                            return cell;
                        }
                    }
                }
            }
            return null;
        }

        private async void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Connectivity is checked once. If the connection drops mid-sync, the catch below
                // hides the overlay and shows the error.
                if (InternetChecker.CheckForInternetConnection())
                {
                    loadingGrid.Visibility = Visibility.Visible;
                    // Edited rows are written to the local store first so the uploads that follow
                    // send the latest values. The three service calls then run in sequence before
                    // the grid is reloaded.
                    SaveEditedRowsToLocalDatabase();
                    await ItemInspectionService.SendJsonDataAsyncUTGInspection();
                    await ItemInspectionService.SendJsonDataAsyncPipingVisual();
                    await ItemInspectionService.UTG_Item_InspectionsApi();
                    RefreshInventoryData();
                    syncLablColorChanged();
                    RefreshHeaderSync();
                    loadingGrid.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // Offline, the save stays local and the grid is not reloaded, so it keeps
                    // showing the in-memory rows.
                    SaveEditedRowsToLocalDatabase();
                    RefreshHeaderSync();
                    ShowAppMessage("Data Updated Locally, Sync after Internet Connected! ");
                }
            }
            catch (Exception ex)
            {
                loadingGrid.Visibility = Visibility.Collapsed;
                ShowAppMessage(ex.Message);
            }
        }

        /// <summary>
        /// Rows without a server id are updated by their sync id, synced rows by their inspection id.
        /// </summary>
        private void SaveEditedRowsToLocalDatabase()
        {
            // Goes through the whole DisplayList, not just the filtered rows, so edits on rows
            // hidden by the filter are saved too.
            foreach (var item in DisplayList)
            {
                // A row with neither a server id nor a sync id has no key to match a stored
                // record, so it is skipped.
                if (item.UTGInspectionId == 0 && string.IsNullOrWhiteSpace(item.SyncId))
                    continue;

                if (item.UTGInspectionId == 0)
                    PipingInspectionStore.UpdateBySyncId(item);
                else
                    PipingInspectionStore.UpdateByInspectionId(item);
            }
        }

        private void MyDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            isCtrlPressed = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;

            // Ctrl+C and Ctrl+V copy and paste whole inspection rows. Every other key goes to the
            // text box of the cell being edited.
            if (isCtrlPressed && e.Key == Key.C)
            {
                CopySelectedRow();
            }
            else if (isCtrlPressed && e.Key == Key.V)
            {
                PasteSelectedRow();
            }
            else // handle the other keys normally...
            {
                // When no cell is current, the row lookup comes back null and GetCell returns
                // null, so the key is passed on untouched.
                var currentCell = MyDataGrid.CurrentCell;
                var row = (DataGridRow)MyDataGrid.ItemContainerGenerator.ContainerFromItem(currentCell.Item);
                var cell = GetCell(row, MyDataGrid.Columns.IndexOf(currentCell.Column));
                if (cell != null)
                {
                    var TextCellContent = FindVisualChild<TextBox>(cell);
                    if (TextCellContent != null)
                        VelteVel.Classes.Validations.KeyDown(e, TextCellContent);
                }
            }
        }

        private void MyDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                OpenInspection(MyDataGrid.SelectedItem as Pipe_Visual_Inspections, editing: true);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void MyDataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Walks up from the clicked element to its cell. Clicking any cell part then selects
            // that row and makes it the paste source, even without Ctrl+C.
            var originalSource = (DependencyObject)e.OriginalSource;
            while (originalSource != null && !(originalSource is DataGridCell))
            {
                originalSource = VisualTreeHelper.GetParent(originalSource);
            }

            if (originalSource is DataGridCell cell)
            {
                MyDataGrid.SelectedItem = cell.DataContext;
                selectedRow = MyDataGrid.SelectedItem as Pipe_Visual_Inspections;
            }
        }

        private void btnAddNew_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // New records open with the same editor flags as pasted and copied rows.
                var editor = new NDTSection.PipeVisualAddEditForm(new Pipe_Visual_Inspections(), false, true);
                OpenPipeEditor(editor);
            }
            catch (Exception)
            {
            }
        }

        private void PsatePipeItem_menu_Click(object sender, RoutedEventArgs e)
        {
            PasteSelectedRow();
        }

        private async Task<bool> DeleteRecordFromServerPV(List<int> inspectionIds)
        {
            try
            {
                // The server call runs on a worker thread. Only a successful delete is followed by
                // the inspections refresh.
                var deleted = await Task.Run(() => _listModel.DeletePipingOnServer(inspectionIds));
                if (deleted)
                {
                    await ItemInspectionService.UTG_Item_InspectionsApi();
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Errors are rethrown with a prefix, so the delete handler's catch shows them and
                // reloads the list.
                throw new Exception($"Error deleting records from server: {ex.Message}");
            }
            return false;
        }

        private void txtSerachBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            ApplyCombinedFilter();
        }
        private async void PipeItemDeleteBtn_Click(object sender, RoutedEventArgs e)
        {
            EnsureSelectedRow(sender);

            if (MyDataGrid.SelectedItem != null)
            {
                // Every selected row is deleted, not only the row whose button was clicked.
                var selectedItems = MyDataGrid.SelectedItems.Cast<Pipe_Visual_Inspections>().ToList();

                var confirm = new Views.frmMessageBox
                {
                    Message = "Sure to Delete this Item",
                    BoxTitle = "Inspection Management System - CONFIRMATION",
                    SubmitText = "Yes, Delete This",
                    CancelText = "No, Keep This"
                };
                confirm.ShowDialog();
                if (!confirm.OkClicked) return;

                var progressBar = new Views.frmProgressBar { IsIndeterminate = true, Progress = 0 };
                progressBar.Show();
                progressBar.Start();

                var synced = false;

                try
                {
                    // Rows with a server id are soft-deleted, and the server is told first when
                    // online. Rows without one are hard-deleted locally only when their sync
                    // status is "NOT SYNCED".
                    var itemsToSoftDelete = selectedItems
                        .Where(item => item.UTGInspectionId > 0)
                        .ToList();
                    var itemsToHardDelete = selectedItems
                        .Where(item => item.UTGInspectionId == 0 && _listModel.PipingSyncStatus(item.SyncId) == "NOT SYNCED")
                        .ToList();

                    if (InternetChecker.CheckForInternetConnection())
                    {
                        // Starts as success. With soft-delete rows it takes the server result, so
                        // a refused server delete still soft-deletes locally but shows the
                        // "deleted locally" message.
                        synced = true;

                        if (itemsToSoftDelete.Any())
                        {
                            var inspectionIdsToDelete = itemsToSoftDelete.Select(item => item.UTGInspectionId).ToList();
                            synced = await DeleteRecordFromServerPV(inspectionIdsToDelete);
                        }

                        if (itemsToHardDelete.Any())
                        {
                            await _listModel.HardDeletePiping(itemsToHardDelete);
                        }

                        if (itemsToSoftDelete.Any())
                        {
                            await _listModel.SoftDeletePiping(itemsToSoftDelete, LoginModel.ID);
                        }
                    }
                    else
                    {
                        if (itemsToHardDelete.Any())
                        {
                            await _listModel.HardDeletePiping(itemsToHardDelete);
                        }
                        if (itemsToSoftDelete.Any())
                        {
                            await _listModel.SoftDeletePiping(itemsToSoftDelete, LoginModel.ID);
                        }
                    }

                    // All selected rows leave the in-memory list, whichever delete group they were
                    // in.
                    foreach (var item in selectedItems)
                    {
                        DisplayList.Remove(item);
                    }

                    ApplyCombinedFilter();
                    ShowSyncCount();
                    syncLablColorChanged();
                    RefreshHeaderSync();

                    progressBar.Close();

                    if (synced)
                    {
                        new Views.frmMessageBox
                        {
                            Message = "Item Deleted and Synced Successfully.",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok",
                            CancelText = string.Empty
                        }.ShowDialog();
                    }
                    else
                    {
                        new Views.frmMessageBox
                        {
                            Message = "Record deleted locally.\n" +
                                      " Please sync changes to the server when an internet connection is available. \n" +
                                      " If the problem persists, contact the Product Administrator for assistance.",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok",
                            CancelText = "Cancel"
                        }.ShowDialog();
                    }
                }
                catch (Exception ex)
                {
                    progressBar.Close();
                    MessageBox.Show($"Error deleting records: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    // After a failure, the list is reloaded from the store so the grid matches
                    // whatever the deletes managed to change.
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

        private void PipeItemEditBtn_Click(object sender, RoutedEventArgs e)
        {
            EnsureSelectedRow(sender);

            try
            {
                OpenInspection(MyDataGrid.SelectedItem as Pipe_Visual_Inspections, editing: true);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void PipeItemCopyBtn_Click(object sender, RoutedEventArgs e)
        {
            EnsureSelectedRow(sender);

            try
            {
                // CopyForNew prepares the copied record, and a null result means nothing is
                // opened.
                var copy = ViewModels.NDTSection.PipingVisualEditViewModel.CopyForNew(
                    MyDataGrid.SelectedItem as Pipe_Visual_Inspections);
                if (copy == null) return;

                var editor = new NDTSection.PipeVisualAddEditForm(copy, false, true);
                OpenPipeEditor(editor);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void RefreshDataGrid()
        {
            MyDataGrid.ItemsSource = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();

            // Unlike the constructor, there is no fallback here, so a null from the store leaves
            // DisplayList null, which ApplyCombinedFilter and SetListDisplayNames both accept.
            DisplayList = FetchDataFromSQLiteForGrid();
            _listModel.ApplyLinkedLookups(DisplayList);
            SetListDisplayNames(DisplayList);
            ApplyCombinedFilter();

            ShowSyncCount();
        }

        /// <summary>
        /// Loads the item type, manufacturer and standard registers once and fills the display names of each row.
        /// </summary>
        private void SetListDisplayNames(IEnumerable<Pipe_Visual_Inspections> items)
        {
            if (items == null) return;

            // Registers are read once per call rather than once per row. A null manufacturer or
            // standard register becomes an empty list, so those names come out empty.
            ItemTypes = UtgInspectionLookup.GetListItemTypes();
            var manufacturers = UtgInspectionLookup.GetAllManufacturers() ?? new List<UtgManufacturer>();
            var standards = UtgInspectionLookup.GetAllStandards() ?? new List<UtgStandard>();

            foreach (var item in items)
            {
                item.ItemTypeName = LookupItemTypeName(item.ItemtypeId);
                // Prefer the row's filtered lookup lists, then fall back to the full registers.
                var manufacturer = item.FilteredManufacturers?.FirstOrDefault(
                                       m => item.ManufacturerId.HasValue && m.ManufactureId == item.ManufacturerId.Value)
                                   ?? manufacturers.FirstOrDefault(
                                       m => item.ManufacturerId.HasValue && m.ManufactureId == item.ManufacturerId.Value);
                item.ManufacturerName = manufacturer?.ManufactureName ?? string.Empty;
                UtgStandard standard = null;
                if (item.StandardId.HasValue)
                {
                    standard = item.FilteredStandards?.FirstOrDefault(
                                   s => s.StandardID == item.StandardId.Value)
                               ?? standards.FirstOrDefault(
                                   s => s.StandardID == item.StandardId.Value);
                }
                item.StandardName = standard?.Name ?? string.Empty;
            }
        }

        private string LookupItemTypeName(int itemTypeId)
        {
            // An item type id of 0 or below, or a table without a Name column, gives an empty name
            // without scanning.
            if (ItemTypes == null || itemTypeId <= 0 || !ItemTypes.Columns.Contains("Name")) return string.Empty;

            var hasItemTypeId = ItemTypes.Columns.Contains("ItemTypeID");
            var hasId = ItemTypes.Columns.Contains("Id");

            // Either id column can identify a row, and ItemTypeID is tested first. For example, id
            // 4 returns the Name of the first row whose ItemTypeID or Id is 4, or an empty name if
            // Name is DBNull.
            foreach (DataRow row in ItemTypes.Rows)
            {
                if (hasItemTypeId && row["ItemTypeID"] != DBNull.Value && Convert.ToInt32(row["ItemTypeID"]) == itemTypeId)
                    return row["Name"] == DBNull.Value ? string.Empty : row["Name"].ToString();

                if (hasId && row["Id"] != DBNull.Value && Convert.ToInt32(row["Id"]) == itemTypeId)
                    return row["Name"] == DBNull.Value ? string.Empty : row["Name"].ToString();
            }
            return string.Empty;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reads the edited row from the combo box's DataContext and refills its linked lookup
            // lists. A combo box without a row passes null.
            if (sender is ComboBox comboBox)
                _listModel.FillLinkedLookups(comboBox.DataContext as Pipe_Visual_Inspections);
        }

        private void RefreshInventoryData()
        {
            try
            {
                // Used after a sync. A load error is shown, but the sync colour and count below
                // still refresh.
                DisplayList = FetchDataFromSQLiteForGrid();
                _listModel.ApplyLinkedLookups(DisplayList);
                SetListDisplayNames(DisplayList);
                ApplyCombinedFilter();
            }
            catch (Exception ex)
            {
                ShowAppMessage(ex.Message);
            }
            syncLablColorChanged();
            ShowSyncCount();
        }
    }
}
