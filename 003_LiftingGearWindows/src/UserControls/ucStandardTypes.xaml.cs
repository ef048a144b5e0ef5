using System.Windows;
using System.Windows.Controls;
using ApiManager.Models;
using ApiManager.PayLoads.RquestModel;
using ApiManager.PayLoads.RequestModel;
using ApiManager.PayLoads.ResponseModel;
using LiftingGear_Windows.Common;
using LiftingGear_Windows.DataModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ookii.Dialogs.Wpf;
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
