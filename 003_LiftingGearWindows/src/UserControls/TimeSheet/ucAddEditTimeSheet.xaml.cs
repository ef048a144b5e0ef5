using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using MaterialDesignThemes.Wpf;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LiftingGear_Windows.UserControls.TimeSheet
{
    /// <summary>
    /// Interaction logic for ucAddEditTimeSheet.xaml
    /// </summary>
    public partial class ucAddEditTimeSheet : UserControl
    {
        public ucAddEditTimeSheet()
        {
            InitializeComponent();
        }        
        /// <summary>
        /// Swallows every key so the date can only be set through the calendar, never typed.
        /// </summary>
        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }
        /// <summary>
        /// Shared mouse-up handler for the DatePicker and both TimePickers; opens only a closed
        /// drop-down, so clicking again never closes it.
        /// </summary>
        private void Picker_OpenOnClick(object sender, MouseButtonEventArgs e)
        {
            // If a button inside the picker was clicked, let it do its job.
            var clickedInside = e.OriginalSource as DependencyObject;
            if (clickedInside != null && IsInsideButton(clickedInside, sender as DependencyObject)) return;

            if (sender is DatePicker dp && !dp.IsDropDownOpen) dp.IsDropDownOpen = true;
            else if (sender is MaterialDesignThemes.Wpf.TimePicker tp && !tp.IsDropDownOpen) tp.IsDropDownOpen = true;
            //// Don't mark as handled - let Microsoft's internal logic run too.
        }
        /// <summary>
        /// True when d or an ancestor below root is a button; root itself is never tested.
        /// </summary>
        private static bool IsInsideButton(DependencyObject d, DependencyObject root)
        {
            // Walk up until root (null-safe)
            while (d != null && !ReferenceEquals(d, root))
            {
                if (d is System.Windows.Controls.Primitives.ButtonBase) return true;
                // Content elements such as Run have no visual parent, so fall back to the logical
                // tree.
                d = d is System.Windows.Media.Visual ? System.Windows.Media.VisualTreeHelper.GetParent(d) : System.Windows.LogicalTreeHelper.GetParent(d);
            }
            return false;
        }
    }
}
