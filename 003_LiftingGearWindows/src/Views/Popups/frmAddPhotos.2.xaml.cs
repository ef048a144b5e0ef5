/*
 * Lets the user choose one PNG or JPEG picture, previews it, and collects a description that the
 * opening code reads from public properties. Selecting a file fills ImagePath and PictureName,
 * shows the image and pre-fills the description box with the file name, selected so typing
 * overwrites it. Add refuses to finish until a path exists, then copies the description and
 * accepts the dialog; Cancel closes without setting DialogResult.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using LiftingGear_Windows.Properties;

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


        public frmAddPhotos
            (
            )
        {
            InitializeComponent();
        }

        private void SelectImageButton_Click(
            object sender,
            RoutedEventArgs e
            )
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Image files (*.png;*.jpeg;*.jpg)|*.png;*.jpeg;*.jpg";
            if (openFileDialog.ShowDialog() == true)
            {
                ImagePath = openFileDialog.FileName;
                PictureName = Path.GetFileName(ImagePath);
                // An absolute file path from the dialog forms a valid Uri, so the preview loads
                // straight from disk.
                SelectedImage.Source = new BitmapImage(new Uri(ImagePath));
                DescriptionTextBox.Text = PictureName;
                DescriptionTextBox.Focus();
                DescriptionTextBox.SelectAll();
            }
        }

        private void AddButton_Click(
            object sender,
            RoutedEventArgs e
            )
        {
            if (string.IsNullOrEmpty(ImagePath))
            {
                MessageBox.Show("Please add a picture before continuing.",
                                "Missing Image",
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning);
                return;
            }

            // Description is captured only here, so cancelling leaves it as it was.
            Description = DescriptionTextBox.Text;
            DialogResult = true;
            Close();
        }

        private void CancelBtn_Click(
            object sender,
            RoutedEventArgs e
            )
        {
            this.Close();
        }
    }
}
