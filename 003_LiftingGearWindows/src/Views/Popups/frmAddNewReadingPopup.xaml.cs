/*
 * Popup window code-behind that loads its XAML layout; its only behaviour is that the cancel
 * button's click handler closes the window directly.
 */
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.Views.Popups
{
    /// <summary>
    /// Interaction logic for frmAddNewReadingPopup.xaml
    /// </summary>
    public partial class frmAddNewReadingPopup : Window
    {
        public frmAddNewReadingPopup()
        {
            InitializeComponent();
        }
        #region RegionName
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion
    }
}
