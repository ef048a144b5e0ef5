/*
 * Code-behind for a WPF editor of one dye-penetrant inspection entry, working against the
 * ItemDetailViewModel held in DataContext. On load it fills the sub-category list box with only
 * the dye-penetrant categories and pre-selects the entry's current sub-category. Later selection
 * changes write the chosen item's Tag back to CurrentDyePenItem.SubCategoryId. Image clicks and
 * file drops go to the view model with the slot number stored in each image's Tag, and typing into
 * date pickers is blocked.
 */
using System.Linq;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LiftingGear_Windows.ViewModels.ItemInspection;

namespace LiftingGear_Windows.UserControls.NDTSection
{
    public partial class ucAddEditDyePen : System.Windows.Controls.UserControl
    {
        public ucAddEditDyePen()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                var VM = (ItemDetailViewModel)this.DataContext;
                // Only categories whose CategoryId equals the DyePenetrant enum value reach the
                // list, and the ?. passes null on when SelectedCategories is null.
                ItemCategoryList.FillSubCategories(lbSubCategory, VM.SelectedCategories?.Where(x => x.CategoryId == (int)ItemCategoryType.DyePenetrant));

                // -- Set current checkbox
                foreach (ListBoxItem item in lbSubCategory.Items)
                {
                    // Tags are compared as integers, and if no Tag equals the current
                    // SubCategoryId nothing is selected. Setting IsSelected raises
                    // SelectionChanged, which writes the same id straight back.
                    if (System.Convert.ToInt32(item.Tag) == VM.CurrentDyePenItem.SubCategoryId)
                    {
                        item.IsSelected = true;
                        break;
                    }
                }
            }
        }

        private void lbSubCategory_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (this.DataContext != null)
            {
                var VM = (ItemDetailViewModel)this.DataContext;

                foreach (ListBoxItem item in lbSubCategory.Items)
                {
                    // The first selected item in list order wins, and with nothing selected
                    // SubCategoryId keeps its old value.
                    if (item.IsSelected == true)
                    {
                        VM.CurrentDyePenItem.SubCategoryId = System.Convert.ToInt32(item.Tag);
                        break;
                    }
                }
            }
        }

        private void Image_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var image = (System.Windows.Controls.Image)sender;

            if (this.DataContext != null)
            {
                var VM = (ItemDetailViewModel)this.DataContext;
                VM.SelectPicture(Convert.ToInt32(image.Tag));
            }
        }

        private void Image_Drop(object sender, System.Windows.DragEventArgs e)
        {
            var image = (System.Windows.Controls.Image)sender;

            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                // There can be multiple files we will pick first image if multiple iamges are dragged.
                var paths = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);
                int Index = Convert.ToInt32(image.Tag);

                var VM = (ItemDetailViewModel)this.DataContext;
                VM.DropPictures(Index, paths);
            }
        }

        private void ZentanorCombo_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handling every key in the tunnelling preview phase keeps typed text out of the date
            // picker, so dates come only from its calendar.
            e.Handled = true;
        }
    }
}
