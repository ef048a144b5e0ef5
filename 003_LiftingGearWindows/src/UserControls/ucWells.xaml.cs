using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using LiftingGear_Windows.ViewModels;
using Ookii.Dialogs.Wpf;
using iTextSharp.text;
using iTextSharp.text.pdf;
using DORVERIX.Entities;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucWells.xaml
    /// </summary>
    public partial class ucWells : UserControl
    {
        /// <summary>
        /// All behaviour of this view comes from its XAML markup and bindings to the view model
        /// made here.
        /// </summary>
        public ucWells()
        {
            InitializeComponent();

            // The list makes its own view model, so MainWindow can open it (or make it again after
            // a fetch or sync) with the plain constructor; Back returns to the previous screen.
            WellViewModel vm = new WellViewModel();
            vm.OnBackPressed += (s, e) => ((MainWindow)Application.Current.MainWindow).NavigateBack();
            DataContext = vm;
        }
    }
}
