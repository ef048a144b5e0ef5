using System.Windows;
using System.Windows.Controls;
using LiftingGear_Windows.DataModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Threading;
using LiftingGear_Windows.ViewModels;
using System.Windows.Media.Animation;
using System.Timers;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucPipeDetails.xaml
    /// </summary>
    public partial class ucPipeDetails : UserControl
    {
        /// <summary>
        /// InitializeComponent must run before any named element such as btnBack or listItems is
        /// touched. The list binds to the view model's ItemsCollection.
        /// </summary>
        public ucPipeDetails()
        {
            InitializeComponent();

            // The list makes its own view model, so MainWindow can open it (or make it again after
            // a fetch or sync) with the plain constructor; Back returns to the previous screen.
            PipeDetailViewModel vm = new PipeDetailViewModel();
            vm.OnBackPressed += (s, e) => ((MainWindow)Application.Current.MainWindow).NavigateBack();
            DataContext = vm;
        }
    }
}
