/*
 * Popup window whose code-behind only closes it when Cancel is clicked.
 */
using System.Windows;

namespace LiftingGear_Windows.Views.Popups
{
    /// <summary>
    /// Interaction logic for frmNewItemTypePopupxaml.xaml
    /// </summary>
    public partial class frmNewItemTypePopupxaml : Window
    {
        public frmNewItemTypePopupxaml()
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
