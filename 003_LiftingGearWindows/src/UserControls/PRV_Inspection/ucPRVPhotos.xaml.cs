/*
 * Shows an inspection item's pictures in two lists: ordinary photos and sketches, where PDFs from
 * the PDF dialog are stored as sketches. When the DataContext becomes an ItemDetailViewModel, the
 * item's InspectionItemPictures are split by IsSketch into Photos and SketchPhotos, and both list
 * controls are rebound. The add handlers append each new picture model to the item's list,
 * creating that list if it is null, and also to the matching display collection. This keeps the
 * two in step without a full rebuild. Removal runs the view model's RemoveAnomalyPicCommand, and
 * RefreshImagesList then rebuilds both collections from the item.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.ViewModels.ItemInspection;
using LiftingGear_Windows.Views.Popups;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace LiftingGear_Windows.UserControls.PRV_Inspection
{
    /// <summary>
    /// Interaction logic for ucPRVPhotos.xaml
    /// </summary>
    public partial class ucPRVPhotos : UserControl
    {
        /// <summary>
        /// Photos holds pictures whose IsSketch is false and SketchPhotos those whose IsSketch is
        /// true; being observable, items added later appear in the bound lists without rebinding.
        /// </summary>
        public ObservableCollection<InspectionItemPicturesModel> Photos { get; set; } = new ObservableCollection<InspectionItemPicturesModel>();
        public ObservableCollection<InspectionItemPicturesModel> SketchPhotos { get; set; } = new ObservableCollection<InspectionItemPicturesModel>();

        /// <summary>
        /// When this is set, RefreshImagesList reads pictures from it instead of from the view
        /// model's current item.
        /// </summary>
        ItemInspectionDataModel CurrentItem;
        public ICommand SaveCommand2
        { get; set; }

        public ucPRVPhotos()
        {
            InitializeComponent();
            this.DataContextChanged += ucPressureGuagePhotos_DataContextChanged;

        }
        private void ucPressureGuagePhotos_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext is ItemDetailViewModel vm)
            {
                // The collections are emptied even when the item has no picture list, so no
                // pictures carry over from the previous item.
                Photos.Clear();
                SketchPhotos.Clear();
                if (vm.CurrentItem?.InspectionItemPictures != null)
                {
                    foreach (var item in vm.CurrentItem.InspectionItemPictures)
                    {
                        if (!item.IsSketch)
                            Photos.Add(item);
                        else
                            SketchPhotos.Add(item);
                    }
                }
                // Clearing ItemsSource before assigning the same collection instance again forces
                // the list control to rebind.
                PhotosList.ItemsSource = null;
                PhotosList.ItemsSource = Photos;
                SketchesList.ItemsSource = null;
                SketchesList.ItemsSource = SketchPhotos;
            }
        }

        private void AddPhotoButton_Click(object sender, RoutedEventArgs e)
        {
            frmAddPhotos addPhotoDialog = new frmAddPhotos();

            if (addPhotoDialog.ShowDialog() == true)
            {
                string imagePath = addPhotoDialog.ImagePath;
                string pictureName = addPhotoDialog.PictureName;
                string comments = addPhotoDialog.DescriptionTextBox.Text;
                // A direct cast gives null only when DataContext is null, which the check below
                // handles; a DataContext of any other type throws here.
                var viewModel = (ItemDetailViewModel)DataContext;
                var newPhoto = new InspectionItemPicturesModel
                {
                    PicturePath = imagePath,
                    Picture = pictureName,
                    Comments = comments,
                    IsUpdated = 1,
                    IsSketch = false,
                };
                if (viewModel != null)
                {
                    if (viewModel.CurrentItem.InspectionItemPictures == null)
                    {
                        viewModel.CurrentItem.InspectionItemPictures = new List<InspectionItemPicturesModel>();
                    }
                    // The picture goes into both the item's list and Photos, so the display
                    // matches the item without calling RefreshImagesList.
                    viewModel.CurrentItem.InspectionItemPictures.Add(newPhoto);
                }
                // This runs even without a view model, so the photo is shown but is not stored on
                // any item.
                Photos.Add(newPhoto);
            }
        }

        /// <summary>
        /// Rebuilds both display collections from scratch, splitting by IsSketch; for example, an
        /// item with three pictures, one of them a sketch, ends with two in Photos and one in
        /// SketchPhotos.
        /// </summary>
        public void RefreshImagesList()
        {
            Photos.Clear();
            SketchPhotos.Clear();
            if (CurrentItem == null)
            {
                ItemDetailViewModel vm = (ItemDetailViewModel)DataContext;
                foreach (var photo in vm.CurrentItem.InspectionItemPictures)
                {
                    if (!photo.IsSketch)
                    {
                        Photos.Add(photo);
                    }
                    else
                    {
                        SketchPhotos.Add(photo);
                    }
                }
            }
            else
            {
                foreach (var photo in CurrentItem.InspectionItemPictures)
                {
                    if (!photo.IsSketch)
                    {
                        Photos.Add(photo);
                    }
                    else
                    {
                        SketchPhotos.Add(photo);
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
            Button button = sender as Button;
            if (button != null)
            {
                // The button's Tag carries the picture name passed to the command, and the lists
                // are rebuilt afterwards so they reflect whatever the command did to the item.
                string imageName = button.Tag as string;
                ItemDetailViewModel vm = (ItemDetailViewModel)DataContext;
                vm.RemoveAnomalyPicCommand.Execute(imageName);
                RefreshImagesList();
            }
        }

        private void UploadPdfButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            frmAddPDFs addPDFDialog = new frmAddPDFs();

            if (addPDFDialog.ShowDialog() == true)
            {
                string pdfPath = addPDFDialog.PDFPath;
                string pdfName = addPDFDialog.PDFName;
                string comments = addPDFDialog.DescriptionTextBox.Text;
                var viewModel = (ItemDetailViewModel)DataContext;
                // PDFs are stored as picture models with IsSketch true, so they go to SketchPhotos
                // and the sketches list rather than Photos.
                var pdfSketch = new InspectionItemPicturesModel
                {
                    PicturePath = pdfPath,
                    Picture = pdfName,
                    Comments = comments,
                    IsUpdated = 1,
                    IsSketch = true,
                };
                if (viewModel.CurrentItem.InspectionItemPictures == null)
                {
                    viewModel.CurrentItem.InspectionItemPictures = new List<InspectionItemPicturesModel>();
                }
                viewModel.CurrentItem.InspectionItemPictures.Add(pdfSketch);
                SketchPhotos.Add(pdfSketch);
            }
        }

        private void PdfLink_Click(object sender, RoutedEventArgs e)
        {
            TextBlock textBlock = sender as TextBlock;

            if (textBlock != null)
            {
                string pdfFilePath = textBlock.Text;
                // The TextBlock's text is used as the file path, and UseShellExecute lets the
                // operating system open the file with its associated application.
                Process.Start(new ProcessStartInfo(pdfFilePath) { UseShellExecute = true });
            }
        }
    }
}
