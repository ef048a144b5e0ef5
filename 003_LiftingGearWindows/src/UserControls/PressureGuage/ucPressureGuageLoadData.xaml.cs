/*
 * Pressure gauge list screen. Back navigates back, and Add and Edit both go through OpenHost.
 * OpenHost makes the list's view model open the chosen row, or null for a new item, then shows a
 * ucPressureGuage host that shares that view model instance.
 */
namespace LiftingGear_Windows.UserControls.PressureGuage
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ucPressureGuageLoadData.xaml
    /// </summary>
    public partial class ucPressureGuageLoadData : UserControl
    {
        public ucPressureGuageLoadData()
        {
            this.InitializeComponent();
        }

        private void btnBack_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ((MainWindow)System.Windows.Application.Current.MainWindow).NavigateBack();
        }

        /// <summary>
        /// Add and Edit open the pressure gauge host over the list, on this list's view model.
        /// </summary>
        private void btnAdd_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            OpenHost(null);
        }

        private void btnEdit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Takes the row from the clicked element's DataContext; a sender that is not a
            // FrameworkElement, or a context of another type, yields null, the same as Add.
            OpenHost((sender as System.Windows.FrameworkElement)?.DataContext as LiftingGear_Windows.DataModel.ItemInspectionDataModel);
        }

        private void OpenHost(LiftingGear_Windows.DataModel.ItemInspectionDataModel row)
        {
            // Returns silently when the DataContext is not an ItemInspectionViewModel.
            if (!(DataContext is LiftingGear_Windows.ViewModels.ItemInspectionViewModel viewModel)) return;
            // Must come before the host is created so the host sees the opened item.
            viewModel.OpenItem(row);
            ((MainWindow)System.Windows.Application.Current.MainWindow).OpenContentScreen(new ucPressureGuage { DataContext = viewModel });
        }
    }
}
