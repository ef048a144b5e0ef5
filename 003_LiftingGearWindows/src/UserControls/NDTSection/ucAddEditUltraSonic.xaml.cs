/*
 * Code-behind for the ultrasonic entry screen, which passes user actions to the
 * ItemDetailViewModel in the DataContext. On load it sets the view model's CurrentCategory to the
 * UltraSonic category. Clicking a picture slot selects that slot's picture, and dropping files on
 * a slot hands their paths and the slot number to the view model.
 */
using LiftingGear_Windows.ViewModels.ItemInspection;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LiftingGear_Windows.UserControls.NDTSection
{
    /// <summary>
    /// Interaction logic for ucAddEditUltraSonic.xaml
    /// </summary>
    public partial class ucAddEditUltraSonic : UserControl
    {
        public ucAddEditUltraSonic()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each Image's Tag holds its picture slot, 1 to 8 in the XAML. For example, the Tag string
        /// "3" converts to slot 3.
        /// </summary>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var control = (Image)sender;
            if (this.DataContext != null)
            {
                // A direct cast, so a DataContext of any other type throws InvalidCastException
                // here.
                var vm = (ItemDetailViewModel)this.DataContext;
                vm.SelectPicture(Convert.ToInt32(control.Tag));
            }
        }

        private void Image_Drop(object sender, DragEventArgs e)
        {
            var control = (Image)sender;
            // Only file drops are handled; any other dragged data is ignored.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // FileDrop data holds one path per dropped file, and the whole array goes to the
                // view model together with the slot number.
                String[] imagePaths = (String[])e.Data.GetData(DataFormats.FileDrop);
                var index = Convert.ToInt32(control.Tag);
                var vm = (ItemDetailViewModel)this.DataContext;

                vm.DropPictures(index, imagePaths);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                // "as" leaves vm null for any other view model type, and CurrentCategory is then
                // not set.
                var vm = this.DataContext as ItemDetailViewModel;
                if (vm != null)
                {
                    vm.CurrentCategory = (int)ItemCategoryType.UltraSonic;
                }

            }
        }

        private void DatePicker_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Marking every key handled stops typing into the date box, so a date can only be
            // picked with the calendar.
            e.Handled = true;
        }

        private void ZentanorCombo_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
