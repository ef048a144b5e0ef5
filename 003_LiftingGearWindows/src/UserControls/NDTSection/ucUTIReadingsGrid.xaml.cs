/*
 * Marks UTI reading rows as modified only when a committed cell edit really changes the value.
 * When a cell starts editing, the model's current value is stored under the row and the property
 * path, which is read from the binding of the editor's ComboBox or TextBox. On commit the editor's
 * value is compared with it under loose rules, and IsModified is set only when they differ. A
 * mouse handler closes an open grid combo box drop-down when a click lands outside its items.
 */
using LiftingGear_Windows.ViewModels.ItemInspection;
using DORVERIX.Entities;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace LiftingGear_Windows.UserControls.NDTSection
{
    public partial class ucUTIReadingsGrid : UserControl
    {
        /// <summary>
        /// The combo box whose drop-down was opened last, or null when none is tracked.
        /// </summary>
        private ComboBox _openComboBox;
        /// <summary>
        /// The value of each property before editing, keyed by row and binding path; entries are
        /// removed once a commit is processed.
        /// </summary>
        private readonly Dictionary<Tuple<UTIReadingsModel, string>, object> _originalCellValues = new Dictionary<Tuple<UTIReadingsModel, string>, object>();

        public ucUTIReadingsGrid()
        {
            InitializeComponent();
            // Passing true means clicks already handled by child controls still reach this
            // handler.
            AddHandler(Mouse.PreviewMouseDownEvent, new MouseButtonEventHandler(AnyClick_CloseOpenComboBox), true);
        }

        private void DataGrid_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            if (e.Row == null) return;

            var vm = e.Row.Item as UTIReadingsModel;
            if (vm == null) return;

            string propName;
            object _;
            // Only the property path matters here; the editor's value is thrown away.
            TryGetEditedBindingAndValue(e.EditingElement, out propName, out _);
            if (string.IsNullOrWhiteSpace(propName)) return;

            // The value is read from the model by reflection, so it is the stored value before any
            // typing; a dotted path finds no property and records null.
            _originalCellValues[Tuple.Create(vm, propName)] = GetPropertyValue(vm, propName);
        }

        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // A cancelled edit leaves the model unchanged, so it can't mark the row.
            if (e.EditAction != DataGridEditAction.Commit) return;
            if (e.Row == null) return;

            var vm = e.Row.Item as UTIReadingsModel;
            if (vm == null) return;

            string propName;
            object newValue;
            TryGetEditedBindingAndValue(e.EditingElement, out propName, out newValue);
            if (string.IsNullOrWhiteSpace(propName)) return;

            var key = Tuple.Create(vm, propName);
            // With no stored value, old is taken as null, so any non-blank new value counts as a
            // change.
            object oldValue = _originalCellValues.ContainsKey(key) ? _originalCellValues[key] : null;
            _originalCellValues.Remove(key);

            if (!ValuesEqual(oldValue, newValue))
                vm.IsModified = true;
        }

        /// <summary>
        /// A click inside a ComboBoxItem is left alone so the selection can finish; any other click
        /// closes the tracked drop-down.
        /// </summary>
        private void AnyClick_CloseOpenComboBox(object sender, MouseButtonEventArgs e)
        {
            if (_openComboBox == null || !_openComboBox.IsDropDownOpen) return;

            var dep = e.OriginalSource as DependencyObject;
            if (FindAncestor<ComboBoxItem>(dep) != null) return; 

            _openComboBox.IsDropDownOpen = false;
            _openComboBox = null;
        }

        private void GridComboBox_DropDownOpened(object sender, EventArgs e)
        {
            _openComboBox = sender as ComboBox;
        }

        private void GridComboBox_DropDownClosed(object sender, EventArgs e)
        {
            // Compared by reference, so closing some other combo box leaves the tracked one in
            // place.
            if (_openComboBox == sender) _openComboBox = null;
        }

        /// <summary>
        /// Checks the start element itself, then walks up the visual parents.
        /// </summary>
        private static T FindAncestor<T>(DependencyObject current) where T : DependencyObject
        {
            while (current != null)
            {
                var hit = current as T;
                if (hit != null) return hit;
                current = VisualTreeHelper.GetParent(current);
            }
            return null;
        }

        /// <summary>
        /// Searches depth-first, going through each child's whole subtree before its next sibling,
        /// and returns the first match.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null) return null;

            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                var typed = child as T;
                if (typed != null) return typed;

                var nested = FindVisualChild<T>(child);
                if (nested != null) return nested;
            }

            return null;
        }

        private static object GetPropertyValue(object obj, string propName)
        {
            if (obj == null) return null;
            var prop = obj.GetType().GetProperty(propName);
            return prop != null ? prop.GetValue(obj) : null;
        }

        /// <summary>
        /// The rules are checked in order: blank or null strings count as equal, strings are
        /// trimmed and compared ordinally, decimals are compared by numeric value, and anything
        /// else uses object.Equals.
        /// </summary>
        private static bool ValuesEqual(object oldVal, object newVal)
        {
            if (oldVal == null && newVal == null) return true;

            // Example: old null and new "  " count as equal, so clearing an empty cell does not
            // mark the row.
            if (oldVal == null && newVal is string) return string.IsNullOrWhiteSpace((string)newVal);
            if (newVal == null && oldVal is string) return string.IsNullOrWhiteSpace((string)oldVal);

            if (oldVal is string && newVal is string)
                return string.Equals(((string)oldVal).Trim(), ((string)newVal).Trim(), StringComparison.Ordinal);

            // Reached when at least one side is not a string, e.g. old 12.5m with new "12.50"
            // gives 12.5 on both sides, so they are equal.
            if (oldVal is decimal || newVal is decimal)
            {
                decimal? o = ToNullableDecimal(oldVal);
                decimal? n = ToNullableDecimal(newVal);

                // When only one side converts, the HasValue test fails first and the result is
                // false; when neither converts, the check falls through to object.Equals.
                if (o.HasValue || n.HasValue)
                    return o.HasValue == n.HasValue && o.Value == n.Value;
            }

            return object.Equals(oldVal, newVal);
        }

        private static decimal? ToNullableDecimal(object v)
        {
            if (v == null) return null;
            if (v is decimal) return (decimal)v;
            // A NaN or out-of-range double makes this cast throw OverflowException.
            if (v is double) return (decimal)(double)v;
            if (v is int) return (int)v;

            decimal d;
            // TryParse uses the current thread culture, so the decimal separator follows it.
            if (v is string && decimal.TryParse(((string)v).Trim(), out d))
                return d;

            return null;
        }


        /// <summary>
        /// The ComboBox is checked before the TextBox, so a combo box editor is read through its
        /// selection bindings even if it also holds a text box.
        /// </summary>
        private static void TryGetEditedBindingAndValue(object editingElement, out string propName, out object newValue)
        {
            propName = null;
            newValue = null;

            var dep = editingElement as DependencyObject;
            if (dep == null) return;

            // find ComboBox (edit template child)
            var combo = editingElement as ComboBox ?? FindVisualChild<ComboBox>(dep);
            if (combo != null)
            {
                // Looks for a binding on SelectedValue, then SelectedItem, then Text, taking the
                // first one found as the source of the path.
                var beVal = BindingOperations.GetBindingExpression(combo, Selector.SelectedValueProperty);
                if (beVal == null) beVal = BindingOperations.GetBindingExpression(combo, Selector.SelectedItemProperty);
                if (beVal == null) beVal = BindingOperations.GetBindingExpression(combo, ComboBox.TextProperty);

                if (beVal != null && beVal.ParentBinding != null && beVal.ParentBinding.Path != null)
                {
                    propName = beVal.ParentBinding.Path.Path;

                    // Whichever of SelectedValue, SelectedItem or Text is non-null first becomes
                    // the value, whichever binding gave the path.
                    newValue =
                        combo.SelectedValue != null ? combo.SelectedValue :
                        combo.SelectedItem != null ? combo.SelectedItem :
                        combo.Text;

                    // Returning here stops a TextBox inside the combo box from overriding the
                    // result.
                    return;
                }
            }

            // find TextBox (edit template child)
            var tb = editingElement as TextBox ?? FindVisualChild<TextBox>(dep);
            if (tb != null)
            {
                var be = BindingUtilities.GetBindingExpressionSafe(tb);
                if (be != null && be.ParentBinding != null && be.ParentBinding.Path != null)
                {
                    propName = be.ParentBinding.Path.Path;
                    // The raw text is kept as a string; ValuesEqual parses it when the old value
                    // is a decimal.
                    newValue = tb.Text;
                }
            }
        }


        private void btnAddUTIItem_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine(">>> btnAddUTIItem_Click fired");
            var vm = this.DataContext as ItemDetailViewModel;
            if (vm == null) { System.Diagnostics.Debug.WriteLine("    DataContext is not ItemDetailViewModel"); }
            else if (vm.AddNewUTIItemCommand == null) { System.Diagnostics.Debug.WriteLine("    AddNewUTIItemCommand is null on VM"); }
            else if (vm.AddNewUTIItemCommand.CanExecute(null)) vm.AddNewUTIItemCommand.Execute(null);
        }

        private static class BindingUtilities
        {
            /// <summary>
            /// Returns null when the TextBox's Text property has no binding, which leaves propName
            /// null.
            /// </summary>
            public static BindingExpression GetBindingExpressionSafe(TextBox tb) =>
                BindingOperations.GetBindingExpression(tb, System.Windows.Controls.TextBox.TextProperty);
        }
    }
}
