using LiftingGear_Windows.ViewModels.ItemInspection;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.CraneInspection
{
    /// <summary>
    /// Interaction logic for ucCraneItems.xaml
    /// </summary>
    public partial class ucCraneItems : UserControl
    {
        /// <summary>
        /// Code-behind only builds the XAML tree; the item list is driven entirely by its bindings.
        /// </summary>
        public ucCraneItems()
        {
            InitializeComponent();
        }
    }
}
