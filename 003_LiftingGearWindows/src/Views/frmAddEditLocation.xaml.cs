/*
 * Code-behind for a WPF dialog window whose own code only closes it: the Cancel button and the
 * title bar's close event both call Close, and the load handler does nothing.
 */
using LiftingGear_Windows.ViewModels;
using MaterialDesignThemes.Wpf;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmAddEditLocation.xaml
    /// </summary>
    public partial class frmAddEditLocation : Window
    {
        public frmAddEditLocation()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ucFormTitleBar_OnCloseClick(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
