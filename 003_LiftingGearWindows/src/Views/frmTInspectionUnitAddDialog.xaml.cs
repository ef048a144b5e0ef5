/*
 * Dialog window for adding an inspection unit, where Cancel and the custom title bar's close event
 * both just close the window.
 */
namespace LiftingGear_Windows.Views
{
    using System;
    using System.Windows;

    public partial class frmtInspectionUnitAddDialog : Window
    {
        public frmtInspectionUnitAddDialog()
        {
            this.InitializeComponent();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Same effect as Cancel.
        /// </summary>
        private void ucFormTitleBar_OnCloseClick(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
