/*
 * Code-behind for the ultrasonic thickness item list. Its back, add and edit buttons call the
 * shared ItemCategoryList helpers, and DataContext is passed along so the opened form works on
 * this list's view model.
 */
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels.ItemInspection;

using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
	/// Interaction logic for ucUltraThicknessItems.xaml
	/// </summary>
	public partial class ucUltraThicknessItems : UserControl
    {
        public ucUltraThicknessItems()
        {
            this.InitializeComponent();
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
            // RowOf finds the row that holds the clicked button, and that row's record is opened
            // for editing, while add passes null instead.
            ItemCategoryList.OpenHost(DataContext, ItemCategoryList.RowOf(sender));
        }
    }
}
