using LiftingGear_Windows.Classes;
using LiftingGear_Windows.UserControls.CustomControls;
using LiftingGear_Windows.ViewModels.ItemInspection;
using MaterialDesignThemes.Wpf;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucDerrickItems.xaml
    /// </summary>
    public partial class ucDerrickItems : UserControl
    {
        /// <summary>
        /// Only sets up the XAML; the buttons and list need wiring from outside this class.
        /// </summary>
        public ucDerrickItems()
        {
            InitializeComponent();
        }
    }
}
