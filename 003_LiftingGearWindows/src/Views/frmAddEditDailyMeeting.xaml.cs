/*
 * Code-behind for a WPF dialog window whose own code only closes it: Cancel and the title bar's
 * close event both call Close, and on load the DataContext, when set, is cast to
 * DailyMeetingsViewModel.
 */
using LiftingGear_Windows.ViewModels;
using MaterialDesignThemes.Wpf;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.Views
{
    /// <summary>
    /// Interaction logic for frmAddEditDailyMeeting.xaml
    /// </summary>
    public partial class frmAddEditDailyMeeting : Window
    {
        public frmAddEditDailyMeeting()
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
                // The cast is direct, so a DataContext of any other type throws
                // InvalidCastException here rather than giving null.
                var vm = (DailyMeetingsViewModel)this.DataContext;
            }
        }

        private void OnCompleted(object sender, EventArgs e)
        {

        }
    }
}
