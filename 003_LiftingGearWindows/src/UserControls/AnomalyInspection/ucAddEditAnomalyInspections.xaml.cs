/*
 * Code-behind for the add/edit anomaly inspection screen; it only loads its XAML layout, and
 * whatever it shows comes from the DataContext its creator assigns.
 */
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.ViewModels.ItemInspection;
using System.Windows;
using System.Windows.Controls;
using LiftingGear_Windows.Views.Popups;

namespace LiftingGear_Windows.UserControls.AnomalyInspection
{
    /// <summary>
    /// Interaction logic for ucAddEditAnomalyInspections.xaml
    /// </summary>
    public partial class ucAddEditAnomalyInspections : UserControl
    {
        public ucAddEditAnomalyInspections()
        {
            InitializeComponent();
        }
    }
}
