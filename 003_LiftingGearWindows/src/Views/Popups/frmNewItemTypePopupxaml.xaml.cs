/*
 * Code-behind for a popup window that only loads its XAML layout and closes itself when the cancel
 * button is clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.Views.Popups
{
    /// <summary>
    /// Interaction logic for frmNewItemTypePopupxaml.xaml
    /// </summary>
    public partial class frmNewItemTypePopupxaml : Window
    {
        public frmNewItemTypePopupxaml()
        {
            // Builds the controls declared in the XAML, so it must run before any of them is used.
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
