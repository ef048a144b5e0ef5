using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;



using LiftingGear_Windows.ViewModels;

using NLog;


namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucCorrectiveActions.xaml
    /// </summary>
    public partial class ucCorrectiveActions : UserControl
    {
        /// <summary>
        /// gridLoading spans both rows, so when visible it overlays the header buttons and the item
        /// list alike.
        /// </summary>
        public ucCorrectiveActions()
        {
            InitializeComponent();
            vm = new CorrectiveActionsViewModel();
            vm.OnAddEditPressed += Vm_OnAddEditPressed;
            vm.OnSaved += Vm_OnSaved;
            vm.OnBackPressed += Vm_OnBackPressed;
            vm.LoadData();
            DataContext = vm;
        }

        private CorrectiveActionsViewModel vm;

        /// <summary>
        /// The form in its popup while it is open; Back there closes it, Back on the list goes
        /// back in the main window.
        /// </summary>
        private Views.Popups.frmAddEditCorrectiveAction form;

        private void Vm_OnAddEditPressed(object sender, System.EventArgs e)
        {
            form = new Views.Popups.frmAddEditCorrectiveAction { DataContext = vm, Owner = Window.GetWindow(this) };
            form.ShowDialog();
            form = null;
        }

        /// <summary>
        /// The view model has already reloaded the list; the main window's sync counters now
        /// include the new action.
        /// </summary>
        private void Vm_OnSaved(object sender, System.EventArgs e)
        {
            form?.Close();
            (Window.GetWindow(this) as MainWindow)?.RefreshSyncInfo();
        }

        private void Vm_OnBackPressed(object sender, System.EventArgs e)
        {
            if (form != null)
                form.Close();
            else
                (Window.GetWindow(this) as MainWindow)?.NavigateBack();
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
        
        }
 


    }
}
