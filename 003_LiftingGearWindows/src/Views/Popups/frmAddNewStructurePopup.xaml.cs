/*
 * Popup window code-behind that loads its XAML; the Loaded handler has an empty body, and the
 * cancel button's click handler closes the window.
 */
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.Views.Popups {
    public partial class frmAddNewStructurePopup : Window {
        public frmAddNewStructurePopup() {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
        }

        #region RegionName

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            Close();
        }
        #endregion
    }
}
