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
    /// Interaction logic for ucStandards.xaml
    /// </summary>
    public partial class ucStandards : UserControl
    {
        /// <summary>
        /// InitializeComponent also attaches UserControl_Loaded from the XAML attribute.
        /// </summary>
        public ucStandards()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised each time the control enters the visual tree, not just once.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
