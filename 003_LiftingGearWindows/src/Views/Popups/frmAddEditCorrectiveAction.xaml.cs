/*
 * Code-behind for a popup window that only loads its XAML layout and defines no behaviour or data
 * of its own.
 */
using System.Windows;

namespace LiftingGear_Windows.Views.Popups
{
    /// <summary>
    /// Interaction logic for frmAddEditCorrectiveAction.xaml
    /// </summary>
    public partial class frmAddEditCorrectiveAction : Window
    {
        public frmAddEditCorrectiveAction
            (
            )
        {
            InitializeComponent();
        }
    }
}
