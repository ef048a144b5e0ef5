/*
 * Code-behind for a window whose only logic closes it, from either the cancel button or the title
 * bar's close event; the Loaded handler is empty.
 */
using System;
using System.Windows;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmAddUpdateStandards.xaml
    /// </summary>
    public partial class frmAddUpdateStandards : Window
    {
        public frmAddUpdateStandards()
        {
            InitializeComponent();
        }
        private void ucFormTitleBar_OnCloseClick(object sender, EventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
