/*
 * Code-behind for a dialog window that loads its XAML layout and closes itself either from its
 * cancel button or from the close event of its custom title bar control; it keeps no state.
 */
using System;
using System.Windows;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmEddyCurrentInspectionUnitAddDialog.xaml
    /// </summary>
    public partial class frmEddyCurrentInspectionUnitAddDialog : Window
    {
        public frmEddyCurrentInspectionUnitAddDialog
            (
            )
        {
            InitializeComponent();
        }

        private void btnCancel_Click(
            object sender,
            RoutedEventArgs e
            )
        {
            this.Close();
        }

        private void ucFormTitleBar_OnCloseClick(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
