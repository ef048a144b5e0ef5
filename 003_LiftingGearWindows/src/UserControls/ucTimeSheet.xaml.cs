using LiftingGear_Windows.Classes;
using LiftingGear_Windows.Models;
using LiftingGear_Windows.UserControls.TimeSheet;
using LiftingGear_Windows.ViewModels;

using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
	/// Interaction logic for ucTimeSheet.xaml
	/// </summary>
	public partial class ucTimeSheet : UserControl
    {
        /// <summary>
        /// The list and the form share one TimeSheetViewModel: the form opens over the list on
        /// OnAddEditPressed, and OnBackPressed goes back one screen.
        /// </summary>
        public ucTimeSheet()
        {
            this.InitializeComponent();
            var vm = new TimeSheetViewModel();
            vm.OnAddEditPressed += (s, e) => (Application.Current.MainWindow as MainWindow)?.OpenContentScreen(new ucAddEditTimeSheet() { DataContext = vm });
            vm.OnBackPressed += (s, e) => (Application.Current.MainWindow as MainWindow)?.NavigateBack();
            DataContext = vm;
        }

    }
}
