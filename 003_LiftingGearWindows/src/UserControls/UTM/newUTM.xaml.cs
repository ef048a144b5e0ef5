/*
 * Code-behind for a WPF user control whose DataContext is expected to be a UTMReportsViewModel,
 * adding keyboard editing, row deletion, row selection and file opening on top of two data grids,
 * EditableDataGrid and new_EditableDataGrid. Key handlers commit the current binding or cell edit
 * first and only then move the current cell and call BeginEdit, so typed values reach the bound
 * items before focus leaves them. Deletion and file paths come from the view model, and files are
 * handed to the Windows shell, shown in a modal image window, or first written to a temporary PDF.
 * The visual-tree helpers near the end find cells and text boxes that the navigation handlers
 * focus after the grid has rebuilt its editing templates.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.IO;

namespace LiftingGear_Windows.UserControls.UTM
{
    /// <summary>
    /// Interaction logic for newUTM.xaml
    /// </summary>
    public partial class newUTM : UserControl
    {
        public newUTM()
        {
            InitializeComponent();
            // A specific culture is built from the current culture's name and only its short date
            // pattern is changed, so dates show as two-digit day, two-digit month and four-digit
            // year. Assigning it to the current thread affects every control and parse on the UI
            // thread, not just this control, including the decimal parsing in IsDecimal.
            CultureInfo cultureInfo = CultureInfo.CreateSpecificCulture(CultureInfo.CurrentCulture.Name);
            cultureInfo.DateTimeFormat.ShortDatePattern = "dd-MM-yyyy";
            Thread.CurrentThread.CurrentCulture = cultureInfo;
        }


        private void Image_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Nothing happens unless the DataContext is the view model and the current model has a
            // non-empty PicturePath, so a click on an empty picture is ignored.
            if (this.DataContext is UTMReportsViewModel vm && !string.IsNullOrEmpty(vm.CurrentModel?.PicturePath))
            {
                // GetExtension includes the leading dot, and lowercasing lets ".PDF" or ".XLSX"
                // match the comparisons below.
                string extension = Path.GetExtension(vm.CurrentModel.PicturePath).ToLower();

                try
                {
                // Only these three extensions go to the shell, and every other path is treated as
                // an image. A relative path or a file WPF cannot decode throws, either from the
                // Uri constructor or from BitmapImage, and lands in the catch below.
                if (extension == ".pdf" || extension == ".xls" || extension == ".xlsx")
                {
                    // Open PDF or Excel file using the default application
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = vm.CurrentModel.PicturePath,
                        UseShellExecute = true
                    });
                }
                else
                {
                    // Open image in a custom popup window for images
                    Window previewWindow = new Window
                    {
                        Title = "Panel Drawing Preview",
                        Width = 600,
                        Height = 500,
                        WindowStartupLocation = WindowStartupLocation.CenterScreen,
                        Background = Brushes.White,
                        Content = new Image
                        {
                            Source = new BitmapImage(new Uri(vm.CurrentModel.PicturePath)),
                            Stretch = Stretch.Uniform,
                            Margin = new Thickness(10)
                        }
                    };
                    previewWindow.ShowDialog(); // Use ShowDialog() for modal popup
                }
                }
                catch (Exception ex)
                {
                    // The error is shown to the user and swallowed, so a bad path never escapes
                    // the mouse handler.
                    MessageBox.Show("Unable to open file: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Validates the text as it would look after the keystroke, with the typed characters
        /// inserted at the caret. For example, with "12" and the caret at the end, typing "a" gives
        /// "12a", which fails to parse, so the character is rejected.
        /// </summary>
        private void DecimalOnly_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox tb = sender as TextBox;
            string newText = tb.Text.Insert(tb.SelectionStart, e.Text);

            // Setting Handled to true cancels the text input, so the TextBox never receives the
            // character.
            e.Handled = !IsDecimal(newText);
        }
        /// <summary>
        /// This handler only ever sets Handled to false, which blocks no key. The actual filtering
        /// of typed characters rests on DecimalOnly_PreviewTextInput.
        /// </summary>
        private void DecimalOnly_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Allow control keys (Backspace, Delete, etc.)
            if (e.Key == Key.Back || e.Key == Key.Delete || e.Key == Key.Tab || e.Key == Key.Left || e.Key == Key.Right)
            {
                e.Handled = false;
            }
        }
        private bool IsDecimal(string text)
        {
            // decimal.TryParse without a style uses NumberStyles.Number and the current thread
            // culture. It therefore also accepts a sign, surrounding whitespace and that culture's
            // group separators, not just digits and a decimal separator.
            return decimal.TryParse(text, out _);
        }

        /// <summary>
        /// Handles three gestures on EditableDataGrid. Delete removes the selected rows through the
        /// view model, Enter commits and advances like a spreadsheet, and Ctrl+A selects every row.
        /// </summary>
        private void EditableDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete && EditableDataGrid.SelectedItems.Count > 0)
            {
                ExecuteDeleteMultipleRows();
                // Marking Delete as handled stops the DataGrid's built-in row deletion from also
                // acting on the same keystroke.
                e.Handled = true;
            }
            else if (e.Key == Key.Return)
            {
                e.Handled = true;
                // Handle Enter key navigation
                var dataGrid = (DataGrid)sender;
                // The cell is committed before the row so the cell value is written into the item
                // before the row edit ends. Both happen before CurrentCell is read, so the move
                // starts from the cell that was just edited.
                dataGrid.CommitEdit(DataGridEditingUnit.Cell, true);
                dataGrid.CommitEdit(DataGridEditingUnit.Row, true);
                var currentCell = dataGrid.CurrentCell;
                // If no cell is current, both indexes come back as -1, and the handler stops
                // without moving.
                int currentColumnIndex = dataGrid.Columns.IndexOf(currentCell.Column);
                int currentRowIndex = dataGrid.Items.IndexOf(currentCell.Item);
                if (currentRowIndex < 0) return;
                // Moves right within the row, then wraps to the first column of the next row. For
                // example, with 4 columns and 5 rows, column 3 of row 2 becomes column 0 of row 3.
                // On the last cell of the last row, CurrentCell stays where it is.
                if (currentColumnIndex < dataGrid.Columns.Count - 1)
                {
                    dataGrid.CurrentCell = new DataGridCellInfo(dataGrid.Items[currentRowIndex], dataGrid.Columns[currentColumnIndex + 1]);
                }
                else if (currentRowIndex < dataGrid.Items.Count - 1)
                {
                    dataGrid.CurrentCell = new DataGridCellInfo(dataGrid.Items[currentRowIndex + 1], dataGrid.Columns[0]);
                }
 
                // Reopens editing on whichever cell is now current, so the user can keep typing
                // without a double click.
                dataGrid.BeginEdit();

            }

            else if (e.Key == Key.A && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                // Select all rows
                EditableDataGrid.SelectAll();
                e.Handled = true;
            }
        }
        /// <summary>
        /// Mirrors EditableDataGrid_PreviewKeyDown for new_EditableDataGrid, with the same delete,
        /// Enter and Ctrl+A behaviour and the same wrap-to-next-row rule.
        /// </summary>
        private void StiffenersDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete && new_EditableDataGrid.SelectedItems.Count > 0)
            {
                // Rows selected in this grid are passed to the same view model deletion method
                // that EditableDataGrid uses.
                ExecuteDeleteMultipleRowsInStiffeners();
                e.Handled = true;
            }
            else if (e.Key == Key.Return)
            {
                e.Handled = true;
                // Handle Enter key navigation
                var dataGrid = (DataGrid)sender;
                dataGrid.CommitEdit(DataGridEditingUnit.Cell, true);
                dataGrid.CommitEdit(DataGridEditingUnit.Row, true);
                var currentCell = dataGrid.CurrentCell;
                int currentColumnIndex = dataGrid.Columns.IndexOf(currentCell.Column);
                int currentRowIndex = dataGrid.Items.IndexOf(currentCell.Item);
                if (currentColumnIndex < dataGrid.Columns.Count - 1)
                {
                    dataGrid.CurrentCell = new DataGridCellInfo(dataGrid.Items[currentRowIndex], dataGrid.Columns[currentColumnIndex + 1]);
                }
                else if (currentRowIndex < dataGrid.Items.Count - 1)
                {
                    dataGrid.CurrentCell = new DataGridCellInfo(dataGrid.Items[currentRowIndex + 1], dataGrid.Columns[0]);
                }
                dataGrid.BeginEdit();
            }

            else if (e.Key == Key.A && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                // Select all rows
                new_EditableDataGrid.SelectAll();
                e.Handled = true;
            }
        }

    
        private void ExecuteDeleteMultipleRows()
        {
            // The guard keeps the view model from being called with an empty selection, for
            // example when Delete arrives after the selection was cleared.
            if (EditableDataGrid.SelectedItems.Count == 0) return;

            if (this.DataContext is UTMReportsViewModel vm)
            {
                // SelectedItems is passed as the grid's own list, so the view model receives
                // exactly the rows highlighted at the moment of the key press.
                vm.ExecuteDeleteReadingCommand(EditableDataGrid.SelectedItems);
            }
        }

        private void ExecuteDeleteMultipleRowsInStiffeners()
        {
            if (new_EditableDataGrid.SelectedItems.Count == 0) return;

            if (this.DataContext is UTMReportsViewModel vm)
            {
                vm.ExecuteDeleteReadingCommand(new_EditableDataGrid.SelectedItems);
            }
        }

        /// <summary>
        /// Each attachment image carries its own AddInspFile as DataContext, so the file to open
        /// comes from the clicked item rather than from the control's view model.
        /// </summary>
        private void FileImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Image img && img.DataContext is AddInspFile file)
            {
                try
                {
                    // An empty FileUrl is silently ignored. Any other value is given to the shell,
                    // which opens local paths with their associated program and web addresses in
                    // the default browser.
                    if (!string.IsNullOrEmpty(file.FileUrl))
                    {
                        // Open the file with the default viewer
                        Process.Start(new ProcessStartInfo
                        {
                            FileName = file.FileUrl,
                            UseShellExecute = true
                        });
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Unable to open file: " + ex.Message);
                }
            }
        }
        /// <summary>
        /// Toggles the box by hand and marks the event handled, so the CheckBox's own click toggle
        /// does not run a second time. Because negating a null bool? stays null, an indeterminate
        /// box remains indeterminate.
        /// </summary>
        private void CheckBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is CheckBox checkBox)
            {
                checkBox.IsChecked = !checkBox.IsChecked;
                e.Handled = true;
            }
        }
        private void HeaderCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Copies the header box state onto row selection, treating an indeterminate header as
            // unchecked.
            if (sender is CheckBox headerCheckBox && new_EditableDataGrid != null)
            {
                bool? isChecked = headerCheckBox.IsChecked;

               
                foreach (var item in new_EditableDataGrid.Items)
                {
                    // ContainerFromItem returns null for rows that have no generated DataGridRow,
                    // so only rows with a container change their selection.
                    if (new_EditableDataGrid.ItemContainerGenerator.ContainerFromItem(item) is DataGridRow row)
                    {
                        // Update row selection to match the header checkbox state
                        row.IsSelected = isChecked ?? false;
                    }
                }
            }
        }

        #region Spreadsheet Inputs

        /// <summary>
        /// Enter, Tab and Escape are marked handled so the DataGrid's own navigation does not also
        /// run. The arrow keys, Backspace, Delete and all other keys are passed through to the
        /// TextBox unchanged.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                switch (e.Key)
                {
                    case Key.Return: // Enter key navigation
                        e.Handled = true;
                        HandleEnterKey(textBox);
                        break;
                    case Key.Tab: // Tab key navigation
                        e.Handled = true;
                        HandleTabKey(textBox);
                        break;
                    case Key.Escape: // Escape key to cancel edit
                        e.Handled = true;
                        HandleEscapeKey(textBox);
                        break;
                    case Key.Left:
                    case Key.Up:
                    case Key.Right:
                    case Key.Down: // Allow normal movement within the textbox
                        e.Handled = false;
                        break;
                    case Key.Back:
                    case Key.Delete:
                        e.Handled = false; // Allow normal backspace/delete within textbox
                        break;
                    default:
                        e.Handled = false; // Let the key through
                        break;
                }
            }
        }

        private void HandleEnterKey(TextBox textBox)
        {
            // First commit the editing
            var bindingExpression = textBox.GetBindingExpression(TextBox.TextProperty);
            // Pushing the text to the source before moving matters because the move ends the cell
            // edit, and the editing TextBox may be discarded before a LostFocus update would fire.
            bindingExpression?.UpdateSource();

            // Then move to next cell
            MoveToNextCell(textBox, moveRight: false, moveDown: true);
        }

        private void HandleTabKey(TextBox textBox)
        {
            // First commit the editing
            var bindingExpression = textBox.GetBindingExpression(TextBox.TextProperty);
            // Tab commits the same way as Enter but moves right instead of down.
            bindingExpression?.UpdateSource();

            // Then move to next cell
            MoveToNextCell(textBox, moveRight: true, moveDown: false);
        }

        private void HandleEscapeKey(TextBox textBox)
        {
            // Cancel the editing
            var bindingExpression = textBox.GetBindingExpression(TextBox.TextProperty);
            // UpdateTarget reloads the text from the bound property, discarding what was typed.
            // CancelEdit is then always called on EditableDataGrid, whichever grid hosts the
            // TextBox.
            bindingExpression?.UpdateTarget();

            EditableDataGrid.CancelEdit();
        }

        /// <summary>
        /// Finds the DataGridCell holding the TextBox by climbing the visual tree, computes the
        /// target row and column in EditableDataGrid, clamps them to the grid, then re-enters
        /// editing and focuses the first text box of the target cell.
        /// </summary>
        private void MoveToNextCell(TextBox textBox, bool moveRight, bool moveDown)
        {
            // Find the current cell
            DependencyObject parent = VisualTreeHelper.GetParent(textBox);
            while (parent != null && !(parent is DataGridCell))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            // If the TextBox is not inside any DataGridCell, the walk ends at null and no move
            // happens.
            if (parent is DataGridCell currentCell)
            {
                var dataGrid = EditableDataGrid;
                var currentItem = currentCell.DataContext;
                var currentColumn = currentCell.Column;

                int rowIndex = dataGrid.Items.IndexOf(currentItem);
                int colIndex = dataGrid.Columns.IndexOf(currentColumn);

                if (moveRight)
                {
                    // Check if we're in Flange columns (which have 2 textboxes)
                    var grid = VisualTreeHelper.GetParent(textBox) as Grid;
                    // A parent Grid with exactly two children is treated as a paired-input cell.
                    // From the first box focus goes to the second box in the same cell, and from
                    // the second box it goes to the next column. Tab from any other cell leaves
                    // both indexes unchanged, so the same cell is re-entered.
                    if (grid != null && grid.Children.Count == 2)
                    {
                        int currentChildIndex = grid.Children.IndexOf(textBox);
                        if (currentChildIndex == 0) // Currently in the first textbox, move to the second
                        {
                            var upperTextBox = grid.Children[1] as TextBox;
                            upperTextBox?.Focus();
                            upperTextBox?.SelectAll();
                            return;
                        }
                        else
                        {
                            // Move to next column
                            colIndex++;
                            // Wrapping example: with 5 columns, leaving the last one at index 4
                            // gives colIndex 5, which resets to column 0 of the next row.
                            if (colIndex >= dataGrid.Columns.Count)
                            {
                                colIndex = 0;
                                rowIndex++;
                            }
                        }
                    }
                }
                else if (moveDown)
                {
                    // Enter keeps the same column and moves one row down.
                    rowIndex++;
                }

                // Ensure bounds
                if (rowIndex >= dataGrid.Items.Count) rowIndex = dataGrid.Items.Count - 1;
                if (colIndex >= dataGrid.Columns.Count) colIndex = dataGrid.Columns.Count - 1;
                // Clamping keeps the indexes valid. Enter on the last row stays on that row, and a
                // -1 from IndexOf becomes 0. In an empty grid the row ends at 0, and the count
                // check below then stops the move.
                if (rowIndex < 0) rowIndex = 0;
                if (colIndex < 0) colIndex = 0;

                // Move cell
                if (rowIndex < dataGrid.Items.Count && colIndex < dataGrid.Columns.Count)
                {
                    var nextCell = new DataGridCellInfo(dataGrid.Items[rowIndex], dataGrid.Columns[colIndex]);
                    dataGrid.CurrentCell = nextCell;
                    // BeginEdit only asks the grid to switch the cell to its editing template, and
                    // the text boxes in that template do not exist until layout runs.
                    dataGrid.BeginEdit();

                    // Deferring to Input priority lets the editing template be generated before
                    // the cell content is searched. Only content that is a Grid gets explicit
                    // focus on its first child, and other content keeps whatever focus BeginEdit
                    // gave it.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var cellContent = dataGrid.Columns[colIndex].GetCellContent(dataGrid.Items[rowIndex]);

                        // Handle multi-textbox columns
                        if (cellContent is Grid g && g.Children.Count > 0)
                        {
                            var tb = g.Children[0] as TextBox;
                            tb?.Focus();
                            tb?.SelectAll();
                        }
                    }), DispatcherPriority.Input);
                }
            }
        }
        /// <summary>
        /// Update the property on LostFocus of any textbox in this row
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Committing on LostFocus covers leaving a text box by mouse or any other route that
            // skips the Enter and Tab handlers.
            if (sender is TextBox tb)
            {
                var bindingExpression = tb.GetBindingExpression(TextBox.TextProperty);
                bindingExpression?.UpdateSource();
            }
        }
        /// <summary>
        /// Enter handling for text boxes in the second grid. Focus moves from a box whose Tag ends
        /// in "1Text" to the second box of the same cell; any other box commits and moves to the
        /// next cell like the grid-level handler.
        /// </summary>
        private void TextBox_Stiffeners_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;

                var textBox = sender as TextBox;
                if (textBox == null) return;

                // The grid is found from the TextBox itself, so this handler works for whichever
                // DataGrid contains the box.
                var grid = FindParent<DataGrid>(textBox);
                if (grid == null) return;

                grid.CommitEdit(DataGridEditingUnit.Cell, true);
                grid.CommitEdit(DataGridEditingUnit.Row, true);

                var currentCell = grid.CurrentCell;
                int colIndex = grid.Columns.IndexOf(currentCell.Column);
                int rowIndex = grid.Items.IndexOf(currentCell.Item);

                // A missing Tag becomes an empty string, which never ends with "1Text", so such
                // boxes take the next-cell path.
                string name = textBox.Tag?.ToString() ?? "";

                // Flange pairing: move 1stText → 2ndText of SAME cell
                if (name.EndsWith("1Text"))
                {
                    // Uses the current cell's indexes, because the second box sits in the same
                    // cell as the first one.
                    var next = FindNextTextBox(grid, rowIndex, colIndex, isFlange: true);
                    next?.Focus();
                }
                else
                {
                    // Move to next cell
                    if (colIndex < grid.Columns.Count - 1)
                    {
                        grid.CurrentCell = new DataGridCellInfo(
                            grid.Items[rowIndex],
                            grid.Columns[colIndex + 1]);
                    }
                    else if (rowIndex < grid.Items.Count - 1)
                    {
                        grid.CurrentCell = new DataGridCellInfo(
                            grid.Items[rowIndex + 1],
                            grid.Columns[0]);
                    }

                    grid.BeginEdit();

                    // Runs after the grid has processed the move. The cell searched is the one one
                    // column to the right of the starting cell. When no container exists there,
                    // GetCell returns null, FindVisualChildren yields nothing and focus is left
                    // alone.
                    grid.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var cell = GetCell(grid, rowIndex, colIndex + 1);
                        var tb = FindVisualChildren<TextBox>(cell).FirstOrDefault();
                        tb?.Focus();
                    }));
                }
            }
        }

        /// <summary>
        /// Returns the nearest ancestor of type T, never the child itself, or null once the root of
        /// the visual tree is passed.
        /// </summary>
        private T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            var parent = VisualTreeHelper.GetParent(child);
            if (parent == null) return null;
            if (parent is T result) return result;
            return FindParent<T>(parent);
        }

        /// <summary>
        /// Lazy depth-first, pre-order walk of the visual tree. Each matching node is yielded
        /// before its own descendants, so FirstOrDefault returns the topmost match along the first
        /// branch. A null root yields nothing.
        /// </summary>
        private IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    var child = VisualTreeHelper.GetChild(depObj, i);
                    if (child is T t)
                        yield return t;

                    foreach (var childOfChild in FindVisualChildren<T>(child))
                        yield return childOfChild;
                }
            }
        }

        private DataGridCell GetCell(DataGrid grid, int row, int column)
        {
            // ContainerFromIndex returns null when the row has no generated container, so GetCell
            // returns null in that case instead of throwing.
            var rowContainer = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(row);
            if (rowContainer != null)
            {
                // The cells live in a DataGridCellsPresenter inside the row template, which is
                // found by searching the row's visual tree.
                var presenter = FindVisualChildren<System.Windows.Controls.Primitives.DataGridCellsPresenter>(rowContainer).FirstOrDefault();
                if (presenter != null)
                {
                    var cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                    return cell;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the second text box when a paired cell is requested and at least two are found.
        /// Otherwise it returns the first box, or null when the cell has no container or no text
        /// box.
        /// </summary>
        private TextBox FindNextTextBox(DataGrid grid, int rowIndex, int colIndex, bool isFlange)
        {
            var cell = GetCell(grid, rowIndex, colIndex);
            if (cell == null) return null;

            var textBoxes = FindVisualChildren<TextBox>(cell).ToList();

            // Flange cells have two textboxes
            if (isFlange && textBoxes.Count > 1)
                return textBoxes[1]; // Switch from 1Text → 2Text

            // Other cells have one textbox
            if (textBoxes.Count > 0)
                return textBoxes[0];

            return null;
        }

        /// <summary>
        /// Same selection sync as HeaderCheckBox_Click, applied to EditableDataGrid.
        /// </summary>
        private void HeaderCheckBox3_Click(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox headerCheckBox && EditableDataGrid != null)
            {
                bool? isChecked = headerCheckBox.IsChecked;

                foreach (var item in EditableDataGrid.Items)
                {
                    if (EditableDataGrid.ItemContainerGenerator.ContainerFromItem(item) is DataGridRow row)
                    {
                        row.IsSelected = isChecked ?? false;
                    }
                }
            }
        }

        private void Image_MouseDown_DR(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Requires the clicked image's own DataContext to be the view model with a current
                // model, so an image bound to something else ignores the click.
                if (sender is Image img && (img.DataContext as UTMReportsViewModel)?.CurrentModel != null)
                {
                    var vm = img.DataContext as UTMReportsViewModel;
                    string filePath = vm.CurrentModel.ClassFilePath;

                    if (string.IsNullOrEmpty(filePath))
                    {
                        MessageBox.Show("No valid file path found.", "Invalid File",
                                        MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    // File.Exists only recognises local files. A non-empty path that is not a
                    // local file, such as a web address, is still handed to the shell in the next
                    // branch.
                    if (System.IO.File.Exists(filePath))
                    {
                        // File exists locally
                        Process.Start(new ProcessStartInfo
                        {
                            FileName = filePath,
                            UseShellExecute = true
                        });
                    }
                    else if (!string.IsNullOrEmpty(filePath))
                    {
                        Process.Start(new ProcessStartInfo
                        {
                            FileName = filePath,
                            UseShellExecute = true
                        });
                    }
                    else
                    {
                        MessageBox.Show("File not found locally or on the server.", "File Missing",
                                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to open file.\n" + ex.Message, "Error",
                                MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Same flow as Image_MouseDown_DR, but it opens the current model's PlanPath.
        /// </summary>
        private void Image_MouseDown_SS(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (sender is Image img && (img.DataContext as UTMReportsViewModel)?.CurrentModel != null)
                {
                    var vm = img.DataContext as UTMReportsViewModel;
                    string filePath = vm.CurrentModel.PlanPath;

                    if (string.IsNullOrEmpty(filePath))
                    {
                        MessageBox.Show("No valid file path found.", "Invalid File",
                                        MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    if (System.IO.File.Exists(filePath))
                    {
                        // File exists locally
                        Process.Start(new ProcessStartInfo
                        {
                            FileName = filePath,
                            UseShellExecute = true
                        });
                    }
                    else if (!string.IsNullOrEmpty(filePath))
                    {

                        Process.Start(new ProcessStartInfo
                        {
                            FileName = filePath,
                            UseShellExecute = true
                        });
                    }
                    else
                    {
                        MessageBox.Show("File not found locally or on the server.", "File Missing",
                                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to open file.\n" + ex.Message, "Error",
                                MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion

        private void InspectionPlanImg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var vm = this.DataContext as UTMReportsViewModel;
            if (vm == null) return;

            var structure = vm.SelectedStructure;
            // Whitespace-only Base64 content is treated like a missing file, and the user is told
            // there is nothing to preview.
            if (structure == null || string.IsNullOrWhiteSpace(structure.Base64File))
            {
                MessageBox.Show("No file found to preview.");
                return;
            }

            // Save Base64 content into temp file and open with default PDF viewer
            try
            {
                // Invalid Base64 throws FormatException, which the catch below reports.
                byte[] fileBytes = Convert.FromBase64String(structure.Base64File);
                // A new GUID file name in the temp folder keeps repeated previews from colliding.
                // The fixed .pdf extension makes the shell open the bytes with the PDF handler.
                string tempPath = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.pdf");


                File.WriteAllBytes(tempPath, fileBytes);

                Process.Start(new ProcessStartInfo
                {
                    FileName = tempPath,
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to open PDF: " + ex.Message);
            }
        }
    }

}
