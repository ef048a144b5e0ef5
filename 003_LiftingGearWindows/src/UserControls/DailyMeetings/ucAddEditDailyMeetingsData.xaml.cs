using System.Windows;
using System.Windows.Controls;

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
    }
}
