/*
 * Item inspection list whose layout depends on the selected categories of its
 * ItemInspectionViewModel. Add and Edit open an add/edit host that shares that view model after
 * OpenItem has been called on it. Back returns to the previous screen, and Export does nothing.
 */
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.ViewModels;
using System.Windows;
using System.Linq;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucItemInspections.xaml
    /// </summary>
    public partial class ucItemInspections : UserControl
    {
        public ucItemInspections()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Everything optional is hidden first, so each load shows only what the current
            // categories call for.
            cboItemTypes.Visibility = System.Windows.Visibility.Collapsed;
            InspectionItemsPanel.Visibility =
            QuarantineItemsPanel.Visibility =
            RejectedItemsPanel.Visibility = System.Windows.Visibility.Collapsed;

            if (DataContext != null)
            {
                // The cast throws if the DataContext is some other type.
                var viewModel = (ItemInspectionViewModel)DataContext;

                // More than five categories shows the type combo box and the inspection panel and
                // hides Export: six categories shows them, while five leaves them hidden.
                if (viewModel.SelectedCategories.Count > 5)
                {
                    cboItemTypes.Visibility = System.Windows.Visibility.Visible;
                    InspectionItemsPanel.Visibility = System.Windows.Visibility.Visible;
                    btnExport.Visibility = System.Windows.Visibility.Collapsed;
                }

                if (viewModel.SelectedCategories.Count > 0)
                {
                    // Only the first category's name is checked, against exact, case-sensitive
                    // text.
                    if (viewModel.SelectedCategories.FirstOrDefault().CategoryName == "Quarantine Items")
                    {
                        QuarantineItemsPanel.Visibility = System.Windows.Visibility.Visible;
                    }

                    if (viewModel.SelectedCategories.FirstOrDefault().CategoryName == "Rejected Items")
                    {
                        RejectedItemsPanel.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
        }

        private void btnExport_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void btnBack_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ((MainWindow)System.Windows.Application.Current.MainWindow).NavigateBack();
        }

        /// <summary>
        /// Add and Edit open the add/edit host over the list, on this list's view model.
        /// </summary>
        private void btnAdd_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            OpenHost(null);
        }

        private void btnEdit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // A sender whose DataContext is not an ItemInspectionDataModel gives null, the same as
            // Add.
            OpenHost((sender as FrameworkElement)?.DataContext as ItemInspectionDataModel);
        }

        private void OpenHost(ItemInspectionDataModel row)
        {
            // Without an ItemInspectionViewModel nothing opens. OpenItem runs before the host is
            // made so that the host opens on the chosen row.
            if (!(DataContext is ItemInspectionViewModel viewModel)) return;
            viewModel.OpenItem(row);
            ((MainWindow)System.Windows.Application.Current.MainWindow).OpenContentScreen(new ucAddEditItemInspection { DataContext = viewModel });
        }
    }
}
