using System.Windows;
using System.Windows.Controls;
using LiftingGear_Windows.ViewModels;

namespace LiftingGear_Windows.UserControls.DailyMeetings
{
    /// <summary>
    /// Interaction logic for ucDailyMeetings.xaml
    /// </summary>
    public partial class ucDailyMeetings : UserControl
    {
        private ucAddEditDailyMeetingsData form;

        /// <summary>
        /// Makes the list's view model and hands its navigation to the main window: Add and Edit
        /// open the form over the list, Back and a finished save return to it.
        /// </summary>
        public ucDailyMeetings()
        {
            InitializeComponent();
            var vm = new DailyMeetingsViewModel();
            DataContext = vm;
            var main = (MainWindow)Application.Current.MainWindow;
            vm.OnAddEditPressed += (s, e) => main.OpenContentScreen(form = new ucAddEditDailyMeetingsData { DataContext = vm });
            vm.OnBackPressed += (s, e) => main.NavigateBack();
            vm.FocusFirstError += () => DailyMeetingsViewModel.FindFirstError(form)?.Focus();
        }
    }
}
