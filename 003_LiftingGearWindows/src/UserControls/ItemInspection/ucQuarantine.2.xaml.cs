/*
 * Code-behind for the quarantine view. Picture clicks and file drops are passed to the
 * ItemDetailViewModel in DataContext, using each Image's Tag as the slot index. Date pickers are
 * kept from keyboard entry. Integer-only boxes filter both typed text and pasted text with
 * int.TryParse, so neither path can slip non-numeric input past the other.
 */
using LiftingGear_Windows.ViewModels.ItemInspection;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LiftingGear_Windows.UserControls.ItemInspection
{
    /// <summary>
    /// Interaction logic for ucQuarantine.xaml
    /// </summary>
    public partial class ucQuarantine : UserControl
    {
        #region Constructor
        public ucQuarantine()
        {
            InitializeComponent();
        }
        #endregion

        #region Events
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Image img = (Image)sender;
            if (this.DataContext != null)
            {
                ItemDetailViewModel vm = (ItemDetailViewModel)this.DataContext;
                // A Tag such as "0" becomes index 0 for the view model's selection.
                vm.SelectPicture(Convert.ToInt32(img.Tag));
            }

        }

        private void Image_Drop(object sender, DragEventArgs e)
        {
            Image img = (Image)sender;
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // FileDrop data is an array of full paths, one for each dropped file or folder.
                string[] paths = (string[])e.Data.GetData(DataFormats.FileDrop);
                int ImageIndex = Convert.ToInt32(img.Tag);
                ItemDetailViewModel vm = (ItemDetailViewModel)this.DataContext;
                vm.DropPictures(ImageIndex, paths);
            }
        }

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
            // Data with no string form, such as an image, is cancelled outright.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String clipboard = (String)e.DataObject.GetData(typeof(String));
                // TryParse with default styles allows surrounding spaces and a sign. So " 42 " and
                // "-5" paste through, while "12a" or "3.5" cancel the paste.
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
