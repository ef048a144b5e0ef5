using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.DailyMeetings
{
    /// <summary>
    /// Interaction logic for ucDailyMeetings.xaml
    /// </summary>
    public partial class ucDailyMeetings : UserControl
    {
        /// <summary>
        /// Only builds the XAML tree; this class adds no code-side behaviour.
        /// </summary>
        public ucDailyMeetings()
        {
            InitializeComponent();
        }
    }
}
