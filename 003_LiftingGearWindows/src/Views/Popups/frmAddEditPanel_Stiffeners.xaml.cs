/*
 * Popup window code-behind that loads its XAML layout; its only behaviour is that the cancel
 * button's click handler closes the window.
 */
using System.Windows;

namespace LiftingGear_Windows.Views.Popups
{
    /// <summary>
    /// Interaction logic for frmAddEditPanel_Stiffeners.xaml
    /// </summary>
    public partial class frmAddEditPanel_Stiffeners : Window
    {
        public frmAddEditPanel_Stiffeners()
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
