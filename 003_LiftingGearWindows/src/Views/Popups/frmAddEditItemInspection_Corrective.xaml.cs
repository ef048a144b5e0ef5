/*
 * Code-behind for a popup window that loads its XAML layout and closes itself when the cancel
 * button is clicked; it holds no state and returns nothing to its caller.
 */
using System.Windows;

namespace LiftingGear_Windows.Views.Popups
{
    /// <summary>
    /// Interaction logic for frmAddEditItemInspection_Corrective.xaml
    /// </summary>
    public partial class frmAddEditItemInspection_Corrective : Window
    {
        public frmAddEditItemInspection_Corrective
            (
            )
        {
            InitializeComponent();
        }

        private void Chip_DeleteClick(object sender, RoutedEventArgs e)
        {
        }

        private void btnCancel_Click(
            object sender,
            RoutedEventArgs e
            )
        {
            // Closes the window directly, with no result or data set before closing.
            this.Close();
        }
    }
}
