/*
 * Code-behind for the container entry view, which passes picture clicks, file drops, period
 * choices and load-time defaults to the ItemDetailViewModel held in DataContext. Each image's Tag
 * is converted to an int slot index and given to SelectPicture or DropPictures. On load, an item
 * with no inspection date gets today's date, and an item with Id 0 has its next-exam selection
 * cleared.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LiftingGear_Windows.ViewModels.ItemInspection;

namespace LiftingGear_Windows.UserControls.ItemInspection
{
    /// <summary>
    /// Interaction logic for ucAddContainer.xaml
    /// </summary>
    public partial class ucAddContainer : UserControl
    {

        public ucAddContainer()
        {
            InitializeComponent();
        }

        private void Image_MouseDown(object sender,MouseButtonEventArgs e)
        {
            var img = (Image)sender;

            if(this.DataContext!=null)
            {
                var vm = (ItemDetailViewModel)DataContext;
                // Convert.ToInt32 turns the Tag into the picture slot index, so each image needs a
                // numeric Tag; a null Tag gives slot 0.
                vm.SelectPicture(Convert.ToInt32(img.Tag));
            }

        }

        private void Image_Drop(object sender, DragEventArgs e)
        {
            var img = (Image)sender;


            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // A FileDrop payload is an array of file paths, and the whole array goes to the
                // view model together with the slot that was dropped on.
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);

                var index = Convert.ToInt32(img.Tag);
                var vm = (ItemDetailViewModel)DataContext;
                vm.DropPictures(index,files);
            }

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        private void ZentanorCombo_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Marking every key as handled stops typing into the date picker, so a date can only
            // be picked from its calendar.
            e.Handled = true;
        }
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The period item's Tag holds the next-exam duration as a number.
            if (cboPeriod.SelectedItem == null) return;

            var selItem = cboPeriod.SelectedItem as System.Windows.Controls.ComboBoxItem;

            if (DataContext != null)
            {
                var context = (ItemDetailViewModel)DataContext;
                // The duration is stored only once the item has an inspection date; with no date
                // the choice is ignored.
                if (!string.IsNullOrEmpty(context.CurrentItem.InspectDate))
                    context.CurrentItem.NextExamDuration = Convert.ToInt32(selItem.Tag);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e) 
        {
            
                var context = DataContext as ItemDetailViewModel;
                if (context != null)
                {
                  if(context.CurrentItem!=null && string.IsNullOrEmpty(context.CurrentItem.InspectDate))
                      context.CurrentItem.InspectDate = DateTime.Now.ToString("dd/MMM/yyyy");

                   // Id 0 marks an item not yet saved, and index -1 leaves the next-exam list with
                   // nothing selected.
                   if(context.CurrentItem!=null &&context.CurrentItem.Id==0)
                      context.CurrentItem.NextExamSelectedIndex = -1;
                }

            }
    }
}
