/*
 * Code-behind for the inspection item detail view. It passes image clicks and file drops to
 * ItemDetailViewModel, using the image's Tag as the slot index. Unlike the container views, it
 * names vm.Photos as the picture collection on each call.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LiftingGear_Windows.UserControls.ItemInspection
{
    /// <summary>
    /// Interaction logic for ucInspectionItemDetail.xaml
    /// </summary>
    public partial class ucInspectionItemDetail : UserControl
    {
        public ucInspectionItemDetail()
        {
            InitializeComponent();
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var img = (Image)sender;

            if (this.DataContext != null)
            {
                var vm = (ViewModels.ItemInspection.ItemDetailViewModel)DataContext;
                // The overload that takes vm.Photos picks the slot from that collection.
                vm.SelectPicture(Convert.ToInt32(img.Tag), vm.Photos);
            }

        }
        
        private void Image_Drop(object sender, DragEventArgs e)
        {
            var img = (Image)sender;

            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);

                var index = Convert.ToInt32(img.Tag);
                var vm = (ViewModels.ItemInspection.ItemDetailViewModel)DataContext;
                // Dropped file paths go into vm.Photos at the slot from the image's Tag.
                vm.DropPictures(index, files, vm.Photos);
            }

        }

        private void Image_DragOver(object sender, DragEventArgs e)
        {
         
        }

        private void Image_DragLeave(object sender, DragEventArgs e)
        {
         
        }
    }
}
