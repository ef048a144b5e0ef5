/*
 * Code-behind for a view whose one action is its Back button, which hands navigation to the
 * application's MainWindow.
 */
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.RopeAccessInspection
{
    /// <summary>
    /// Interaction logic for ucAddEditRopeAccess.xaml
    /// </summary>
    public partial class ucAddEditRopeAccess : UserControl
    {
        public ucAddEditRopeAccess()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Application.Current.MainWindow is cast to MainWindow, so this throws
        /// InvalidCastException if the main window is of another type.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Application.Current.MainWindow).NavigateBack();
        }
    }
}
