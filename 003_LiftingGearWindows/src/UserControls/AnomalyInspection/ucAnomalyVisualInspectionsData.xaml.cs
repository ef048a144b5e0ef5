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
        /// Code-behind initializes the XAML; Back, Add and Edit are handled below, export and
        /// loading are not wired here.
        /// </summary>
        public ucAnomalyVisualInspectionsData()
        {

            InitializeComponent();

        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            ItemCategoryList.Back();
        }

        /// <summary>
        /// Add and Edit open the anomaly visual host, with its detail and checklist tabs.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            ItemCategoryList.OpenHost(DataContext, null, new ucAnomalyVisual());
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            ItemCategoryList.OpenHost(DataContext, ItemCategoryList.RowOf(sender), new ucAnomalyVisual());
        }
    }
}
