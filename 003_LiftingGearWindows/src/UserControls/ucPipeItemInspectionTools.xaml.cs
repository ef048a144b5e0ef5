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
        /// null until it runs. The list shows Items from the inherited DataContext.
        /// </summary>
        public ucPipeItemInspectionTools()
        {
            InitializeComponent();
        }
    }
}
