/*
 * Code-behind for a WPF control that edits the current magnetic particle inspection item of the
 * ItemDetailViewModel held in DataContext. On load it fills the sub-category list with the
 * selected categories of the MagneticParticle type and highlights the item's current sub-category.
 * Later list selections write the chosen id back to CurrentMpiItem. Image clicks and file drops
 * pass the image's Tag to the view model.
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
    /// Interaction logic for ucAddEditMPIItem.xaml
    /// </summary>
    public partial class ucAddEditMPIItem : UserControl
    {
        public ucAddEditMPIItem()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if(this.DataContext != null)
            {
                ItemDetailViewModel itemVm = (ItemDetailViewModel)this.DataContext;
                // Only selected categories whose CategoryId equals MagneticParticle are passed to
                // the list filler.
                ItemCategoryList.FillSubCategories(lbSubCategory, itemVm.SelectedCategories?.Where(x => x.CategoryId == (int)ItemCategoryType.MagneticParticle));
                // Marks the first entry whose Tag, converted to int, equals the item's
                // SubCategoryId. Setting IsSelected raises SelectionChanged, which writes that
                // same id back.
                foreach(ListBoxItem lbItem in lbSubCategory.Items)
                {
                    if(Convert.ToInt32(lbItem.Tag) == itemVm.CurrentMpiItem.SubCategoryId)
                    {
                        lbItem.IsSelected = true;
                        break;
                    }
                }
            }
        }

        private void lbSubCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.DataContext != null)
            {
                ItemDetailViewModel itemVm = (ItemDetailViewModel)this.DataContext;
                // Copies the first selected entry's Tag into SubCategoryId. If nothing is
                // selected, the id is left unchanged.
                foreach (ListBoxItem lbItem in lbSubCategory.Items)
                {
                    if (lbItem.IsSelected)
                    {
                        itemVm.CurrentMpiItem.SubCategoryId = Convert.ToInt32(lbItem.Tag);
                        break;
                    }
                }
            }
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Image imgClicked = (Image)sender;

            if (this.DataContext != null)
            {
                ItemDetailViewModel itemVm = (ItemDetailViewModel)this.DataContext;
                // The clicked image's Tag identifies which picture to select.
                itemVm.SelectPicture(Convert.ToInt32(imgClicked.Tag));
            }
        }

        private void Image_Drop(object sender, DragEventArgs e)
        {
            Image imgClicked = (Image)sender;

            if ((e.Data.GetDataPresent(DataFormats.FileDrop)))
            {
                // FileDrop data is an array of dropped file paths.
                String[] filePaths = (String[])(e.Data.GetData(DataFormats.FileDrop));

                // The target image's Tag gives the media type the dropped files are stored under.
                int imediaType = Convert.ToInt32(imgClicked.Tag);

                ItemDetailViewModel itemVm = (ItemDetailViewModel)this.DataContext;
                itemVm.DropPictures(imediaType, filePaths);
            }
        }

        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking every key as handled stops typing in the date box.
            e.Handled = true;
        }
    }
}
