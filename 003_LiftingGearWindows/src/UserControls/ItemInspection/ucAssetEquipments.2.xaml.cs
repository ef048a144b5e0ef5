/*
 * Code-behind that only loads the XAML-defined content through InitializeComponent and adds no
 * logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.ItemInspection
{
    /// <summary>
    /// Interaction logic for ucAssetEquipments.xaml
    /// </summary>
    public partial class ucAssetEquipments : UserControl
    {
        public ucAssetEquipments()
        {
            InitializeComponent();
        }
    }
}
