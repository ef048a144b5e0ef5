/*
 * Popup window whose code-behind closes it when Cancel is clicked and does nothing when loaded.
 */
using System.Windows;

namespace LiftingGear_Windows.Views.Popups
{
    /// <summary>
    /// Interaction logic for frmNewItemTypePopupForAudit.xaml
    /// </summary>

    public partial class frmNewItemTypePopupForAudit : Window
    {
        public frmNewItemTypePopupForAudit()
        {
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
