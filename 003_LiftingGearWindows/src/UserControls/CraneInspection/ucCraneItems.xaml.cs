/*
 * List of crane inspection items. Back returns to the previous screen. Add and Edit both call
 * OpenHost, which prepares the list's ItemInspectionViewModel with the chosen row and opens a
 * ucAddEditCrane screen bound to that same view model.
 */
using LiftingGear_Windows.ViewModels.ItemInspection;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.CraneInspection
{
    /// <summary>
    /// Interaction logic for ucCraneItems.xaml
    /// </summary>
    public partial class ucCraneItems : UserControl
    {
        public ucCraneItems()
        {
            InitializeComponent();
        }

        private void btnBack_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ((MainWindow)System.Windows.Application.Current.MainWindow).NavigateBack();
        }

        /// <summary>
        /// Add and Edit open the crane host over the list, on this list's view model.
        /// </summary>
        private void btnAdd_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // A null row is what OpenItem receives for a new item.
            OpenHost(null);
        }

        private void btnEdit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The clicked button's DataContext is its row; when it is not an
            // ItemInspectionDataModel, null is passed and Edit acts like Add.
            OpenHost((sender as System.Windows.FrameworkElement)?.DataContext as LiftingGear_Windows.DataModel.ItemInspectionDataModel);
        }

        private void OpenHost(LiftingGear_Windows.DataModel.ItemInspectionDataModel row)
        {
            // Without an ItemInspectionViewModel, nothing opens.
            if (!(DataContext is LiftingGear_Windows.ViewModels.ItemInspectionViewModel viewModel)) return;
            // Called before the host is built, so ucAddEditCrane binds to a view model that has
            // already been given the row.
            viewModel.OpenItem(row);
            ((MainWindow)System.Windows.Application.Current.MainWindow).OpenContentScreen(new ucAddEditCrane { DataContext = viewModel });
        }
    }
}
