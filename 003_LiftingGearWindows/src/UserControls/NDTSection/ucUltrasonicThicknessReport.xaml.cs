/*
 * Code-behind for the ultrasonic thickness report form, built the same way as the examination
 * report form. Clicks and file drops on an Image are passed to the ItemDetailViewModel in
 * DataContext, and the Image's Tag is read as the integer picture slot. Loading the control sets
 * CurrentCategory to UltrasonicThicknessReport, so later picture actions go to that category.
 */
using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.ViewModels.ItemInspection;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LiftingGear_Windows.UserControls.NDTSection
{
    /// <summary>
    /// Interaction logic for ucUltrasonicThicknessReport.xaml
    /// </summary>
    public partial class ucUltraSonicThicknessReport : UserControl
    {
        public ucUltraSonicThicknessReport()
        {
            InitializeComponent();
        }
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Controls.Image currentImage = (System.Windows.Controls.Image)sender;
            if (this.DataContext != null)
            {
                ItemDetailViewModel vm = (ItemDetailViewModel)this.DataContext;
                // A Tag of "3" or 3 selects picture slot 3.
                vm.SelectPicture(Convert.ToInt32(currentImage.Tag));
            }
        }

        private void Image_Drop(object sender, DragEventArgs e)
        {
            System.Windows.Controls.Image currentImage = (System.Windows.Controls.Image)sender;

            // Data that is not a file drop is ignored.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // All dropped paths are passed on together with the slot of the Image they were
                // dropped on.
                string[] sourcePath = (string[])e.Data.GetData(DataFormats.FileDrop);
                int targetPicture = Convert.ToInt32(currentImage.Tag);
                ItemDetailViewModel vm = (ItemDetailViewModel)this.DataContext;
                vm.DropPictures(targetPicture, sourcePath);
            }
        }

        private void ZentanorCombo_Loaded(object sender, RoutedEventArgs e)
        {
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                // The category is only set when the data context really is an ItemDetailViewModel.
                ItemDetailViewModel vm = this.DataContext as ItemDetailViewModel;
                if (vm != null)
                {
                    vm.CurrentCategory = (int)LiftingGear_Windows.Classes.Constants.Zentanor_Inspection.ZentanorInspectionCategory.UltrasonicThicknessReport;
                }
            }
        }
        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Key presses are swallowed, so the date must be chosen with the picker.
            e.Handled = true;
        }
    }
}
