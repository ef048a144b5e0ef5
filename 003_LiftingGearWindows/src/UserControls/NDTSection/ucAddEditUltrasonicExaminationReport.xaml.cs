/*
 * Code-behind for the ultrasonic examination report form. Image clicks and file drops go to the
 * ItemDetailViewModel in DataContext, and the Image's Tag gives the picture slot. On load the
 * control sets the view model's CurrentCategory to UltrasonicExaminationReport, so later picture
 * actions go to that category.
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
    /// Interaction logic for ucAddEditUltrasonicExaminationReport.xaml
    /// </summary>
    public partial class ucAddEditUltrasonicExaminationReport : UserControl
    {
        public ucAddEditUltrasonicExaminationReport()
        {
            InitializeComponent();
        }
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Image currentImage = (System.Windows.Controls.Image)sender;
            if (this.DataContext != null)
            {
                ItemDetailViewModel vm = (ItemDetailViewModel)this.DataContext;
                // Convert.ToInt32 turns a Tag of "2" or 2 into slot 2.
                vm.SelectPicture(Convert.ToInt32(currentImage.Tag));
            }
        }

        private void Image_Drop(object sender, DragEventArgs e)
        {
            System.Windows.Controls.Image currentImage = (System.Windows.Controls.Image)sender;

            // Only file drops are handled, and any other dragged data is ignored.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // FileDrop data is an array of paths, which may hold several files, and the whole
                // array goes to the slot under the cursor.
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
                // With 'as', any other data context type leaves vm null, and the category is then
                // not set.
                ItemDetailViewModel vm = this.DataContext as ItemDetailViewModel;
                if (vm != null)
                {
                    vm.CurrentCategory = (int)LiftingGear_Windows.Classes.Constants.Zentanor_Inspection.ZentanorInspectionCategory.UltrasonicExaminationReport;
                }
            }
        }
        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Every key press is marked handled, so typing cannot change the date and it can only
            // be picked from the calendar.
            e.Handled = true;
        }
    }
}
