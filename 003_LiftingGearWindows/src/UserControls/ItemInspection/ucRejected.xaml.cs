/*
 * Supports the rejected-item form with picture slot handlers and input filters. Clicks and file
 * drops on an image go to ItemDetailViewModel using the slot index stored in the image Tag.
 * Integer-only boxes accept only keystrokes and pastes that parse as int, and date pickers take no
 * keyboard input.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LiftingGear_Windows.ViewModels.ItemInspection;

namespace LiftingGear_Windows.UserControls.ItemInspection
{
    /// <summary>
    /// Interaction logic for ucRejected.xaml
    /// </summary>
    public partial class ucRejected : UserControl
    {
        #region Constructor

        public ucRejected()
        {
            InitializeComponent();
        }

        #endregion

        #region ImageEvents

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Image img = (Image)sender;
            if (this.DataContext != null)
            {
                ItemDetailViewModel vm = (ItemDetailViewModel)this.DataContext;
                // A null Tag converts to slot 0, and a non-numeric Tag throws FormatException.
                vm.SelectPicture(Convert.ToInt32(img.Tag));
            }
        }

        private void Image_Drop(object sender, DragEventArgs e)
        {
            Image img = (Image)sender;
            // Drops that are not files are ignored.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] pictures = (string[])e.Data.GetData(DataFormats.FileDrop);
                int index = Convert.ToInt32(img.Tag);
                ItemDetailViewModel vm = (ItemDetailViewModel)this.DataContext;
                vm.DropPictures(index, pictures);
            }
        }
        #endregion

        #region TextBox Integer Only Events 
        private void IntegerOnly_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Each typed character is tested alone: "5" passes, while "-", "." and letters are
            // blocked, so negative numbers can only arrive by paste.
            e.Handled = !int.TryParse(e.Text, out int _);
        }

        private void IntegerOnly_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                string text = (string)e.DataObject.GetData(typeof(string));
                // Pasted text must parse completely, so "42" goes through and "4a" or a value
                // beyond int range cancels the paste; the result with existing text is not
                // checked.
                if (!int.TryParse(text, out int _))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                // Non-text paste data is cancelled.
                e.CancelCommand();
            }
        }
        #endregion

        #region DatePicker events
        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Every key is swallowed, so dates can only be picked with the mouse from the
            // calendar.
            e.Handled = true;
        }
        #endregion                
    }
}
