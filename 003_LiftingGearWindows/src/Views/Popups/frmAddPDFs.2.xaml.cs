/*
 * Lets the user pick one document or image file and enter a description, then hands the choice
 * back to the opening code through read-only properties. Picking a file sets the path and name and
 * shows the name. Add copies the description text and accepts the dialog only if a path was
 * chosen, while Cancel rejects it, so callers should read the properties after ShowDialog returns
 * true.
 */
using System.Windows;
using Microsoft.Win32;
using System.IO;

namespace LiftingGear_Windows.Views.Popups
{
    /// <summary>
    /// Interaction logic for frmAddPDFs.xaml
    /// </summary>
    public partial class frmAddPDFs : Window
    {
        public string PDFPath { get; private set; }
        public string PDFName { get; private set; }
        public string Description { get; private set; }

        public frmAddPDFs
            (
            )
        {
            InitializeComponent();
        }

        private void SelectPDFButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "PDF files (*.pdf)|*.pdf|Image files (*.jpg;*.jpeg;*.png;*.gif;*.bmp)|*.jpg;*.jpeg;*.png;*.gif;*.bmp|All files (*.*)|*.*",
                FilterIndex = 2,
                Multiselect = false
            };

            if (openFileDialog.ShowDialog() == true)
            {
                PDFPath = openFileDialog.FileName;
                PDFName = Path.GetFileName(PDFPath);
                SelectedPDFTextBlock.Text = "Selected: " + PDFName;
            }
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            Description = DescriptionTextBox.Text;

            if (string.IsNullOrEmpty(PDFPath))
            {
                MessageBox.Show("Please select a Sketch Image/PDF file before proceeding.",
                                "Error",
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning);
                return;
            }

            DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
