using LiftingGear_Windows.ViewModels;
using MaterialDesignThemes.Wpf;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmAddEditPipeDetail.xaml
    /// </summary>
    public partial class frmAddEditPipeDetail : Window
    {
        /// <summary>
        /// Both close paths only close the window; this code-behind does not read or save the pipe
        /// detail.
        /// </summary>
        public frmAddEditPipeDetail()
        {
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ucFormTitleBar_OnCloseClick(object sender, EventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                // The form is also opened for wells, with a WellViewModel; vm is then null.
                var vm = this.DataContext as PipeDetailViewModel;
            }
        }

        private void OnCompleted(object sender, EventArgs e)
        {

        }
    }
}
