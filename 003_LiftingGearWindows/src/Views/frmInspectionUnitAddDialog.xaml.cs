/*
 * Code-behind for a dialog whose only logic closes it, from either the cancel button or the title
 * bar's close event.
 */
using System;
using System.Windows;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmInspectionUnitAddDialog.xaml
    /// </summary>
    public partial class frmInspectionUnitAddDialog : Window
    {
        public frmInspectionUnitAddDialog()
        {
            this.InitializeComponent();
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
