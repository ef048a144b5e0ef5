using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


using ApiManager.PayloadModels;
using ApiManager.Services.ProductScanServices;
using ApiManager.Services;

using LiftingGear_Windows.DataModel.DataTableSummary;
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.ViewModels.CorrectiveActions;

using NLog;


namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucCorrectiveActions.xaml
    /// </summary>
    public partial class ucCorrectiveActions : UserControl
    {
        /// <summary>
        /// gridLoading spans both rows, so when visible it overlays the header buttons and the item
        /// list alike.
        /// </summary>
        public ucCorrectiveActions()
        {
            InitializeComponent();
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
        
        }
 


    }
}
