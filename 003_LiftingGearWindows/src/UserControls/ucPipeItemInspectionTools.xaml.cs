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
    /// Interaction logic for ucPipeItemInspectionTools.xaml
    /// </summary>
    public partial class ucPipeItemInspectionTools : UserControl
    {
        /// <summary>
        /// InitializeComponent creates btnBack and listItems from the XAML, and those fields are
        /// null until it runs. The list shows the view model's ItemsCollection.
        /// </summary>
        public ucPipeItemInspectionTools()
        {
            InitializeComponent();

            // The list makes its own view model, so MainWindow can open it (or make it again after
            // a fetch or sync) with the plain constructor; Back returns to the previous screen.
            PipeItemInspectionToolViewModel vm = new PipeItemInspectionToolViewModel();
            vm.OnBackPressed += (s, e) => ((MainWindow)Application.Current.MainWindow).NavigateBack();
            DataContext = vm;
        }
    }
}
