/*
 * Shows the photos of the current crane inspection item. Photos is a separate filtered copy of the
 * item's InspectionItemPictures, keeping only pictures that are graphics and not sketches, and it
 * is bound to PhotosList. Adding a photo updates both lists. Removing one goes through the view
 * model's command and then rebuilds Photos. Clicking a PDF entry opens the file with the system's
 * default application.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LiftingGear_Windows.DataModel;
using LiftingGear_Windows.ViewModels.ItemInspection;
using LiftingGear_Windows.Views.Popups;
using DORVERIX.Entities;

namespace LiftingGear_Windows.UserControls.CraneInspection
{
	public partial class ucCranePhotos : UserControl
	{
		/// <summary>
		/// When set, RefreshImagesList reads pictures from this item instead of the view model's
		/// current item.
		/// </summary>
		private ItemInspectionDataModel CurrentItem;
		public ObservableCollection<InspectionItemPicturesModel> Photos { get; set; } = new ObservableCollection<InspectionItemPicturesModel>();
		public ICommand SaveCommand2 { get; set; }
		public ucCranePhotos()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Runs on Loaded, so DataContext must already be an ItemDetailViewModel; if the item has
		/// no picture list, Photos keeps whatever it held before.
		/// </summary>
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			var tagsVM = (ItemDetailViewModel)DataContext;
			if (tagsVM.CurrentItem?.InspectionItemPictures != null)
			{
				Photos.Clear();
				foreach (var pic in tagsVM.CurrentItem.InspectionItemPictures)
				{
					if (!pic.IsSketch && pic.IsGraphic)
					{
						Photos.Add(pic);
					}
				}
			}
			// Setting ItemsSource to null and then back to Photos makes the list rebind
			// completely.
			if (PhotosList.ItemsSource != null)
			{
				PhotosList.ItemsSource = null;
			}
			PhotosList.ItemsSource = Photos;
		}

		/// <summary>
		/// Changes data only when the dialog returns true; cancelling adds nothing.
		/// </summary>
		private void AddPhotoButton_Click(object sender, RoutedEventArgs e)
		{
			var dialog = new frmAddPhotos();
			if (dialog.ShowDialog() == true)
			{
				var imagePath = dialog.ImagePath;
				var PictureName = dialog.PictureName;
				var description = dialog.DescriptionTextBox.Text;

				// IsSketch false and IsGraphic true let the new picture pass the same filter
				// RefreshImagesList uses; IsUpdated is 1.
				var np = new InspectionItemPicturesModel
				{
					PicturePath = imagePath,
					Picture = PictureName,
					Comments = description,
					IsUpdated = 1,
					IsSketch = false,
					IsGraphic = true
				};

				var vm = (ItemDetailViewModel)this.DataContext;
				// The item's picture list is created on first use, so the first added photo is not
				// lost.
				if (vm.CurrentItem.InspectionItemPictures == null)
				{
					vm.CurrentItem.InspectionItemPictures = new List<InspectionItemPicturesModel>();
				}
				vm.CurrentItem.InspectionItemPictures.Add(np);

				// Added to Photos directly, because Photos does not follow changes to the item's
				// list.
				Photos.Add(np);
			}
		}

		/// <summary>
		/// Rebuilds Photos from scratch with the graphic, non-sketch filter, taking pictures from
		/// CurrentItem when it is set and from the view model's item otherwise.
		/// </summary>
		public void RefreshImagesList()
		{
			Photos.Clear();

			if (CurrentItem is null)
			{
				var vm = (ItemDetailViewModel)DataContext;
				foreach (var pic in vm.CurrentItem.InspectionItemPictures)
				{
					if (!pic.IsSketch && pic.IsGraphic && !pic.IsSketch)
					{
						Photos.Add(pic);
					}
				}
			}
			else
			{
				foreach (var pic in CurrentItem.InspectionItemPictures)
				{
					if (!pic.IsSketch && pic.IsGraphic)
					{
						Photos.Add(pic);
					}
				}
			}
			PhotosList.ItemsSource = null;
			PhotosList.ItemsSource = Photos;
		}

		/// <summary>
		/// The delete button's Tag holds the picture id as a string; after the view model's remove
		/// command runs, Photos is rebuilt so the removed picture leaves the view.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			var button = sender as Button;
			if (button != null)
			{
				var id = button.Tag as string;
				var vm = (ItemDetailViewModel)DataContext;
				vm.RemoveCranePicCommand.Execute(id);
				RefreshImagesList();
			}
		}

		/// <summary>
		/// Passes the link text, a file path, to the shell so the associated application opens it.
		/// </summary>
		private void PdfLink_Click(object sender, RoutedEventArgs e)
		{
			if (sender is TextBlock textBlock)
			{
				var imagePath = textBlock.Text;
				System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(imagePath) { UseShellExecute = true });
			}
		}
		/// <summary>
		/// Only files with a .pdf extension, in any letter case, are opened; clicks on other photos
		/// do nothing here.
		/// </summary>
		private void Image_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (sender is Image image && image.DataContext is InspectionItemPicturesModel selectedPhoto)
			{
				// PDF ise harici açıcıya gönder
				var ext = System.IO.Path.GetExtension(selectedPhoto.PicturePath).ToLower();
				if (ext == ".pdf")
				{
					try
					{
						System.Diagnostics.Process.Start(
							new System.Diagnostics.ProcessStartInfo(selectedPhoto.PicturePath)
							{ UseShellExecute = true });
					}
					catch (Exception ex)
					{
						// If the shell cannot open the file, the error appears in a message box
						// instead of being thrown to the caller.
						MessageBox.Show("Cannot open file: " + ex.Message);
					}
				}
			}
		}
	}
}
