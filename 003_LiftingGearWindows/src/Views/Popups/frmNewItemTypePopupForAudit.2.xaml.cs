/*
 * Code-behind for a popup window that loads its XAML layout and closes from the cancel button; it
 * holds no state and passes no data back to the code that opened it.
 */
using System.Windows;
using MaterialDesignThemes.Wpf;

namespace LiftingGear_Windows.Views.Popups
{
    /// <summary>
    /// Interaction logic for frmNewItemTypePopupForAudit.xaml
    /// </summary>
    public partial class frmNewItemTypePopupForAudit : Window
    {
        public frmNewItemTypePopupForAudit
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
