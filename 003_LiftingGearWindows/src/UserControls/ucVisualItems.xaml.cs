using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using LiftingGear_Windows.ViewModels.ItemInspection;
using Ookii.Dialogs.Wpf;
using iTextSharp.text;
using iTextSharp.text.pdf;
using DORVERIX.Entities;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucVisualItems.xaml
    /// </summary>
    public partial class ucVisualItems : UserControl
    {
        /// <summary>
        /// The list comes from its XAML bindings; Back, Add and Edit are handled below.
        /// </summary>
        public ucVisualItems()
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
