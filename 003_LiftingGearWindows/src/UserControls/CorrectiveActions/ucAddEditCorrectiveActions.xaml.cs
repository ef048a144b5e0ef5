/*
 * Code-behind for the add/edit corrective action form. It passes picture-slot clicks and file
 * drops to the CorrectiveActionsViewModel in its DataContext. Each Image's Tag supplies the slot
 * number, so the XAML must set a Tag that converts to an integer.
 */
using LiftingGear_Windows.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LiftingGear_Windows.UserControls.CorrectiveActions
{
    /// <summary>
    /// Interaction logic for ucAddEditCorrectiveActions.xaml
    /// </summary>
    public partial class ucAddEditCorrectiveActions : UserControl
    {
        public ucAddEditCorrectiveActions()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Skipped when no DataContext is set yet; otherwise selects the picture for the slot, e.g.
        /// Tag "0" gives slot 0.
        /// </summary>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var i = (Image)sender;
            if (this.DataContext != null)
            {
                var c = (CorrectiveActionsViewModel)this.DataContext;
                c.SelectPicture(Convert.ToInt32(i.Tag));
            }
        }

        /// <summary>
        /// Only file drops are handled, and all dropped paths go to one DropPictures call for the
        /// target slot.
        /// </summary>
        private void Image_Drop(object sender, DragEventArgs e)
        {
            var i = (Image)sender;

            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                var f = (string[])e.Data.GetData(DataFormats.FileDrop);
                var index = Convert.ToInt32(i.Tag);
                var c = (CorrectiveActionsViewModel)this.DataContext;
                c.DropPictures(index, f);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
