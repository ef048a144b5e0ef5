/*
 * Code-behind for a WPF dialog window whose own code only closes it: the Cancel button and the
 * title bar's close event both call Close, and the load handler does nothing.
 */
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.ViewModels;
using MaterialDesignThemes.Wpf;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmAddNewSOP.xaml
    /// </summary>
    public partial class frmAddNewSOP : Window
    {
        public frmAddNewSOP()
        {
            InitializeComponent();
        }

        private void ucFormTitleBar_OnCloseClick(object sender, EventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
