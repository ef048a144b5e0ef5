using System.Windows;
using System.Windows.Controls;
using ApiManager.Models;
using ApiManager.PayLoads.RequestModel;
using ApiManager.PayLoads.ResponseModel;
using LiftingGear_Windows.Common;
using LiftingGear_Windows.DataModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Threading;
using LiftingGear_Windows.ViewModels;
using DORVERIX.Data;
using LiftingGear_Windows.Common.Models;
using System.Windows.Media.Animation;
using System.Timers;
using LiftingGear_Windows.Common.Models.InspectionModels;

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
