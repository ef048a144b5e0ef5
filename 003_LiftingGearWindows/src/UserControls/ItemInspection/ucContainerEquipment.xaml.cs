/*
 * Checks serial number edits in a container equipment grid. When a committed edit to the
 * SerialNumber column would duplicate another entry, as judged by the view model, the edit is
 * cancelled. A warning box is then queued on the dispatcher, and afterwards focus returns to the
 * editing text box with its text selected. A flag shared between the handler and the queued
 * callback stops checks from re-entering while the warning is open.
 */
using DORVERIX.Entities;
using NLog;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using LiftingGear_Windows.ViewModels.ItemInspection;
using LiftingGear_Windows.Views;


namespace LiftingGear_Windows.UserControls.ItemInspection
{
    /// <summary>
    /// Interaction logic for ucContainerEquipment.xaml
    /// </summary>
    public partial class ucContainerEquipment : UserControl
    {
        /// <summary>
        /// True only while the duplicate warning is showing, so edit-ending events raised as the
        /// dialog takes focus are ignored.
        /// </summary>
        private bool _isValidatingSerial = false;

        #region Constructor
        public ucContainerEquipment()
        {
            InitializeComponent();
        }
        #endregion
        #region DataGrid

        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.EditAction != DataGridEditAction.Commit || _isValidatingSerial)
            {
                return;
            }

            // Commits that happen while the grid is unloaded, hidden or has lost keyboard focus
            // are not checked.
            if (!(sender is DataGrid grid) || !grid.IsLoaded || !grid.IsVisible || !grid.IsKeyboardFocusWithin)
            {
                return;
            }

            // Only bound columns whose binding path is exactly "SerialNumber" are checked, and
            // template columns pass through because they are not DataGridBoundColumn.
            if (!((e.Column as DataGridBoundColumn)?.Binding is Binding binding) || binding.Path.Path != "SerialNumber")
            {
                return;
            }

            if (!(DataContext is ItemDetailViewModel viewModel) || !(e.Row.Item is ContainerEquipmentModel equipment) || !(e.EditingElement is TextBox editingTextBox))
            {
                return;
            }

            var serialNumber = editingTextBox.Text;
            // Blank or whitespace-only serials skip the duplicate check and commit as typed.
            if (string.IsNullOrWhiteSpace(serialNumber))
            {
                return;
            }

            if (viewModel.IsContainerSerialDuplicate(equipment, serialNumber))
            {
                // Cancelling keeps the cell in edit mode with the rejected text still in it.
                e.Cancel = true;
                // Background priority runs the dialog after this event has returned, instead of
                // blocking inside the grid's edit-ending handling.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The grid may have been hidden or lost focus before this callback runs; in
                    // that case no warning is shown.
                    if (!grid.IsLoaded || !grid.IsVisible || !grid.IsKeyboardFocusWithin)
                    {
                        return;
                    }

                    _isValidatingSerial = true;
                    try
                    {
                        // The message shows the trimmed serial, while the duplicate check received
                        // the untrimmed text.
                        var frm = new frmMessageBox
                        {
                            Message = $"Serial number '{serialNumber.Trim()}' already exists. Please provide a unique serial number.",
                            BoxTitle = "Inspection Management System",
                            SubmitText = "Ok, Got It",
                            CancelText = "Cancel"
                        };
                        frm.ShowDialog();
                        editingTextBox.Focus();
                        editingTextBox.SelectAll();
                    }
                    finally
                    {
                        // Cleared in finally so a failure in the dialog does not leave every later
                        // check turned off.
                        _isValidatingSerial = false;
                    }
                }), DispatcherPriority.Background);
            }
        }

        #endregion
    }
}
