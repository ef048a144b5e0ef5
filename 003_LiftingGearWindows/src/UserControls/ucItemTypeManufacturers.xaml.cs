using LiftingGear_Windows.Classes;
using LiftingGear_Windows.ViewModels;
using MaterialDesignThemes.Wpf;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    public partial class ucItemTypeManufacturers : UserControl
    {
        /// <summary>
        /// The Back button and list are bound to the view model made here.
        /// </summary>
        public ucItemTypeManufacturers()
        {
            InitializeComponent();

            // The list makes its own view model, so MainWindow can open it (or make it again after
            // a fetch or sync) with the plain constructor; Back returns to the previous screen.
            ItemTypeManufacturerViewModel vm = new ItemTypeManufacturerViewModel();
            vm.OnBackPressed += (s, e) => ((MainWindow)Application.Current.MainWindow).NavigateBack();
            DataContext = vm;
        }
    }
}
