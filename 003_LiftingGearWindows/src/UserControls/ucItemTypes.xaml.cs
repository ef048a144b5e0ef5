using LiftingGear_Windows.Classes;
using LiftingGear_Windows.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    public partial class ucItemTypes : UserControl
    {
        public ucItemTypes()
        {
            InitializeComponent();

            // The list makes its own view model, so MainWindow can open it (or make it again after
            // a fetch or sync) with the plain constructor; Back returns to the previous screen.
            ItemTypeViewModel vm = new ItemTypeViewModel(null);
            vm.OnBackPressed += (s, e) => ((MainWindow)Application.Current.MainWindow).NavigateBack();
            DataContext = vm;
        }

        /// <summary>
        /// Runs on every Loaded event, which can fire again after the control is re-added to the
        /// tree.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
