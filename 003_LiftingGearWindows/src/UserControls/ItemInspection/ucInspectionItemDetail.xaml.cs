/*
 * Passes picture actions on an item detail form to ItemDetailViewModel. Each image's Tag holds its
 * picture slot index: a click selects that slot, and dropping files on the image hands their paths
 * to that slot.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LiftingGear_Windows.ViewModels.ItemInspection;

namespace LiftingGear_Windows.UserControls.ItemInspection
{
    /// <summary>
    /// Interaction logic for ucInspectionItemDetail.xaml
    /// </summary>
    public partial class ucInspectionItemDetail : UserControl
    {
        #region Constructor
        public ucInspectionItemDetail()
        {
            InitializeComponent();
        }
        #endregion

        #region Image Events
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Image img = (Image)sender;
            if (this.DataContext != null)
            {
                ItemDetailViewModel vm = (ItemDetailViewModel)this.DataContext;
                // Convert.ToInt32 turns a null Tag into 0 and a numeric string such as "2" into 2;
                // a non-numeric Tag throws FormatException.
                vm.SelectPicture(Convert.ToInt32(img.Tag));
            }
        }

        private void Image_Drop(object sender, DragEventArgs e)
        {
            Image img = (Image)sender;
            // Only file drops are handled, and any other dragged data is ignored.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] pictures = (string[])e.Data.GetData(DataFormats.FileDrop);
                int index = Convert.ToInt32(img.Tag);
                ItemDetailViewModel vm = (ItemDetailViewModel)this.DataContext;
                // All dropped paths are passed together with the slot index of the image they were
                // dropped on.
                vm.DropPictures(index, pictures);
            }
        }
        #endregion
    }
}
