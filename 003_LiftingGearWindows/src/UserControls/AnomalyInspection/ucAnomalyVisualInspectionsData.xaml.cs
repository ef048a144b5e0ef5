using System.Windows;
using System.Windows.Controls;
using DORVERIX.Entities;
using LiftingGear_Windows.Properties;

using System.Data.SQLite;
namespace LiftingGear_Windows.UserControls.AnomalyInspection
{
    /// <summary>
    /// Interaction logic for ucAnomalyVisualInspectionsData.xaml
    /// </summary>
    public partial class ucAnomalyVisualInspectionsData : UserControl
    {
        /// <summary>
        /// Code-behind only initializes the XAML; the back, export and loading elements are not
        /// wired here.
        /// </summary>
        public ucAnomalyVisualInspectionsData()
        {

            InitializeComponent();

        }
    }
}
