using System.Windows;
using System.Windows.Controls;
using LiftingGear_Windows.DataModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ookii.Dialogs.Wpf;
using System.Windows.Threading;
using LiftingGear_Windows.ViewModels;
using System.Windows.Interop;
using NLog;
using System.Net.NetworkInformation;
using System.Windows.Media.Animation;
using System.Timers;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucInspectionPlanned.xaml
    /// </summary>
    public partial class ucInspectionPlanned : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML. This includes the overlay that covers both rows
        /// while the DataContext's IsLoading is true, and the item list beneath it.
        /// </summary>
        public ucInspectionPlanned()
        {
            InitializeComponent();
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            ItemCategoryList.Back();
        }

        /// <summary>
        /// Add and Edit open the planned inspection host, with its detail and checklist tabs.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            ItemCategoryList.OpenHost(DataContext, null, new NDTSection.ucAddEditPlanned());
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            ItemCategoryList.OpenHost(DataContext, ItemCategoryList.RowOf(sender), new NDTSection.ucAddEditPlanned());
        }
    }
}
