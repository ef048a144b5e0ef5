using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;



using LiftingGear_Windows.ViewModels;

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
