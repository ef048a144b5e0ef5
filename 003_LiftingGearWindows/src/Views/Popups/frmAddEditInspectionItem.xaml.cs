/*
 * Code-behind for a popup window that loads its XAML layout; the window keeps no state and exposes
 * no data to the code that opens it.
 */
using System.Windows;

namespace LiftingGear_Windows.Views.Popups
{
    /// <summary>
    /// Interaction logic for frmAddEditInspectionItem.xaml
    /// </summary>
    public partial class frmAddEditInspectionItem : Window
    {
        public frmAddEditInspectionItem
            (
            )
        {
            InitializeComponent();
        }

        private void Chip_DeleteClick(object sender, RoutedEventArgs e)
        {
        }
    }
}
