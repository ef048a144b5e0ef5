/*
 * Code-behind for a WPF dialog window bound to an ItemTypeViewModel: Cancel and the title bar's
 * close event both call Close, and on load the DataContext, when set, is cast and its CurrentModel
 * checked for an ItemTypeID above zero.
 */
using LiftingGear_Windows.ViewModels;
using MaterialDesignThemes.Wpf;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmAddEditItemType.xaml
    /// </summary>
    public partial class frmAddEditItemType : Window
    {
        public frmAddEditItemType()
        {
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ucFormTitleBar_OnCloseClick(object sender, EventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                // A direct cast, so a DataContext of another type throws InvalidCastException
                // instead of skipping the checks below.
                var vm = (ItemTypeViewModel)this.DataContext;
                // CurrentModel is tested for null first because reading ItemTypeID from a null
                // model would throw.
                if(vm.CurrentModel != null)
                {
                    if(vm.CurrentModel.ItemTypeID > 0)
                    {
                    }
                }
            }
        }

        private void OnCompleted(object sender, EventArgs e)
        {

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        private void lbCategories_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
