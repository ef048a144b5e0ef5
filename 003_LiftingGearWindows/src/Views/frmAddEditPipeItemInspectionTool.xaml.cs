/*
 * Code-behind for a WPF dialog window whose own code only closes it: Cancel and the title bar's
 * close event both call Close, and on load a set DataContext is cast to
 * PipeItemInspectionToolViewModel.
 */
using LiftingGear_Windows.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmAddEditPipeItemInspectionTool.xaml
    /// </summary>
    public partial class frmAddEditPipeItemInspectionTool : Window
    {
        public frmAddEditPipeItemInspectionTool()
        {
            InitializeComponent();
        }

        private void ucFormTitleBar_OnCloseClick(object sender, EventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                // A direct cast, so a DataContext of any other type throws InvalidCastException
                // here.
                var vm = (PipeItemInspectionToolViewModel)this.DataContext;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
