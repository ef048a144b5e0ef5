/*
 * Code-behind for the HIMP list screen. Back navigates the main window back. Add and Edit both go
 * through OpenHost: Add passes null and Edit passes the row bound to the clicked element. OpenHost
 * has the ItemInspectionViewModel open that row, then shows a new ucHIMP host on the same view
 * model.
 */
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.HIMP
{
    /// <summary>
    /// Interaction logic for ucHIMPLoadData.xaml
    /// </summary>
    public partial class ucHIMPLoadData : UserControl
    {
        public ucHIMPLoadData()
        {
            InitializeComponent();
        }

        private void btnBack_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ((MainWindow)System.Windows.Application.Current.MainWindow).NavigateBack();
        }

        /// <summary>
        /// Add and Edit open the HIMP host over the list, on this list's view model.
        /// </summary>
        private void btnAdd_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            OpenHost(null);
        }

        private void btnEdit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Edit's sender sits inside a row, so its DataContext is that row. Any other type
            // gives null, which is then handled just like Add.
            OpenHost((sender as System.Windows.FrameworkElement)?.DataContext as LiftingGear_Windows.DataModel.ItemInspectionDataModel);
        }

        private void OpenHost(LiftingGear_Windows.DataModel.ItemInspectionDataModel row)
        {
            // Without the expected view model the click does nothing, and no screen opens.
            if (!(DataContext is LiftingGear_Windows.ViewModels.ItemInspectionViewModel viewModel)) return;
            viewModel.OpenItem(row);
            ((MainWindow)System.Windows.Application.Current.MainWindow).OpenContentScreen(new ucHIMP { DataContext = viewModel });
        }
    }
}
