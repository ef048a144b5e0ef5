/*
 * Code-behind for a list of container items that hands navigation to the MainWindow. Back returns
 * to the previous screen. Add and Edit both go through OpenHost, which primes the list's
 * ItemInspectionViewModel with OpenItem and then opens an ucAddEditContainer screen bound to that
 * same view model.
 */
using System.Windows;
using System.Windows.Controls;


using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.ViewModels.ItemInspection;

using Microsoft.Win32;
using NLog;
using RestSharp;

namespace LiftingGear_Windows.UserControls
{
    public partial class ucContainerItems : UserControl
    {


        #region Intialization


        public ucContainerItems()
        {
            InitializeComponent();
           }

         
        #endregion

        #region Event Handling

        #endregion

        private void btnBack_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ((MainWindow)System.Windows.Application.Current.MainWindow).NavigateBack();
        }

        /// <summary>
        /// Add and Edit open the container host over the list, on this list's view model.
        /// </summary>
        private void btnAdd_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            OpenHost(null);
        }

        private void btnEdit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The row comes from the clicked element's DataContext. Anything other than an
            // ItemInspectionDataModel becomes null, the same value Add passes.
            OpenHost((sender as System.Windows.FrameworkElement)?.DataContext as LiftingGear_Windows.DataModel.ItemInspectionDataModel);
        }

        private void OpenHost(LiftingGear_Windows.DataModel.ItemInspectionDataModel row)
        {
            if (!(DataContext is LiftingGear_Windows.ViewModels.ItemInspectionViewModel viewModel)) return;
            // OpenItem runs before the screen is built, so the screen binds to a view model
            // already holding the chosen row.
            viewModel.OpenItem(row);
            ((MainWindow)System.Windows.Application.Current.MainWindow).OpenContentScreen(new ItemInspection.ucAddEditContainer { DataContext = viewModel });
        }
    }
}
