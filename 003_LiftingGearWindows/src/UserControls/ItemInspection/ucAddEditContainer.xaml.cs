/*
 * Hosts container editing on top of an ItemInspectionViewModel. The constructor sets the thread's
 * short date pattern. On load the control hooks the view model's checklist request and the detail
 * model's save event, then loads the container equipment. A save writes the equipment rows for the
 * saved item, and a checklist request builds a new checklist model and switches to its tab. The
 * back button unhooks both handlers before navigating away.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.ViewModels.ItemInspection;
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.ItemInspection
{
    /// <summary>
    /// Interaction logic for ucAddEditContainer.xaml
    /// </summary>
    public partial class ucAddEditContainer : UserControl
    {
        /// <summary>
        /// Set only in UserControl_Loaded, when DataContext is an ItemInspectionViewModel; null
        /// until then.
        /// </summary>
        private ItemInspectionViewModel vm;
        
        public ucAddEditContainer()
        {
            InitializeComponent();
            // The culture is copied from the current one, and only its short date pattern changes
            // to day-month-year (for example 07-03-2024). Assigning it to the current thread
            // changes date formatting for every control on this thread, not just this view.
            var ci = CultureInfo.CreateSpecificCulture(CultureInfo.CurrentCulture.Name);
            ci.DateTimeFormat.ShortDatePattern = "dd-MM-yyyy";
            Thread.CurrentThread.CurrentCulture = ci;

        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                if (this.DataContext is ItemInspectionViewModel)
                {
                    vm = (ItemInspectionViewModel)this.DataContext;
                    vm.GotoChecklist += Vm_GotoChecklist;
                    // The equipment grid shows the item's stored rows; they are written when the
                    // item is saved.
                    vm.DetailViewModel.LoadContainerEquipment();
                    // Removing before adding keeps a single subscription if Loaded fires again,
                    // for example when the control is shown a second time; otherwise each save
                    // would write the equipment twice.
                    vm.DetailViewModel.OnItemSaved -= DetailViewModel_OnItemSaved;
                    vm.DetailViewModel.OnItemSaved += DetailViewModel_OnItemSaved;
                }
            }
        }

        private void Vm_GotoChecklist(object sender, EventArgs e)
        {
            if (vm != null)
            {
                // The sender is the item to inspect. Each request builds a new checklist model,
                // which replaces any previous one.
                vm.ChecklistViewModel = new InspectionChecklistViewModel(sender as DORVERIX.Entities.InspectionItemModel);
            }
            tabChecklist.IsSelected = true;
        }

        private void DetailViewModel_OnItemSaved(object sender, EventArgs e)
        {
            // The saved item arrives as the sender, so the equipment rows are written against that
            // item.
            vm.DetailViewModel.SaveContainerEquipment(sender as DORVERIX.Entities.InspectionItemModel);
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Unhooking both handlers stops this control from reacting to the view models after
            // leaving, and stops the handlers from keeping it reachable.
            if (vm != null) vm.GotoChecklist -= Vm_GotoChecklist;
            if (vm != null) vm.DetailViewModel.OnItemSaved -= DetailViewModel_OnItemSaved;
            ((MainWindow)Application.Current.MainWindow).NavigateBack();
        }
    }
}
