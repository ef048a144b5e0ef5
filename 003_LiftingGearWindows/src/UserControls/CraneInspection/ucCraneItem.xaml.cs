/*
 * Code-behind for a crane item view bound to an ItemDetailViewModel. Each photo Image's Tag holds
 * its slot number, and both clicks and file drops pass that number to the view model.
 */
using LiftingGear_Windows.ViewModels.ItemInspection;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static LiftingGear_Windows.ViewModels.ItemInspection.ItemDetailViewModel;

namespace LiftingGear_Windows.UserControls.CraneInspection
{
    /// <summary>
    /// Interaction logic for ucCraneItem.xaml
    /// </summary>
    public partial class ucCraneItem : UserControl
    {
        public ucCraneItem()
        {
            InitializeComponent();
        }
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Image imgPhoto = (Image)sender;
            if (this.DataContext != null)
            {
                ItemDetailViewModel viewModel = (ItemDetailViewModel)this.DataContext;
                // Convert.ToInt32 parses the Tag, so a Tag of "2" gives slot 2 and a missing Tag
                // gives 0.
                viewModel.SelectPicture(Convert.ToInt32(imgPhoto.Tag));
            }
        }
        private void Image_Drop(object sender, DragEventArgs e)
        {
            Image imgPhoto = (Image)sender;
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Only file drops are handled, and their paths go to the slot this image stands
                // for.
                string[] fileNames = (string[])e.Data.GetData(DataFormats.FileDrop);
                int index = Convert.ToInt32(imgPhoto.Tag);
                ItemDetailViewModel viewModel = (ItemDetailViewModel)this.DataContext;
                viewModel.DropPictures(index, fileNames);
            }
        }
        /// <summary>
        /// Every key is marked as handled, so typed text doesn't reach the picker and dates are
        /// chosen from its calendar.
        /// </summary>
        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }
    }
}
