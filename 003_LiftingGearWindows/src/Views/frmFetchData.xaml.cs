/*
 * Code-behind for a window that, as shown, can only be closed through the title bar's close event;
 * the Loaded and button click handlers are empty.
 */
using System;
using System.Windows;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmFetchData.xaml
    /// </summary>
    public partial class frmFetchData : Window
    {
        public frmFetchData()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void ucFormTitleBar_OnCloseClick(object sender, EventArgs e)
        {
            this.Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            
        }
    }
}
