/*
 * Code-behind for the visual inspection screen, working on the ItemDetailViewModel in the
 * DataContext. Picture clicks and file drops go to the view model with the slot taken from the
 * image's Tag, the same as on the ultrasonic screen. On load the sub-category list box is filled
 * from those of the view model's selected categories that belong to the Visual category. The entry
 * whose Tag matches CurrentVisualItem.SubCategoryId is then selected, and every later selection
 * change writes the chosen entry's Tag back to that SubCategoryId.
 */
using System.Linq;
using LiftingGear_Windows.ViewModels.ItemInspection;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LiftingGear_Windows.UserControls.NDTSection
{
    /// <summary>
    /// Interaction logic for ucAddEditVisual.xaml
    /// </summary>
    public partial class ucAddEditVisual : UserControl
    {
        public ucAddEditVisual()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The Tag is the picture slot, 1 to 8, as on the ultrasonic screen.
        /// </summary>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var control = (Image)sender;
            if (this.DataContext != null)
            {
                var vm = (ItemDetailViewModel)this.DataContext;
                vm.SelectPicture(Convert.ToInt32(control.Tag));
            }
        }

        private void Image_Drop(object sender, DragEventArgs e)
        {
            var control = (Image)sender;
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                String[] imagePaths = (String[])e.Data.GetData(DataFormats.FileDrop);
                var index = Convert.ToInt32(control.Tag);
                var vm = (ItemDetailViewModel)this.DataContext;
                vm.DropPictures(index, imagePaths);
            }
        }



        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                var vm = (ItemDetailViewModel)this.DataContext;
                // The filter keeps only selections whose CategoryId is the Visual category; when
                // SelectedCategories is null, "?." passes null instead of a sequence.
                ItemCategoryList.FillSubCategories(lbSubCategory, vm.SelectedCategories?.Where(x => x.CategoryId == (int)ItemCategoryType.Visual));

                // Each entry's Tag holds a sub-category id, so a Tag of "4" matches SubCategoryId
                // 4. The loop stops at the first match, and with no match nothing is selected.
                // Selecting an entry raises SelectionChanged, which writes the same id back.
                foreach (ListBoxItem item in lbSubCategory.Items)
                {
                    if (Convert.ToInt32(item.Tag) == vm.CurrentVisualItem.SubCategoryId)
                    {
                        item.IsSelected = true;
                        break;
                    }
                }
            }
        }

        private void lbSubCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.DataContext != null)
            {
                var vm = (ItemDetailViewModel)this.DataContext;
                // Only the first selected entry counts; when none is selected, SubCategoryId keeps
                // its old value.
                foreach (ListBoxItem item in lbSubCategory.Items)
                {
                    if (item.IsSelected)
                    {
                        vm.CurrentVisualItem.SubCategoryId = Convert.ToInt32(item.Tag);
                        break;
                    }
                }
            }
        }

        private void ZentanorCombo_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
