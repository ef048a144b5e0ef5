using System.Windows;
using System.Windows.Controls;
using LiftingGear_Windows.DataModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ookii.Dialogs.Wpf;
using System.Windows.Threading;
using LiftingGear_Windows.ViewModels;
using System.Windows.Media.Animation;
using System.Timers;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucStandardTypes.xaml
    /// </summary>
    public partial class ucStandardTypes : UserControl
    {
        /// <summary>
        /// InitializeComponent creates btnBack and listItems and attaches the Loaded handler
        /// declared in the XAML.
        /// </summary>
        public ucStandardTypes()
        {
            InitializeComponent();
        }

        /// <summary>
        /// WPF can raise Loaded more than once, for example after the control is removed and
        /// re-added.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
