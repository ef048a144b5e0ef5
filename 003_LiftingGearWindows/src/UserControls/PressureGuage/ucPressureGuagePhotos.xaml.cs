/*
 * Code-behind for a pressure gauge item's pictures panel. It splits the current item's
 * InspectionItemPictures into ordinary photos and sketch entries, kept in two observable
 * collections shown by PhotosList and SketchesList. Both are rebuilt when the data context becomes
 * an ItemDetailViewModel and after a deletion. The add-photo and upload-PDF handlers append a new
 * entry, marked IsUpdated 1, both to the item's picture list and straight to the matching
 * collection, and PDFs are stored as sketch entries. Deletion goes through the view model's
 * RemoveAnomalyPicCommand, and clicking a PDF link opens its path through the shell.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DORVERIX.Entities;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.ViewModels.ItemInspection;

namespace LiftingGear_Windows.UserControls.PressureGuage
{
    /// <summary>
    /// Interaction logic for ucPressureGuagePhotos.xaml
    /// </summary>
    public partial class ucPressureGuagePhotos : UserControl
    {

        /// <summary>
        /// Current Item 
        /// </summary>
        ItemInspectionDataModel CurrentItem;

        /// <summary>
        /// Gets or sets the save command
        /// </summary>
        public ICommand SaveCommand2 { get; set; }

        /// <summary>
        /// Gets or sets the photos of the item
        /// </summary>
        public ObservableCollection<InspectionItemPicturesModel> Photos { get; set; } = new ObservableCollection<InspectionItemPicturesModel>();

        /// <summary>
        /// Holds every picture whose IsSketch is true, including PDFs added through
        /// UploadPdfButton_Click.
        /// </summary>
        public ObservableCollection<InspectionItemPicturesModel> SketchPhotos { get; set; } = new ObservableCollection<InspectionItemPicturesModel>();

        /// <summary>
        /// CTor
        /// </summary>
        public ucPressureGuagePhotos()
        {
            InitializeComponent();
            // The lists are first filled when a DataContext arrives, not at construction.
            DataContextChanged += ucPressureGuagePhotos_DataContextChanged;
        }

        private void ucPressureGuagePhotos_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other data context, null included, leaves both lists exactly as they were.
            if (!(DataContext is ItemDetailViewModel viewModel)) return;

            // Clear and populate the observable collections. Both lists are emptied before they
            // are refilled, also for an item with no picture list, so switching items never
            // carries pictures over from the previous item.
            Photos.Clear();
            SketchPhotos.Clear();
            if (viewModel.CurrentItem?.InspectionItemPictures != null)
            {
                foreach (var item in viewModel.CurrentItem.InspectionItemPictures)
                {
                    // Each picture lands in exactly one list: IsSketch false goes to Photos, true
                    // goes to SketchPhotos.
                    if (!item.IsSketch)
                        Photos.Add(item);
                    else
                        SketchPhotos.Add(item); // Populate SketchPhotos
                }
            }

            // Refresh the ItemsControl sources
            PhotosList.ItemsSource = null;
            // Setting null and then reassigning makes the list regenerate its items from the same
            // collection instance.
            PhotosList.ItemsSource = Photos;

            SketchesList.ItemsSource = null;
            SketchesList.ItemsSource = SketchPhotos;
        }



        private void AddPhotoButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Views.Popups.frmAddPhotos();
            if (dialog.ShowDialog() == true)
            {
                string imagePath = dialog.ImagePath;
                string imageName = dialog.PictureName;
                // The description is read from the dialog's text box after the dialog has closed
                // with a true result.
                string description = dialog.DescriptionTextBox.Text;

                var viewModel = (ItemDetailViewModel)DataContext;

                var newPhoto = new InspectionItemPicturesModel
                {
                    PicturePath = imagePath,
                    Picture = imageName,
                    Comments = description,
                    IsUpdated = 1,
                    IsSketch = false
                };


                // With a null DataContext, the photo is still displayed through Photos but is not
                // recorded on any item.
                if (viewModel != null)
                {
                    // The list is created on first use, so an item with no pictures can still take
                    // its first one.
                    if (viewModel.CurrentItem.InspectionItemPictures == null)
                    {
                        viewModel.CurrentItem.InspectionItemPictures = new System.Collections.Generic.List<InspectionItemPicturesModel>();
                    }
                    viewModel.CurrentItem.InspectionItemPictures.Add(newPhoto);
                }

                // Appended directly rather than rebuilding the lists, so the view and the item's
                // list stay in step.
                Photos.Add(newPhoto);
            }
        }

        public void RefreshImagesList()
        {
            Photos.Clear();
            SketchPhotos.Clear();
            // The CurrentItem field takes precedence when set; otherwise the pictures come from
            // the view model's current item, which must be non-null with a non-null picture list.
            if (CurrentItem == null)
            {
                var viewModel = (ItemDetailViewModel)DataContext;
                foreach (var item in viewModel.CurrentItem.InspectionItemPictures)
                {
                    if (!item.IsSketch)
                    {
                        Photos.Add(item);
                    }
                    else
                    {
                        SketchPhotos.Add(item);
                    }
                }
            }
            else
            {
                foreach (var item in CurrentItem.InspectionItemPictures)
                {
                    if (!item.IsSketch)
                    {
                        Photos.Add(item);
                    }
                    else
                    {
                        SketchPhotos.Add(item);
                    }
                }
            }

            PhotosList.ItemsSource = null;
            PhotosList.ItemsSource = Photos;

            SketchesList.ItemsSource = null;
            SketchesList.ItemsSource = SketchPhotos;

        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var item = sender as Button;
            if (item != null)
            {
                // The button's Tag carries a string that identifies the picture, and it is passed
                // unchanged to the command.
                var itemtoDelete = item.Tag as string;
                var viewModel = (ItemDetailViewModel)DataContext;
                viewModel.RemoveAnomalyPicCommand.Execute(itemtoDelete);
                // Rebuilt from the item's picture list afterwards, so the display reflects
                // whatever the command removed.
                RefreshImagesList();
            }

        }

        private void UploadPdfButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Views.Popups.frmAddPDFs();
            if (dialog.ShowDialog() == true)
            {
                string pdfPath = dialog.PDFPath;
                string pdfName = dialog.PDFName;
                string description = dialog.DescriptionTextBox.Text;

                var viewModel = (ItemDetailViewModel)DataContext;

                var newPdf = new InspectionItemPicturesModel
                {
                    PicturePath = pdfPath,
                    Picture = pdfName,
                    Comments = description,
                    IsUpdated = 1,
                    IsSketch = true
                };

                // Created on first use, as in the photo handler.
                if (viewModel.CurrentItem.InspectionItemPictures == null)
                {
                    viewModel.CurrentItem.InspectionItemPictures = new System.Collections.Generic.List<InspectionItemPicturesModel>();
                }
                viewModel.CurrentItem.InspectionItemPictures.Add(newPdf);
                // Goes into SketchPhotos because IsSketch is true, the same place a rebuild would
                // put it.
                SketchPhotos.Add(newPdf);
            }
        }

        private void PdfLink_Click(object sender, RoutedEventArgs e)
        {
            var textBlock = sender as TextBlock;
            if (textBlock != null)
            {
                var pdfPath = textBlock.Text;
                // The TextBlock's displayed text serves as the path, and UseShellExecute lets
                // Windows open it with the program associated with the file type.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(pdfPath) { UseShellExecute = true });
            }
        }
    }
}
