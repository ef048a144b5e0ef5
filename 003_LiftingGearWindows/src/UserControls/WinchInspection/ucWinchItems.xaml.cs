/*
 * Winch inspection list whose Add and Edit buttons open a ucAddEditWinch host bound to the list's
 * own ItemInspectionViewModel, so the list and the host share a single view model. OpenItem
 * prepares that view model for the chosen row, or for a new item when the row is null, before the
 * host is created.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using LiftingGear_Windows.ViewModels.ItemInspection;
using Ookii.Dialogs.Wpf;
using iTextSharp.text;
using iTextSharp.text.pdf;
using DORVERIX.Entities;

namespace LiftingGear_Windows.UserControls.WinchInspection
{
    /// <summary>
    /// Interaction logic for ucWinchItems.xaml
    /// </summary>
    public partial class ucWinchItems : UserControl
    {
        public ucWinchItems()
        {
            InitializeComponent();
        }

        private void btnBack_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ((MainWindow)System.Windows.Application.Current.MainWindow).NavigateBack();
        }

        /// <summary>
        /// Add and Edit open the winch host over the list, on this list's view model.
        /// </summary>
        private void btnAdd_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            OpenHost(null);
        }

        private void btnEdit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The clicked button's DataContext is the row it sits in; if it is not an
            // ItemInspectionDataModel, the cast gives null and Edit behaves like Add.
            OpenHost((sender as System.Windows.FrameworkElement)?.DataContext as LiftingGear_Windows.DataModel.ItemInspectionDataModel);
        }

        private void OpenHost(LiftingGear_Windows.DataModel.ItemInspectionDataModel row)
        {
            // When the list has no ItemInspectionViewModel, nothing opens and no error is raised.
            if (!(DataContext is LiftingGear_Windows.ViewModels.ItemInspectionViewModel viewModel)) return;
            // This runs before the host is created, so the host's Loaded handler finds the view
            // model already set to this row.
            viewModel.OpenItem(row);
            ((MainWindow)System.Windows.Application.Current.MainWindow).OpenContentScreen(new ucAddEditWinch { DataContext = viewModel });
        }
    }
}
