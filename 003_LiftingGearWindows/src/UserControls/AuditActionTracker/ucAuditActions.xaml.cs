using LiftingGear_Windows.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.AuditActionTracker
{
    /// <summary>
    /// Interaction logic for ucAuditActions.xaml
    /// </summary>
    public partial class ucAuditActions : UserControl
    {
        /// <summary>
        /// The list and its form bind to one CorrectiveActionsViewModel limited to the audit
        /// category types; the form opens over the list in the main window, and Back, or a save,
        /// goes back from it.
        /// </summary>
        public ucAuditActions()
        {
            InitializeComponent();
            vm = new CorrectiveActionsViewModel { AuditCategoryTypes = new ItemTypeViewModel().CategoryTypeListForAudit };
            vm.OnAddEditPressed += (s, e) => (Application.Current.MainWindow as MainWindow)?.OpenContentScreen(new ucAddEditAuditActionTracker { DataContext = vm });
            vm.OnBackPressed += (s, e) => (Application.Current.MainWindow as MainWindow)?.NavigateBack();
            vm.OnSaved += Vm_OnSaved;
            vm.LoadData();
            DataContext = vm;
        }

        private CorrectiveActionsViewModel vm;

        /// <summary>
        /// The list is already reloaded; going back shows it, and the sync counters include the
        /// saved action.
        /// </summary>
        private void Vm_OnSaved(object sender, System.EventArgs e)
        {
            var main = Application.Current.MainWindow as MainWindow;
            main?.NavigateBack();
            main?.RefreshSyncInfo();
        }
    }
}
