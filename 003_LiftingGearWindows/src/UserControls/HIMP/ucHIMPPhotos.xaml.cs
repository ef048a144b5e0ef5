/*
 * Code-behind for the photo and document tab of an inspection item, bound to an
 * ItemDetailViewModel. It keeps two observable lists filled from the item's InspectionItemPictures
 * and split by IsSketch: Photos holds entries not flagged as sketches, and SketchPhotos holds
 * flagged ones, which is also where uploaded PDFs go. Adding photos or a PDF appends a new entry,
 * marked IsUpdated = 1, to both the item's list and the matching observable list. Removal runs the
 * view model's command and then rebuilds both lists from the item. Load and refresh also reset
 * PhotosList's ItemsSource so the list redraws.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using DORVERIX.Entities;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.ViewModels.ItemInspection;
using LiftingGear_Windows.Views.Popups;

namespace LiftingGear_Windows.UserControls.HIMP
{
    /// <summary>
    /// Interaction logic for ucHIMPPhotos.xaml
    /// </summary>
    public partial class ucHIMPPhotos : UserControl
    {
        /// <summary>
        /// When set, RefreshImagesList reads pictures from this item instead of from the
        /// DataContext's current item.
        /// </summary>
        ItemInspectionDataModel CurrentItem;
        public ICommand SaveCommand2 { get; set; }
        /// <summary>
        /// The source of PhotosList. It holds the same picture objects as the item's list, not
        /// copies.
        /// </summary>
        public ObservableCollection<DORVERIX.Entities.InspectionItemPicturesModel> Photos { get; set; } = new ObservableCollection<DORVERIX.Entities.InspectionItemPicturesModel>();

        /// <summary>
        /// Entries whose IsSketch is true, including PDFs added by UploadPdfButton_Click.
        /// </summary>
        public ObservableCollection<DORVERIX.Entities.InspectionItemPicturesModel> SketchPhotos { get; set; } = new ObservableCollection<DORVERIX.Entities.InspectionItemPicturesModel>();




        public ucHIMPPhotos()
        {
            InitializeComponent();
        }    
  
        private void AddPhotoButton_Click(object sender, RoutedEventArgs e)
        {
           
            try
            {
                frmAddPhotos dialog = new frmAddPhotos();

                // Show dialog and check if user clicked OK
                bool? result = dialog.ShowDialog();

                // A false or null result, meaning the dialog was cancelled or closed, adds
                // nothing.
                if (result == true)
                {
                    // Get the selected image data
                    var imagesData = dialog.GetSelectedImagesData();
                    // Warn the user if no images were selected
                    if (imagesData == null || imagesData.Count == 0)
                    {
                        MessageBox.Show("No images were selected.", "No Images", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                     
                    // Get the current Item view model to update it
                    ItemDetailViewModel itemDetailVM = (ItemDetailViewModel)this.DataContext;
                    // Process each selected image
                    if (itemDetailVM.CurrentItem.InspectionItemPictures == null)
                    {
                        // The item may have no picture list yet, so one is created for the new
                        // entries.
                        itemDetailVM.CurrentItem.InspectionItemPictures = new List<InspectionItemPicturesModel>();
                    }

                    // and add image to the list of pictures
                    int addedCount = 0;
                    // Each image is handled on its own. One with an empty path or name, or one
                    // that throws, is skipped with a debug message, and the rest are still added.
                    foreach (var imageData in imagesData)
                    {
                        try
                        {
                            // Skip invalid entries
                            if (string.IsNullOrEmpty(imageData.ImagePath) || string.IsNullOrEmpty(imageData.PictureName))
                            {
                                System.Diagnostics.Debug.WriteLine($"Skipping invalid image data: {imageData.PictureName}");
                                continue;
                            }

                            // Create picture Model
                            var newPicture = new InspectionItemPicturesModel
                            {
                                PicturePath = imageData.ImagePath,
                                Picture = imageData.PictureName,
                                Comments = imageData.Description ?? imageData.PictureName,
                                IsUpdated = 1,
                                IsSketch = false
                            };

                            // The entry goes into the item's list and into Photos, so the view
                            // shows it at once. Comments falls back to the picture name when the
                            // dialog gave no description.
                            itemDetailVM.CurrentItem.InspectionItemPictures.Add(newPicture);
                            Photos.Add(newPicture);
                            addedCount++;
                        }
                        catch (Exception ex)
                        {
                            System.Diagnostics.Debug.WriteLine($"Error adding image {imageData.PictureName}: {ex.Message}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from the dialog or from casting the DataContext end here. Per-image
                // errors are caught inside the loop and do not reach this catch.
                MessageBox.Show("Error opening image dialog: " + ex.Message, "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // Public so it can be called from other methods
        public void RefreshImagesList()
        {
            // Clear the lists
            Photos.Clear();
            SketchPhotos.Clear();

            // CurrentItem, when set, takes priority over the DataContext item. Either way, entries
            // whose IsSketch is anything but true go to Photos.
            if (CurrentItem == null)
            {
                ItemDetailViewModel itemDetailVM = (ItemDetailViewModel)this.DataContext;
                foreach (var item in itemDetailVM.CurrentItem.InspectionItemPictures)
                {
                    if (item.IsSketch != true)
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
                    if (item.IsSketch != true)
                    {
                        Photos.Add(item);
                    }
                    else
                    {
                        SketchPhotos.Add(item);
                    }
                }
            }
             
            // Force UI refresh
            PhotosList.ItemsSource = null;
            // Clearing ItemsSource and setting it again forces PhotosList to rebind, even though
            // Photos is the same collection instance.
            PhotosList.ItemsSource = Photos;
            
        }
           
        /// <summary>
        /// The clicked button's Tag, a string or null, is the parameter given to
        /// RemoveAnomalyPicCommand. Both lists are then rebuilt from the item so the removal shows.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        { 
            var btn = sender as Button;
            if (btn != null)
            {
                string slotTag = btn.Tag as string;

                var itemDetailVM = (ItemDetailViewModel)this.DataContext;

                itemDetailVM.RemoveAnomalyPicCommand.Execute(slotTag);
                RefreshImagesList();
            }          
        }

        private void UploadPdfButton_Click(object sender, RoutedEventArgs e)
        {
            frmAddPDFs dialog = new frmAddPDFs();
            bool? result = dialog.ShowDialog();

            // Cancelling the dialog adds nothing.
            if (result == true)
            {
                string PDFFilePath = dialog.PDFPath;
                string fileName = dialog.PDFName;
                string description = dialog.DescriptionTextBox.Text;

                // Process your data
                var itemDetailVM = (ItemDetailViewModel)this.DataContext;

                // and add the document to the list of pictures
                InspectionItemPicturesModel newPicture = new InspectionItemPicturesModel
                {
                    PicturePath = PDFFilePath,
                    Picture = fileName,
                    Comments = description,
                    IsUpdated = 1,
                    IsSketch = true
                };

                if (itemDetailVM.CurrentItem.InspectionItemPictures == null)
                {
                    itemDetailVM.CurrentItem.InspectionItemPictures = new List<InspectionItemPicturesModel>();
                }
                // The PDF joins the same picture list as photos, but with IsSketch true, so it
                // appears in SketchPhotos and not in Photos.
                itemDetailVM.CurrentItem.InspectionItemPictures.Add(newPicture);
                SketchPhotos.Add(newPicture);

            }
        }

        private void PdfLink_Click(object sender, RoutedEventArgs e)
        {
            var textBlock = sender as TextBlock;
            if (textBlock != null)
            {
                var url = textBlock.Text; // assuming URL or file path is display text
                // UseShellExecute lets the associated program or browser open the text. An error
                // here is not caught, so it propagates from the click.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });
            }
        }

        /// <summary>
        /// This runs on every Loaded event and rebuilds the lists from the current item each time.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var itemDetailVM = (ItemDetailViewModel)this.DataContext;

           
            // Load data from ViewModel
            if (itemDetailVM.CurrentItem?.InspectionItemPictures != null)
            {
                // Both lists are cleared and refilled only when a picture list exists; otherwise
                // they keep what they held before.
                Photos.Clear(); // Clear existing items
                SketchPhotos.Clear();

                
                foreach (var item in itemDetailVM.CurrentItem.InspectionItemPictures)
                {
                    if (item.IsSketch != true)
                    {
                        Photos.Add(item);
                    }
                    else
                    {
                        SketchPhotos.Add(item);
                    }
                }
            }
            // Force UI refresh
            if (PhotosList.ItemsSource != null)
            {
                // This is the same rebind as in RefreshImagesList. Here it runs even when no
                // pictures were loaded, so PhotosList points at a Photos list that may be empty.
                PhotosList.ItemsSource = null;
            }
            PhotosList.ItemsSource = Photos;
        }

        
    }
}
