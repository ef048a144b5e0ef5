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

            // The list makes its own view model, so MainWindow can open it (or make it again after
            // a fetch or sync) with the plain constructor; Back returns to the previous screen.
            StandardTypeViewModel vm = new StandardTypeViewModel();
            vm.OnBackPressed += (s, e) => ((MainWindow)Application.Current.MainWindow).NavigateBack();
            DataContext = vm;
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
