/*
 * Popup window code-behind that loads its XAML layout; its only behaviour is that cancelButton's
 * click handler closes the window.
 */
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.Views.Popups
{
    /// <summary>
    /// Interaction logic for frmImportPanel.xaml
    /// </summary>
    public partial class frmImportPanel : Window
    {
        public frmImportPanel()
        {
            InitializeComponent();
        }

        #region RegionName
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion
    }
}
