/*
 * Popup window for adding or editing a PRV inspection unit; both the Cancel button and the title
 * bar's close event simply close it.
 */
namespace LiftingGear_Windows.Views.Popups
{
    using System;
    using System.Windows;

    /// <summary>
    /// Interaction logic for frmAddEditPRVInspectionUnit.xaml
    /// </summary>
    public partial class frmAddEditPRVInspectionUnit : Window
    {
        public frmAddEditPRVInspectionUnit()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Closes without doing anything else in this code-behind.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Handles the close event raised by the custom title bar control.
        /// </summary>
        private void ucFormTitleBar_OnCloseClick(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
