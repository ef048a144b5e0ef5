/*
 * Code-behind for a list of rope access items that passes picture clicks and file drops to the
 * bound ItemDetailViewModel and blocks typing in its date pickers. Each image's Tag carries the
 * picture slot number, which both mouse and drop handlers forward to the view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LiftingGear_Windows.ViewModels.ItemInspection;

namespace LiftingGear_Windows.UserControls.RopeAccessInspection
{
    /// <summary>
    /// Interaction logic for ucRopeAccessItems.xaml
    /// </summary>
    public partial class ucRopeAccessItems : UserControl
    {
        public ucRopeAccessItems()
        {
            InitializeComponent();
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Image img = (Image)sender;

            if (DataContext != null)
            {
                ItemDetailViewModel vm = (ItemDetailViewModel)DataContext;

                // Convert.ToInt32 turns the Tag into the slot number: a Tag of "2" selects slot 2,
                // a null Tag gives 0, and a non-numeric string throws FormatException.
                vm.SelectPicture(Convert.ToInt32(img.Tag));
            }
        }

        private void Image_Drop(object sender, DragEventArgs e)
        {
            Image img = (Image)sender;
            // Only a file drop from the shell is handled; other data formats are ignored.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // FileDrop data is an array of full file paths, one per dropped file, passed on in
                // the order given.
                string[] droppedFilePaths = (string[])e.Data.GetData(DataFormats.FileDrop);
                int picNumber = Convert.ToInt32(img.Tag);

                ItemDetailViewModel vm = (ItemDetailViewModel)DataContext;
                vm.DropPictures(picNumber, droppedFilePaths);
            }
        }

        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking every key as handled in the preview stage stops keyboard input from reaching
            // the date picker's text box.
            e.Handled = true;
        }
    }
}
