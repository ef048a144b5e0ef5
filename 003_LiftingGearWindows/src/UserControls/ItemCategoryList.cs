using DORVERIX.Entities;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Back, Add and Edit of the category lists (test and visual, MPI, dye pen, visual, eddy
    /// current, ultrasonic, the two ultrasonic reports): each list's DataContext is the
    /// ItemInspectionViewModel of its category.
    /// </summary>
    internal static class ItemCategoryList
    {
        public static void Back()
        {
            ((MainWindow)Application.Current.MainWindow).NavigateBack();
        }

        /// <summary>
        /// Opens the add/edit host over the list, on the list's view model: a new item when row
        /// is null, else the row. The host is ucAddEditItemInspection, which shows the category's
        /// tab, unless the list names its own.
        /// </summary>
        public static void OpenHost(object dataContext, ItemInspectionDataModel row, UserControl host = null)
        {
            if (!(dataContext is ItemInspectionViewModel viewModel)) return;
            viewModel.OpenItem(row);
            host = host ?? new ucAddEditItemInspection();
            host.DataContext = viewModel;
            ((MainWindow)Application.Current.MainWindow).OpenContentScreen(host);
        }

        /// <summary>
        /// Fills a tab's sub-category list, once, with one entry per sub-category of the given
        /// category rows: the sub-category's name, its id in Tag (as the tabs read it).
        /// </summary>
        public static void FillSubCategories(ListBox list, IEnumerable<CategoryModel> categories)
        {
            if (list.Items.Count > 0 || categories == null) return;
            foreach (var category in categories.GroupBy(x => x.SubCategoryId).Select(g => g.First()))
            {
                var name = new DAL.SubCategory().Get(new SubCategoryModel { Id = category.SubCategoryId }).FirstOrDefault()?.Name;
                list.Items.Add(new ListBoxItem { Content = string.IsNullOrEmpty(name) ? category.CategoryName : name, Tag = category.SubCategoryId });
            }
        }

        /// <summary>
        /// The row of the Edit button that was clicked.
        /// </summary>
        public static ItemInspectionDataModel RowOf(object sender)
        {
            return (sender as FrameworkElement)?.DataContext as ItemInspectionDataModel;
        }
    }
}
