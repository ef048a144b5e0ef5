using System.Windows;
using System.Windows.Controls;
using ApiManager.Models;
using ApiManager.PayLoads.RequestModel;
using ApiManager.PayLoads.ResponseModel;
using LiftingGear_Windows.Common;
using LiftingGear_Windows.DataModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ookii.Dialogs.Wpf;
using System.Windows.Threading;
using LIS.DataBase;
using LiftingGear_Windows.ViewModels;
using DORVERIX.Data;
using LiftingGear_Windows;
using LiftingGear_Windows.Common.Models;
using LiftingGear_Windows.Common.Models.InspectionModels;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucMPISItems.xaml
    /// </summary>
    public partial class ucMPISItems : UserControl
    {
        /// <summary>
        /// InitializeComponent builds the XAML tree. The loading overlay and the item list bind to
        /// IsLoading and Items from whatever DataContext the parent sets.
        /// </summary>
        public ucMPISItems()
        {
            InitializeComponent();
        }
    }
}
