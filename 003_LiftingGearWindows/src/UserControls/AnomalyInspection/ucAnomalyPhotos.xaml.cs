/*
 * Shows an inspection item's attached files in two bound lists, photos and sketches, and lets the
 * user add, open and remove them. Photos and SketchPhotos are display copies of the view model's
 * CurrentItem.InspectionItemPictures, split by IsSketch. Loaded and RefreshImagesList rebuild them
 * from that list. The add handlers append to both the model list and one collection, so no rebuild
 * is needed. PDF uploads are stored with IsSketch set, so they appear in the sketch list. Most
 * handlers cast DataContext directly to ItemDetailViewModel, which throws for any other type.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DORVERIX.Entities;
using System.Windows.Input;
using LiftingGear_Windows.ViewModels.ItemInspection;
using LiftingGear_Windows.Views.Popups;
using LiftingGear_Windows.DataModel;
namespace LiftingGear_Windows.UserControls.AnomalyInspection
{
    /// <summary>
    /// Interaction logic for ucAnomalyPhotos.xaml
    /// </summary>
    public partial class ucAnomalyPhotos : UserControl
    {
        /// <summary>
        /// When set, RefreshImagesList reads pictures from this item instead of the view model's
        /// current item.
        /// </summary>
        ItemInspectionDataModel CurrentItem;
        public ICommand SaveCommand2
        {
            get; set;
        }

        public ucAnomalyPhotos()
        {
            InitializeComponent();
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = (ItemDetailViewModel)this.DataContext;

            // With no current item or no picture list, both collections keep their previous
            // contents.
            if (vm.CurrentItem?.InspectionItemPictures != null)
            {
                Photos.Clear();
                SketchPhotos.Clear();
                foreach (var item in vm.CurrentItem.InspectionItemPictures)
                {
                    if (!item.IsSketch)
                    {
                        Photos.Add(item);
                    }
                    else {
                        SketchPhotos.Add(item);
                    }
                }
            }

            // Clearing ItemsSource before assigning the same collection again makes each list
            // re-read its items.
            if (PhotosList.ItemsSource != null)
            {
                PhotosList.ItemsSource = null;
            }
            PhotosList.ItemsSource = Photos;

            if (SketchesList.ItemsSource != null)
            {
                SketchesList.ItemsSource = null;
            }
            SketchesList.ItemsSource = SketchPhotos;

        }
        /// <summary>
        /// Created with the control, so they are never null when bound or added to.
        /// </summary>
        public ObservableCollection<InspectionItemPicturesModel> Photos { get; set; } = new ObservableCollection<InspectionItemPicturesModel>();
        public ObservableCollection<InspectionItemPicturesModel> SketchPhotos { get; set; } = new ObservableCollection<InspectionItemPicturesModel>();

        private void AddPhotoButton_Click(object sender, RoutedEventArgs e)
        {
            //Create an instance of the new popup
            var popup = new frmAddPhotos();
            // Nothing is added unless the dialog returns true; cancelling or closing gives false
            // or null.
            bool? result = popup.ShowDialog();
            if (result == true)
            {
                string imagePath = popup.ImagePath;
                string imageName = popup.PictureName;
                string imageDescription = popup.DescriptionTextBox.Text;
                var vm = (ItemDetailViewModel)this.DataContext;
                var newImage = new InspectionItemPicturesModel
                {
                    PicturePath = imagePath,
                    Picture = imageName,
                    Comments = imageDescription,
                    IsUpdated = 1,
                    IsSketch = false

                };
                // Creates the picture list on first use so the Add below has a target.
                if (vm.CurrentItem.InspectionItemPictures == null)
                {
                    vm.CurrentItem.InspectionItemPictures = new List<InspectionItemPicturesModel>();
                }
                // Adding to both the model list and Photos keeps them in step without a rebuild.
                vm.CurrentItem.InspectionItemPictures.Add(newImage);
                Photos.Add(newImage);


            }
        }
        /// <summary>
        /// Rebuilds both collections from scratch, so the lists also show removals made in the view
        /// model.
        /// </summary>
        public void RefreshImagesList()
        {
            Photos.Clear();
            SketchPhotos.Clear();
            if (CurrentItem == null)
            {
                var vm = (ItemDetailViewModel)this.DataContext;
                foreach (var item in vm.CurrentItem.InspectionItemPictures)
                {
                    if (!item.IsSketch)
                    {
                        Photos.Add(item);
                    }
                    else {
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
                    else {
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
            // Each remove button carries the picture path in its Tag; a sender that is not a
            // Button is ignored.
            Button button = sender as Button;
            if (button != null)
            {
                // Get the Tag property from the Button
                string picturePath = button.Tag as string;
                var vm = (ItemDetailViewModel)this.DataContext;
                vm.RemoveCranePicCommand.Execute(picturePath);
                // The command changes the view model's list, not Photos, so the collections are
                // rebuilt afterwards.
                RefreshImagesList();
            }
        }


        #region PDF
        /// <summary>
        /// Same flow as adding a photo, but the entry is flagged IsSketch, so a PDF lands in
        /// SketchPhotos and the sketch list.
        /// </summary>
        private void UploadPdfButton_Click(object sender, RoutedEventArgs e)
        {
            //Create an instance of the new popup
            var popup = new frmAddPDFs();
            bool? result = popup.ShowDialog();
            if (result == true)
            {
                string PDFpath = popup.PDFPath;
                string PDFName = popup.PDFName;
                string PDFDescription = popup.DescriptionTextBox.Text;
                var vm = (ItemDetailViewModel)this.DataContext;
                var newPDF = new InspectionItemPicturesModel
                {
                    PicturePath = PDFpath,
                    Picture = PDFName,
                    Comments = PDFDescription,
                    IsUpdated = 1,
                    IsSketch = true
                };
                if (vm.CurrentItem.InspectionItemPictures == null)
                {
                    vm.CurrentItem.InspectionItemPictures = new List<InspectionItemPicturesModel>();
                }
                vm.CurrentItem.InspectionItemPictures.Add(newPDF);
                SketchPhotos.Add(newPDF);

            }
        }
        private void PdfLink_Click(object sender, RoutedEventArgs e)
        {
            TextBlock textBlock = sender as TextBlock;
            if (textBlock != null)
            {
                string url = textBlock.Text;
                // The TextBlock's shown text is the target; UseShellExecute lets the operating
                // system open it with its associated program.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });
            }
        }

        #endregion
    }
}
