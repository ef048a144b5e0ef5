/*
 * Code-behind for the ultrasonic examination report list. Back, add and edit are passed to
 * ItemCategoryList, and this control's DataContext is handed on so the form shares the list's view
 * model.
 */
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels.ItemInspection;

using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
	/// Interaction logic for ucUltrasonicExaminationReport.xaml
	/// </summary>
	public partial class ucUltrasonicExaminationReport : UserControl
    {
        public ucUltrasonicExaminationReport()
        {
            this.InitializeComponent();
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            ItemCategoryList.Back();
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // Passing null rather than a row opens the form with no existing record, which makes
            // it an add.
            ItemCategoryList.OpenHost(DataContext, null);
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // The row is taken from the clicked edit button, so each row's button opens its own
            // record.
            ItemCategoryList.OpenHost(DataContext, ItemCategoryList.RowOf(sender));
        }
    }
}
