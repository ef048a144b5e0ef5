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
        /// touched. The list binds to the DataContext's Items.
        /// </summary>
        public ucPipeDetails()
        {
            InitializeComponent();
        }
    }
}
