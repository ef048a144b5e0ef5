/*
 * Modal dialog for picking one sketch file, either an image or a PDF, plus a description. When
 * ShowDialog returns true the caller reads PDFPath, PDFName and Description.
 */
using Microsoft.Win32;
using System.IO;
using System.Windows;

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

        public frmAddPDFs()
        {
            InitializeComponent();
        }

        private void SelectPDFButton_Click(object sender, RoutedEventArgs e)
        {
            // FilterIndex is 1-based, so 2 preselects the image filter rather than the PDF one.
            var dlg = new OpenFileDialog()
            {
                Filter = "PDF files (*.pdf)|*.pdf|Image files (*.jpg;*.jpeg;*.png;*.gif;*.bmp)|*.jpg;*.jpeg;*.png;*.gif;*.bmp|All files (*.*)|*.*",
                FilterIndex = 2,
                Multiselect = false
            };

            if (dlg.ShowDialog() == true)
            {
                PDFPath = dlg.FileName;
                PDFName = Path.GetFileName(PDFPath);
                SelectedPDFTextBlock.Text = "Selected: " + PDFName;
            }
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            // Description is read before validation, so it holds the typed text even when the
            // dialog stays open because no file was chosen.
            Description = DescriptionTextBox.Text;

            // Choosing a file is the only requirement, and an empty description is accepted.
            if (string.IsNullOrEmpty(PDFPath))
            {
                MessageBox.Show("Please select a Sketch Image/PDF file before proceeding.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            this.DialogResult = true;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // A false DialogResult tells the caller that nothing was added, even if a file had
            // been selected.
            this.DialogResult = false;
            this.Close();
        }
    }
}
