using System;
using System.Windows;
using System.Windows.Controls;
using LiftingGear_Windows.ViewModels;

namespace LiftingGear_Windows.UserControls.DailyMeetings
{
    /// <summary>
    /// Interaction logic for ucProjectPlanning.xaml
    /// </summary>
    public partial class ucProjectPlanning : UserControl
    {
        public ucProjectPlanning()
        {
            InitializeComponent();
        }

        // After the user commits an edit in any DataGrid cell, ask the ViewModel
        // to refresh the work scope totals.
        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Deferred through the dispatcher because CellEditEnding fires before the new value
            // reaches the bound item, so totals computed immediately would use the old value.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Does nothing when the DataContext is not a DailyMeetingsViewModel.
                if (DataContext is DailyMeetingsViewModel vm)
                {
                    vm.RefreshWorkScopeTotals();
                }
            }));
        }
    }
}
