/*
 * List screen for derrick items. Add and Edit both call OpenItem on the list's
 * ItemInspectionViewModel and then open a derrick survey host over the list that shares the same
 * view model; Back returns to the previous screen.
 */
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.UserControls.CustomControls;
using LiftingGear_Windows.ViewModels.ItemInspection;
using MaterialDesignThemes.Wpf;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucDerrickItems.xaml
    /// </summary>
    public partial class ucDerrickItems : UserControl
    {
        public ucDerrickItems()
        {
            InitializeComponent();
        }

        private void btnBack_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ((MainWindow)System.Windows.Application.Current.MainWindow).NavigateBack();
        }

        /// <summary>
        /// Add and Edit open the derrick survey host over the list, on this list's view model.
        /// </summary>
        private void btnAdd_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            OpenHost(null);
        }

        private void btnEdit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The clicked button's DataContext is the row; if it is not an ItemInspectionDataModel
            // the call gets null and behaves like Add.
            OpenHost((sender as System.Windows.FrameworkElement)?.DataContext as LiftingGear_Windows.DataModel.ItemInspectionDataModel);
        }

        private void OpenHost(LiftingGear_Windows.DataModel.ItemInspectionDataModel row)
        {
            // Does nothing unless the list is bound to an ItemInspectionViewModel. OpenItem runs
            // first so the host opens on the chosen row, or on no row for Add.
            if (!(DataContext is LiftingGear_Windows.ViewModels.ItemInspectionViewModel viewModel)) return;
            viewModel.OpenItem(row);
            ((MainWindow)System.Windows.Application.Current.MainWindow).OpenContentScreen(new DerrickSurvey.ucAddEditDerrickSurvey { DataContext = viewModel });
        }
    }
}
