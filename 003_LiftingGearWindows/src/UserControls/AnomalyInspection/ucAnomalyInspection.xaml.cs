/*
 * Code-behind for the anomaly inspection view. It forwards picture-slot clicks and file drops to
 * the ItemDetailViewModel in its DataContext. It uses each Image's Tag as the slot index.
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
    /// Interaction logic for ucAnomalyInspection.xaml
    /// </summary>
    public partial class ucAnomalyInspection : UserControl
    {
        public ucAnomalyInspection()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Asks the view model to pick a picture for this slot; a Tag of "1" gives index 1.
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
        /// Acts only when the drag carries files; text or other formats fall through with no
        /// effect.
        /// </summary>
        private void Image_Drop(object sender, DragEventArgs e)
        {
            var i = (Image)sender;

            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Every dropped path goes to DropPictures in one call, together with the index of
                // the slot that received the drop.
                var f = (string[])e.Data.GetData(DataFormats.FileDrop);
                var index = Convert.ToInt32(i.Tag);
                var c = (ItemDetailViewModel)this.DataContext;
                c.DropPictures(index, f);
            }
        }
    }
}
