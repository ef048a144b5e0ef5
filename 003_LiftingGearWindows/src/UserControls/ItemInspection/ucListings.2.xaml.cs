/*
 * Code-behind for the listings view; it only loads its XAML layout through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.ItemInspection
{
    /// <summary>
    /// Interaction logic for ucListings.xaml
    /// </summary>
    public partial class ucListings : UserControl
    {
        public ucListings()
        {
            InitializeComponent();
        }
    }
}
