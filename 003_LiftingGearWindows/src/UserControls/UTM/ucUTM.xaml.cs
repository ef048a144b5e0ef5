using System.Linq;
using System.Windows;
using LiftingGear_Windows.DAL;
using System.Windows.Controls;
using LiftingGear_Windows.ViewModels;
using DORVERIX.Entities;
using NLog;
        
namespace LiftingGear_Windows.UserControls.UTM
{
    /// <summary>
    /// Interaction logic for ucUTM.xaml
    /// </summary>
    public partial class ucUTM : UserControl
    {
        /// <summary>
        /// The UTM screen on the UTM categories (sub category 63). The report form opens over it on
        /// OnAddEditPressed; OnBackPressed goes back, from the form to the list and from the list
        /// out of the screen. The Panels tab works on the panel view model.
        /// </summary>
        public ucUTM()
        {
            InitializeComponent();
            var categories = new Category().Get().Where(x => x.SubCategoryId == 63).ToList();
            // The title and the category filters need one category; before a fetch brings the UTM
            // category there is none.
            if (categories.Count == 0)
                categories.Add(new CategoryModel() { CategoryName = "UTM", SubCategoryId = 63 });
            var vm = new UTMReportsViewModel(categories);
            // The main window is looked up when an event comes: the list is off screen while the
            // form shows.
            vm.OnAddEditPressed += (s, e) => Main()?.OpenContentScreen(new ucAddEditUTMInspection() { DataContext = vm });
            vm.OnBackPressed += (s, e) => Main()?.NavigateBack();
            DataContext = vm;

            var panelVm = new UTMPanelViewModel();
            panelVm.OnBackPressed += (s, e) => Main()?.NavigateBack();
            ucPanels.DataContext = panelVm;
        }

        private static MainWindow Main()
        {
            return Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();
        }                                         
    }
}
