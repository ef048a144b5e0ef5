/*
 * Code-behind for a WPF popup window that builds its XAML-defined content when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.Views.Popups
{
    /// <summary>
    /// Interaction logic for frmAddNewSOP.xaml
    /// </summary>
    public partial class frmAddNewSOP : Window
    {
        public frmAddNewSOP()
        {
            // InitializeComponent loads the XAML markup, so it must run before any element
            // declared there is used.
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
