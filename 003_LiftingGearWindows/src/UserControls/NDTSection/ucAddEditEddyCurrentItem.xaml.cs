/*
 * Code-behind for a WPF editor of an eddy-current inspection entry, wired to the
 * ItemDetailViewModel in DataContext. Clicking an image asks the view model to select the picture
 * for the slot number in that image's Tag. Dropping files hands every dropped path and that slot
 * to DropPictures. Key presses on date pickers are discarded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LiftingGear_Windows.ViewModels.ItemInspection;

namespace LiftingGear_Windows.UserControls.NDTSection
{
    public partial class ucAddEditEddyCurrentItem : System.Windows.Controls.UserControl
    {
        public ucAddEditEddyCurrentItem()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                var VM = (ItemDetailViewModel)this.DataContext;
            }
        }

        private void Image_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var image = (System.Windows.Controls.Image)sender;

            if (this.DataContext != null)
            {
                var VM = (ItemDetailViewModel)this.DataContext;
                // Convert.ToInt32 turns a null Tag into 0 and throws on non-numeric text, so each
                // image's Tag has to hold its slot number.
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

        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking the preview event handled stops typed dates, leaving the calendar as the
            // only input.
            e.Handled = true;
        }
    }
}
