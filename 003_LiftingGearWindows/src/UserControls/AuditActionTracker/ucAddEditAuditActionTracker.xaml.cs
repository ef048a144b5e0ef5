/*
 * Add/edit form for audit action tracker entries. ucAuditActions opens it with its own
 * CorrectiveActionsViewModel as DataContext, so picture clicks and drops here change the same view
 * model the list uses.
 */
using LiftingGear_Windows.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LiftingGear_Windows.UserControls.AuditActionTracker
{
    /// <summary>
    /// Interaction logic for ucAddEditAuditActionTracker.xaml
    /// </summary>
    public partial class ucAddEditAuditActionTracker : UserControl
    {
        public ucAddEditAuditActionTracker()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Picks a picture for the slot given by the Image's Tag; a null Tag becomes slot 0.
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
        /// Dropped files are passed as paths to DropPictures along with the receiving slot's index;
        /// other drag data is ignored.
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
    }
}
