/*
 * Popup window code-behind that loads its XAML; the Loaded handler has an empty body, so loading
 * runs no code of its own, and the cancel button closes the window.
 */
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.Views.Popups
{
    /// <summary>
    /// Interaction logic for frmAddNewPanelGroup.xaml
    /// </summary>
    public partial class frmAddNewPanelGroup : Window
    {
        public frmAddNewPanelGroup()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }
        #region RegionName
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion
    }
}
