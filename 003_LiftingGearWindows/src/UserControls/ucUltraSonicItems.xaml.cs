/*
 * Forwards the list's buttons to ItemCategoryList and creates no view model of its own. The
 * DataContext it hands on is whatever the XAML or the opening screen set.
 */
using System.Windows;
using System.Windows.Controls;
using LiftingGear_Windows.DataModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Threading;
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucUltraSonicItems.xaml
    /// </summary>
    public partial class ucUltraSonicItems : UserControl
    {
        public ucUltraSonicItems()
        {
            InitializeComponent();
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            ItemCategoryList.Back();
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // Add supplies no row.
            ItemCategoryList.OpenHost(DataContext, null);
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // Edit supplies the row that RowOf takes from the clicked element, along with the same
            // DataContext.
            ItemCategoryList.OpenHost(DataContext, ItemCategoryList.RowOf(sender));
        }
    }
}
