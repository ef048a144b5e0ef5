using System.Windows;
using System.Windows.Controls;
using LiftingGear_Windows.ViewModels;

namespace LiftingGear_Windows.UserControls.DailyMeetings
{
    /// <summary>
    /// Interaction logic for ucAddEditDailyMeetingsData.xaml
    /// </summary>
    public partial class ucAddEditDailyMeetingsData : UserControl
    {
        /// <summary>
        /// Only builds the XAML tree; no handlers are attached in code here.
        /// </summary>
        public ucAddEditDailyMeetingsData()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The chosen picture goes into the next free slot.
        /// </summary>
        private void btnAddPhoto_Click(object sender, RoutedEventArgs e)
        {
            var vm = (DailyMeetingsViewModel)DataContext;
            vm.SelectPicture((vm.CurrentModel.DailyMeetingPictures?.Count ?? 0) + 1);
        }
    }
}
