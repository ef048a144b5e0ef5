/*
 * Code-behind for a survey item view. It sends picture clicks and dropped files to the
 * ItemDetailViewModel in its DataContext, picking the picture slot from the clicked Image's Tag.
 * It also stops keyboard entry in its date pickers.
 */
using LiftingGear_Windows.ViewModels.ItemInspection;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LiftingGear_Windows.UserControls.DerrickSurvey
{
    /// <summary>
    /// Interaction logic for ucDerrickSurveyItem.xaml
    /// </summary>
    public partial class ucDerrickSurveyItem : UserControl
    {
        public ucDerrickSurveyItem()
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
                // Tag carries the slot index. Convert.ToInt32 accepts a number or a numeric
                // string, so a Tag of "2" selects slot 2.
                vm.SelectPicture(Convert.ToInt32(img.Tag));
            }

        }

        private void Image_Drop(object sender, DragEventArgs e)
        {
            Image img = (Image)sender;
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] paths = (string[])e.Data.GetData(DataFormats.FileDrop);
                // The index identifies which Image received the drop. All dropped file paths go to
                // that slot together.
                int ImageIndex = Convert.ToInt32(img.Tag);
                ItemDetailViewModel vm = (ItemDetailViewModel)this.DataContext;
                vm.DropPictures(ImageIndex, paths);
            }
        }

        /// <summary>
        /// Handling the tunnelling PreviewKeyDown stops each key before the picker's inner text box
        /// receives it.
        /// </summary>
        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Disable keyboard input, including copy and paste
            e.Handled = true;
        }
        #endregion
    }
}
