/*
 * Code-behind for the add/edit visual inspection form. It routes clicks and file drops on picture
 * slots to an ItemDetailViewModel held in the DataContext. Each Image's Tag carries the slot index
 * that is passed on.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.ViewModels.ItemInspection;

namespace LiftingGear_Windows.UserControls.AnomalyInspection
{
    /// <summary>
    /// Interaction logic for ucAddEditVisualInspection.xaml
    /// </summary>
    public partial class ucAddEditVisualInspection : UserControl
    {
        public ucAddEditVisualInspection()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Selects the picture for the clicked slot; Convert.ToInt32 turns a Tag of "2" into 2, and
        /// a null Tag into 0.
        /// </summary>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var i = (Image)sender;
            if (this.DataContext != null)
            {
                var c = (ItemDetailViewModel)this.DataContext;
                c.SelectPicture(Convert.ToInt32(i.Tag));
            }
        }

        /// <summary>
        /// Only Explorer-style file drops are handled; other drag formats are ignored.
        /// </summary>
        private void Image_Drop(object sender, DragEventArgs e)
        {
            var i = (Image)sender;

            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // FileDrop data is an array of full paths, so several files dropped at once all
                // reach DropPictures with the same starting slot.
                var f = (string[])e.Data.GetData(DataFormats.FileDrop);
                var index = Convert.ToInt32(i.Tag);
                var c = (ItemDetailViewModel)this.DataContext;
                c.DropPictures(index, f);
            }
        }
    }
}
