/*
 * Window that uses a new UTIItemViewModel as its DataContext. It closes itself when that view
 * model raises OnCompleted, or when the title bar close button or Cancel is clicked.
 */
using LiftingGear_Windows.ViewModels;
using System;
using System.Windows;


namespace LiftingGear_Windows.Views.Popups
{
    /// <summary>
    /// Interaction logic for frmAddUTIItem.xaml
    /// </summary>
    public partial class frmAddUTIItem : Window
    {
        private readonly UTIItemViewModel _vm;
        public frmAddUTIItem()
        {
            InitializeComponent();


            _vm = new UTIItemViewModel();
            _vm.OnCompleted += (s, e) => this.Close();
            this.DataContext = _vm;
        }

        private void ucFormTitleBar_OnCloseClick(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
