/*
 * Sends the list's Back, Add and Edit buttons to ItemCategoryList helpers. No view model is
 * created here, so the DataContext passed on comes from the XAML or the screen that opened this
 * control.
 */
using System.Windows;
using System.Windows.Controls;
using LiftingGear_Windows.DataModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ookii.Dialogs.Wpf;
using System.Windows.Threading;
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucMPISItems.xaml
    /// </summary>
    public partial class ucMPISItems : UserControl
    {
        public ucMPISItems()
        {
            InitializeComponent();
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            ItemCategoryList.Back();
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // Add passes no row, unlike Edit below.
            ItemCategoryList.OpenHost(DataContext, null);
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // Edit differs from Add only in its row argument, which RowOf takes from the clicked
            // element.
            ItemCategoryList.OpenHost(DataContext, ItemCategoryList.RowOf(sender));
        }
    }
}
