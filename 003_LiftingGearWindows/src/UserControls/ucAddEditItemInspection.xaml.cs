using LiftingGear_Windows.Classes;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucAddEditItemInspection.xaml
    /// </summary>
    public partial class ucAddEditItemInspection : UserControl
    {
        public ucAddEditItemInspection()
        {
            // Builds the tab layout and named child controls declared in the XAML.
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
           
        }
    }
}
