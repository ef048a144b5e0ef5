/*
 * Dialog window whose code-behind closes it from either the title bar close button or the Cancel
 * button.
 */
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.DAL;
using LiftingGear_Windows.ViewModels;
using System;
using System.Windows;

namespace LiftingGear_Windows.Views.Popups
{
    public partial class frmUFIUnitAddDialog : Window
    {
        public frmUFIUnitAddDialog()
        {
            InitializeComponent();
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
