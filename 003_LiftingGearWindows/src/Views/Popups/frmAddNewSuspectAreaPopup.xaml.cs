/*
 * Code-behind for a popup window that loads its XAML layout and closes itself from the cancel
 * button, leaving no result or data for the caller.
 */
using System.Windows;

namespace LiftingGear_Windows.Views.Popups
{
    /// <summary>
    /// Interaction logic for frmAddNewSuspectAreaPopup.xaml
    /// </summary>
    public partial class frmAddNewSuspectAreaPopup : Window
    {
        public frmAddNewSuspectAreaPopup
            (
            )
        {
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
