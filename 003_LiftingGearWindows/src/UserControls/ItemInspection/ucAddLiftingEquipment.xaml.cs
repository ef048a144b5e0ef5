/*
 * Code-behind for the form that adds lifting equipment. It passes clicks and file drops on picture
 * slots to the ItemDetailViewModel, naming the slot by the Image's Tag as an integer. It also
 * stops keyboard input in date pickers, and two handlers are left empty.
 */
using LiftingGear_Windows.ViewModels.ItemInspection;
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;

namespace LiftingGear_Windows.UserControls.ItemInspection
{
    /// <summary>
    /// Interaction logic for ucAddLiftingEquipment.xaml
    /// </summary>
    public partial class ucAddLiftingEquipment : UserControl
    {
        public ucAddLiftingEquipment()
        {
            InitializeComponent();
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Image p = (Image)sender;
            if (this.DataContext != null)
            {
                // A direct cast, so a DataContext of another type throws InvalidCastException
                // here.
                ItemDetailViewModel dataContext = (ItemDetailViewModel)this.DataContext;

                // The Image's Tag holds the slot index; Convert.ToInt32 turns a null Tag into 0.
                dataContext.SelectPicture(Convert.ToInt32(p.Tag));
            }
        }

        private void Image_Drop(object sender, DragEventArgs e)
        {
            Image p = (Image)sender;
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // FileDrop data is an array of the dropped files' paths, and all of them go to the
                // same slot.
                string[] strFiles = (string[])e.Data.GetData(DataFormats.FileDrop);
                int tag = Convert.ToInt32(p.Tag);
                ItemDetailViewModel dataContext = (ItemDetailViewModel)this.DataContext;
                dataContext.DropPictures(tag, strFiles);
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
            // Marking every key as handled means the date can be set only through the calendar
            // drop-down, not by typing.
            e.Handled = true;
        }
    }
}
