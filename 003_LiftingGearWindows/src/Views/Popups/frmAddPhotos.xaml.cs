/*
 * Modal dialog for choosing one PNG or JPEG picture and describing it. Selecting a file shows a
 * preview and pre-fills the description with the file name, selected so that typing replaces it.
 * Add requires a file, stores the description and makes ShowDialog return true.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace LiftingGear_Windows.Views.Popups
{
    /// <summary>
    /// Interaction logic for frmAddPhotos.xaml
    /// </summary>
    public partial class frmAddPhotos : Window
    {
        public string ImagePath { get; set; }
        public string PictureName { get; set; }
        public string Description { get; set; }

        public frmAddPhotos()
        {
            InitializeComponent();
        }

        private void SelectImageButton_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog();
            dlg.Filter = "Image files (*.png;*.jpeg;*.jpg)|*.png;*.jpeg;*.jpg";
            if (dlg.ShowDialog() == true)
            {
                ImagePath = dlg.FileName;
                PictureName = Path.GetFileName(ImagePath);
                // The preview is loaded from a URI built from the full local path of the chosen
                // file.
                SelectedImage.Source = new BitmapImage(new Uri(ImagePath));
                DescriptionTextBox.Text = PictureName;
                DescriptionTextBox.Focus();
                DescriptionTextBox.SelectAll();
            }
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(ImagePath))
            {
                MessageBox.Show("Please add a picture before continuing.", "Missing Image", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Description is stored only once a picture exists, unlike ImagePath and PictureName,
            // which are set as soon as a file is selected.
            Description = DescriptionTextBox.Text;
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// The image chosen in the dialog, as a list (one entry, or none when nothing was chosen).
        /// </summary>
        public System.Collections.Generic.List<frmAddPhotos> GetSelectedImagesData()
        {
            var images = new System.Collections.Generic.List<frmAddPhotos>();
            if (!string.IsNullOrEmpty(ImagePath))
                images.Add(this);
            return images;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false, so the caller
            // treats this as no picture added.
            this.Close();
        }
    }
}
