/*
 * Code-behind for a dialog driven by a StandardTypeViewModel; it closes on cancel, on the title
 * bar's close event, or when the view model raises OnCompleted.
 */
using LiftingGear_Windows.ViewModels;
using System;
using System.Windows;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmAddUpdateStandardType.xaml
    /// </summary>
    public partial class frmAddUpdateStandardType : Window
    {
        public frmAddUpdateStandardType()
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
                // A DataContext of any other type makes this cast throw; with no DataContext,
                // OnCompleted cannot close the window.
                var Vm = (StandardTypeViewModel)this.DataContext;
                Vm.OnCompleted += Vm_OnCompleted;
            }
        }

        private void Vm_OnCompleted(object sender, System.EventArgs e)
        {
            // Invoke runs Close on the window's own dispatcher, whichever thread raised
            // OnCompleted.
            this.Dispatcher.Invoke(() => {
                this.Close();
            });
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
