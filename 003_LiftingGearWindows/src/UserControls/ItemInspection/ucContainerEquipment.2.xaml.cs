/*
 * Code-behind for the container equipment view; it only loads its XAML layout, while the equipment
 * rows are loaded and saved by the detail view model in the container editor.
 */
using LiftingGear_Windows.ViewModels.ItemInspection;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.ItemInspection
{
    /// <summary>
    /// Interaction logic for ucContainerEquipment.xaml
    /// </summary>
    public partial class ucContainerEquipment : UserControl
    {
        public ucContainerEquipment()
        {
            InitializeComponent();
        }

        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
         
        }
    }
}
