using LiftingGear_Windows.Classes;
using LiftingGear_Windows.UserControls.CustomControls;
using LiftingGear_Windows.ViewModels.ItemInspection;
using MaterialDesignThemes.Wpf;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucDyePenItems.xaml
    /// </summary>
    public partial class ucDyePenItems : UserControl
    {
        /// <summary>
        /// Only sets up the XAML; the export and certificate buttons have no handlers in this
        /// class.
        /// </summary>
        public ucDyePenItems()
        {
            InitializeComponent();
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            ItemCategoryList.Back();
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            ItemCategoryList.OpenHost(DataContext, null);
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            ItemCategoryList.OpenHost(DataContext, ItemCategoryList.RowOf(sender));
        }
    }
}
