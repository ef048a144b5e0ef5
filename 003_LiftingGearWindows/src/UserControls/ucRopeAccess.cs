using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using LiftingGear_Windows.DataModel;

namespace LiftingGear_Windows.UserControls
{ 
    public partial class ucRopeAccess
    {
        // For detecting open combo (DropDownOpened/Closed are OK; IsDropDownOpen binding is not)
        private ComboBox _openComboBox = null;

        // Store original cell values for all editable grid cells
        // Key: (item instance, binding property name)  Value: original value
        private readonly Dictionary<(ItemInspectionDataModel, string), object> _originalCellValues
        = new Dictionary<(ItemInspectionDataModel, string), object>();

        private Dictionary<ItemInspectionDataModel, string> originalConditions =
                     new Dictionary<ItemInspectionDataModel, string>();
        public ucRopeAccess()
        {
            // Added with handledEventsToo set to true, so clicks the grid or a cell control
            // already handled still reach the handler.
            InitializeComponent();
            // Global handler to close open combo on click outside row (even outside grid)
            this.AddHandler(Mouse.PreviewMouseDownEvent,
                new MouseButtonEventHandler(AnyClick_CloseOpenComboBox), true);
        }

        private void dataGridItems_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {

        }

        /// <summary>
        /// Walks up visual parents, starting with current itself. Returns null when current is null
        /// or no ancestor is a T.
        /// </summary>
        static T FindAncestor<T>(DependencyObject current) where T : DependencyObject
        {
            while (current != null)
            {
                if (current is T t) return t;
                current = VisualTreeHelper.GetParent(current);
            }
            return null;
        }
        /// <summary>
        /// Depth-first search in child order that never returns parent itself, so callers test the
        /// root with "as" first. Returns null for a null parent.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject parent)
        where T : DependencyObject
        {
            if (parent == null) return null;
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T t) return t;
                var result = FindVisualChild<T>(child);
                if (result != null) return result;
            }
            return default(T);
        }

        /// <summary>
        /// The Condition combos forward to the shared handlers so _openComboBox tracks them.
        /// </summary>
        private void ConditionComboBox_DropDownOpened(object sender, EventArgs e) => GridComboBox_DropDownOpened(sender, e);
        private void ConditionComboBox_DropDownClosed(object sender, EventArgs e) => GridComboBox_DropDownClosed(sender, e);

        /// <summary>
        /// Marks the row modified only when the committed value differs from the snapshot taken in
        /// PreparingCellForEdit. Leaving a cell unchanged keeps IsModified as it was.
        /// </summary>
        private void dataGridItems_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.EditAction != DataGridEditAction.Commit) return;

            var itm = e.Row?.Item as ItemInspectionDataModel;
            if (itm == null) return;

            // Prefer ComboBox.SelectedValue binding path when present, else SelectedItem, else Text,
            // else DatePicker.SelectedDate/Text, else TextBox.Text. This supports both combo and date edits.
            var editedBindingAndValue = TryGetEditedBindingAndValue(e.EditingElement);
            string prop = editedBindingAndValue.BindingPath;
            object newValue = editedBindingAndValue.NewValue;
            if (string.IsNullOrWhiteSpace(prop)) return; // nothing to compare

            object oldValue;
            // With no snapshot, oldValue stays null. A blank new value then counts as unchanged,
            // and anything else as a change.
            _originalCellValues.TryGetValue((itm, prop), out oldValue);
            // Each snapshot is used once, and removing it stops the dictionary from holding row
            // instances after the edit.
            _originalCellValues.Remove((itm, prop));

            // Robust equality: handle date-to-date and string-to-string comparisons.
            if (!ValuesEqual(oldValue, newValue)) itm.IsModified = true;
        }

        private void ConditionComboBox_SelectionChanged(object sender,
     SelectionChangedEventArgs e)
        {
            if (sender is ComboBox combo &&
                combo.DataContext is ItemInspectionDataModel item)
            {
                if (!string.IsNullOrEmpty(item.Condition) &&
        !string.IsNullOrEmpty(item.OriginalCondition))
                {
                    // RaiseFailSelected fires only when both the original and current Condition
                    // are "Fail", ignoring case.
                    if (string.Equals(item.OriginalCondition, "Fail", StringComparison.OrdinalIgnoreCase) &&
                        string.Equals(item.Condition, "Fail", StringComparison.OrdinalIgnoreCase))
                    {
                        item.RaiseFailSelected();
                    }

                    // Cleared once both values are set, so the check runs only once until
                    // OriginalCondition is set again.
                    item.OriginalCondition = null;
                }
            }
        }


        // Global: close open combo if any click is outside combo (even if outside grid)
        private void AnyClick_CloseOpenComboBox(object sender, MouseButtonEventArgs e)
        {
            if (_openComboBox == null || !_openComboBox.IsDropDownOpen)
                return;
            var origSource = e.OriginalSource as DependencyObject;
            // Drop-down entries are ComboBoxItems, so a click on one must not close the list
            // before the selection applies.
            var port = FindAncestor<ComboBoxItem>(origSource);
            if (port != null) return; // Clicked on a combo dropdown item, so don't close
            _openComboBox.IsDropDownOpen = false;
            _openComboBox = null;
        }

        // Helper: attach DropDownOpened/DropDownClosed to any ComboBox
        private void AttachComboBoxHandlers(ComboBox combo)
        {
            // Removing first means repeated calls leave exactly one subscription. Removing an
            // absent handler does nothing.
            if (combo == null) return;
            combo.DropDownOpened -= GridComboBox_DropDownOpened;
            combo.DropDownOpened += GridComboBox_DropDownOpened;
            combo.DropDownClosed -= GridComboBox_DropDownClosed;
            combo.DropDownClosed += GridComboBox_DropDownClosed;
        }

        private void dataGridItems_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            var itm = e.Row?.Item as ItemInspectionDataModel;
            if (itm == null) return;

            var editedBindingAndValue = TryGetEditedBindingAndValue(e.EditingElement);
            string prop = editedBindingAndValue.BindingPath;
            if (string.IsNullOrWhiteSpace(prop)) return;

            // Read from the model by reflection before editing, keyed by row and binding path. A
            // later edit of the same cell replaces the entry.
            _originalCellValues[(itm, prop)] = GetPropertyValue(itm, prop);
        }


        // Handlers to track open/closed state
        private void GridComboBox_DropDownOpened(object sender, EventArgs e)
        {
            _openComboBox = sender as ComboBox;
        }

        private void GridComboBox_DropDownClosed(object sender, EventArgs e)
        {
            // A late close from a different combo must not clear the one that is open now.
            if (_openComboBox == sender) _openComboBox = null;
        }
        private static object GetPropertyValue(object obj, string propName)
        {
            // Only a top-level property name resolves. A dotted path or an unknown name yields
            // null.
            var prop = obj.GetType().GetProperty(propName);
            return prop?.GetValue(obj);
        }

        /// <summary>
        /// Null and whitespace count as equal. Strings compare trimmed and case-sensitive, so "
        /// Pass" equals "Pass" but "pass" does not. Two strings never reach the date check, so one
        /// date written in two formats counts as changed.
        /// </summary>
        private static bool ValuesEqual(object oldVal, object newVal)
        {
            // both null -> equal
            if (oldVal == null && newVal == null) return true;

            // null vs blank string -> equal
            if (oldVal == null && newVal is string sNewOnly)
                return string.IsNullOrWhiteSpace(sNewOnly);
            if (newVal == null && oldVal is string sOldOnly)
                return string.IsNullOrWhiteSpace(sOldOnly);

            // string vs string (exact-case compare)
            if (oldVal is string sOld && newVal is string sNew)
                return string.Equals((sOld ?? "").Trim(), (sNew ?? "").Trim(), StringComparison.Ordinal);

            // If either value can be interpreted as DateTime (DateTime or string), compare as DateTime
            DateTime? oldDt = ToNullableDateTime(oldVal);
            DateTime? newDt = ToNullableDateTime(newVal);
            // A DateTime against a parsable string compares as dates. If only one side is a date,
            // such as null against a picked date, the values differ.
            if (oldDt != null || newDt != null)
            {
                if (oldDt == null || newDt == null) return false;
                return oldDt.Value == newDt.Value;
            }

            // fallback to default equality check
            return Equals(oldVal, newVal);
        }
        static DateTime? ToNullableDateTime(object v)
        {
            if (v == null) return null;
            if (v is DateTime dt) return dt;
            if (v is DateTime?) return (DateTime?)v;
            // Parses with the current culture, so the same text can give different dates on
            // different machines.
            if (v is string s && DateTime.TryParse(s.Trim(), out var parsed)) return parsed;
            return null;
        }

        /// <summary>
        /// Tries the first ComboBox, then DatePicker, then TextBox at or under the editing element.
        /// A control without a listed binding falls through to the next kind. Returns (null, null)
        /// when nothing matches.
        /// </summary>
        private static (string BindingPath, object NewValue) TryGetEditedBindingAndValue(object editingElement)
        {
            var root = editingElement as DependencyObject;
            if (root == null) return (null, null);

            // 1) If editingElement is a ComboBox or contains one inside
            var comboBox = root as ComboBox ?? FindVisualChild<ComboBox>(root);
            if (comboBox != null)
            {
                // SelectedValue wins over SelectedItem. The Condition column binds SelectedItem,
                // so its path is "Condition" and its value is the chosen string.
                var exprValue = BindingOperations.GetBindingExpression(comboBox, Selector.SelectedValueProperty);
                if (exprValue?.ParentBinding?.Path?.Path != null)
                    return (exprValue.ParentBinding.Path.Path, comboBox.SelectedValue);

                var exprItem = BindingOperations.GetBindingExpression(comboBox, Selector.SelectedItemProperty);
                if (exprItem?.ParentBinding?.Path?.Path != null)
                    return (exprItem.ParentBinding.Path.Path, comboBox.SelectedItem);

                var exprText = BindingOperations.GetBindingExpression(comboBox, ComboBox.TextProperty);
                if (exprText?.ParentBinding?.Path?.Path != null)
                    return (exprText.ParentBinding.Path.Path, comboBox.Text);
            }

            // 2) If editingElement is a DatePicker or contains one (DatePicker is used for date columns)
            var datePicker = root as DatePicker ?? FindVisualChild<DatePicker>(root);
            if (datePicker != null)
            {
                // SelectedDate is a DateTime?, so the value is a boxed DateTime or null.
                var exprDate = BindingOperations.GetBindingExpression(datePicker, DatePicker.SelectedDateProperty);
                if (exprDate?.ParentBinding?.Path?.Path != null)
                    return (exprDate.ParentBinding.Path.Path, datePicker.SelectedDate);

                // fallback: check Text binding (DatePicker.Text)
                var exprText = BindingOperations.GetBindingExpression(datePicker, DatePicker.TextProperty);
                if (exprText?.ParentBinding?.Path?.Path != null)
                    return (exprText.ParentBinding.Path.Path, datePicker.Text);
            }

            // 3) If editingElement is a TextBox or contains one
            var textBox = root as TextBox ?? FindVisualChild<TextBox>(root);
            if (textBox != null)
            {
                var expr = BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty);
                if (expr?.ParentBinding?.Path?.Path != null)
                    return (expr.ParentBinding.Path.Path, textBox.Text);
            }

            // If nothing found, return nulls
            return (null, null);
        }
        private void InspectDatePicker_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded runs each time a row's picker enters the tree, for example when a recycled
            // row is shown again.
            if (!(sender is DatePicker dp)) return;
            FormatInspectDatePicker(dp);
        }

        private void InspectDatePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(sender is DatePicker dp)) return;
            FormatInspectDatePicker(dp);
        }

        /// <summary>
        /// Uses the short date pattern of the culture the picker parses its text with, so the
        /// text reads back as the same date. No selection shows an empty box.
        /// </summary>
        private static void FormatInspectDatePicker(DatePicker dp)
        {
            if (dp.SelectedDate.HasValue)
                dp.Text = dp.SelectedDate.Value.ToString("d", GetPickerCulture(dp));
            else
                dp.Text = string.Empty;
        }

        private static CultureInfo GetPickerCulture(DatePicker dp)
        {
            // Same culture the picker uses when it parses its text.
            if (DependencyPropertyHelper.GetValueSource(dp, FrameworkElement.LanguageProperty).BaseValueSource != BaseValueSource.Default)
                return dp.Language.GetSpecificCulture();
            return CultureInfo.CurrentCulture;
        }

        private void btnBack_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ((MainWindow)System.Windows.Application.Current.MainWindow).NavigateBack();
        }

        /// <summary>
        /// Add and Edit open the rope access host over the list, on this list's view model.
        /// </summary>
        private void btnAdd_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            OpenHost(null);
        }

        private void btnEdit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            OpenHost((sender as System.Windows.FrameworkElement)?.DataContext as LiftingGear_Windows.DataModel.ItemInspectionDataModel);
        }

        private void OpenHost(LiftingGear_Windows.DataModel.ItemInspectionDataModel row)
        {
            if (!(DataContext is LiftingGear_Windows.ViewModels.ItemInspectionViewModel viewModel)) return;
            viewModel.OpenItem(row);
            ((MainWindow)System.Windows.Application.Current.MainWindow).OpenContentScreen(new RopeAccessInspection.ucAddEditRopeAccess { DataContext = viewModel });
        }
    }
}
