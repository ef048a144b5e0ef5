/*
 * Lets the user pick a photo for one of four slots on a PhotosDataModel. Clicking an image sends
 * its Tag as the slot number. A thumbnail made by resizeImage at a 200 by 200 size is saved as PNG
 * beside the chosen file, and the slot's picture is loaded from the full file.
 */
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.DataModel;
using MaterialDesignThemes.Wpf;
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucInspectionItemPhotos.xaml
    /// </summary>
    public partial class ucInspectionItemPhotos : UserControl
    {
        /// <summary>
        /// Must be set before a picture is chosen, since the slots are written to it.
        /// </summary>
        public PhotosDataModel PhotosModel { get; set; }

        public ucInspectionItemPhotos()
        {
            InitializeComponent();
        }

        private void Image_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var senderControl = (Image)sender;

            // Each image's Tag holds its slot number, 1 to 4.
            SelectPicture(Convert.ToInt32(senderControl.Tag));
        }

        public void SelectPicture(int index)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "Image Only(*.jpg; *.jpeg; *.gif; *.bmp; *.png)|*.jpg; *.jpeg; *.gif; *.bmp; *.png";
            fileDialog.ShowDialog();

            // ShowDialog's result is not checked; a cancelled dialog leaves FileName empty, which
            // ends the method here.
            if (!String.IsNullOrEmpty(fileDialog.FileName))
            {
                //First Create Thumbnail
                var smallImg = CommonMethods.resizeImage(new System.Drawing.Bitmap(fileDialog.FileName), new Size(200, 200));

                // The thumbnail goes in the same folder with _thumb.png added to the name:
                // pics\hook.jpg gives pics\hook_thumb.png.
                var thumbFile = Path.Combine(Path.GetDirectoryName(fileDialog.FileName), Path.GetFileNameWithoutExtension(fileDialog.FileName) + "_thumb.png");

                smallImg.Save(thumbFile, System.Drawing.Imaging.ImageFormat.Png);

                // An index outside 1 to 4 still writes the thumbnail but changes no slot. Each
                // slot gets the full-size file, not the thumbnail.
                if (index == 1)
                {
                    PhotosModel.Pic1 = CommonMethods.GetBitmapImage(fileDialog.FileName, false);
                }
                if (index == 2)
                {
                    PhotosModel.Pic2 = CommonMethods.GetBitmapImage(fileDialog.FileName, false);
                }
                if (index == 3)
                {
                    PhotosModel.Pic3 = CommonMethods.GetBitmapImage(fileDialog.FileName, false);
                }
                if (index == 4)
                {
                    PhotosModel.Pic4 = CommonMethods.GetBitmapImage(fileDialog.FileName, false);
                }
            }
        }
    }
}
