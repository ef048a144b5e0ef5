/*
 * Code-behind for one winch item's detail form that routes picture clicks and file drops to the
 * bound ItemDetailViewModel and blocks typing in its date pickers. Each image's Tag holds its
 * picture slot number.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using LiftingGear_Windows.ViewModels.ItemInspection;

namespace LiftingGear_Windows.UserControls.WinchInspection
{
    /// <summary>
    /// Interaction logic for ucWinchItem.xaml
    /// </summary>
    public partial class ucWinchItem : UserControl
    {
        public ucWinchItem()
        {
            InitializeComponent();
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Image img = (Image)sender;

            if (DataContext != null)
            {
                ItemDetailViewModel vm = (ItemDetailViewModel)DataContext;

                // Convert.ToInt32 reads the slot from the Tag: "1" selects slot 1, a null Tag
                // gives 0, and non-numeric text throws.
                vm.SelectPicture(Convert.ToInt32(img.Tag));
            }
        }

        private void Image_Drop(object sender, DragEventArgs e)
        {
            Image img = (Image)sender;
            // Only shell file drops are handled; text or other formats are ignored.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // One full path for each dropped file, passed to DropPictures together with the
                // slot of the image they were dropped on.
                string[] droppedFilePaths = (string[])e.Data.GetData(DataFormats.FileDrop);
                int picNumber = Convert.ToInt32(img.Tag);

                ItemDetailViewModel vm = (ItemDetailViewModel)DataContext;
                vm.DropPictures(picNumber, droppedFilePaths);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        private void ZentanorCombo_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handling every key in the preview stage keeps keyboard input out of the date
            // picker's text box.
            e.Handled = true;
        }
    }
}
