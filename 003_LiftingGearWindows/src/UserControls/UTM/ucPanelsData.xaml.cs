/*
 * Code-behind for the UTM panels data view; it only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.UTM
{
    /// <summary>
    /// Interaction logic for ucPanelsData.xaml
    /// </summary>
    public partial class ucPanelsData : UserControl
    {
        public ucPanelsData()
        {
            InitializeComponent();
        }
    }
}
