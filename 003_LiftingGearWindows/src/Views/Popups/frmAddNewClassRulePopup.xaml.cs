/*
 * Popup window code-behind that loads its XAML layout; its only behaviour is that the cancel
 * button's click handler closes the window.
 */
using System.Windows;

namespace LiftingGear_Windows.Views.Popups
{
    /// <summary>
    /// Interaction logic for frmAddNewClassRulePopup.xaml
    /// </summary>
    public partial class frmAddNewClassRulePopup : Window
    {
        public frmAddNewClassRulePopup()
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
