/*
 * Code-behind for the rejected view. It mirrors the quarantine view's handlers: picture clicks and
 * file drops go to the ItemDetailViewModel by the Image's Tag index, date pickers ignore keys, and
 * integer fields reject non-numeric typing and pasting.
 */
using LiftingGear_Windows.ViewModels.ItemInspection;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LiftingGear_Windows.UserControls.ItemInspection
{
    /// <summary>
    /// Interaction logic for ucRejected.xaml
    /// </summary>
    public partial class ucRejected : UserControl
    {
        public ucRejected()
        {
            InitializeComponent();
        }

        #region Events
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Image img = (Image)sender;
            if (this.DataContext != null)
            {
                ItemDetailViewModel vm = (ItemDetailViewModel)this.DataContext;
                // Convert.ToInt32 turns the Tag, for example "1", into the slot number passed to
                // SelectPicture.
                vm.SelectPicture(Convert.ToInt32(img.Tag));
            }

        }

        private void Image_Drop(object sender, DragEventArgs e)
        {
            Image img = (Image)sender;
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Every dropped path is handed to the view model with the single target slot
                // index.
                string[] paths = (string[])e.Data.GetData(DataFormats.FileDrop);
                int ImageIndex = Convert.ToInt32(img.Tag);
                ItemDetailViewModel vm = (ItemDetailViewModel)this.DataContext;
                vm.DropPictures(ImageIndex, paths);
            }
        }

        /// <summary>
        /// Because the preview event is handled, the picker's text box never receives key input.
        /// </summary>
        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Disable keyboard input, including copy and paste
            e.Handled = true;
        }

        private void IntegerOnly_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only allow Integer
            e.Handled = !int.TryParse(e.Text, out int x);
        }

        private void IntegerOnly_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // Pastes with no string data are cancelled at once.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String clipboard = (String)e.DataObject.GetData(typeof(String));
                // Default parsing accepts surrounding whitespace and a leading sign, so "-5" or "
                // 8 " paste in, but "8kg" is cancelled.
                if (!int.TryParse(clipboard, out int x))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }
        #endregion
    }
}
