using LiftingGear_Windows.Classes;
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.ViewModels.ItemInspection;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    /// <summary>
    /// Interaction logic for ucAddEditItemInspection.xaml
    /// </summary>
    public partial class ucAddEditItemInspection : UserControl
    {
        private ItemInspectionViewModel vm;

        public ucAddEditItemInspection()
        {
            // Builds the tab layout and named child controls declared in the XAML.
            InitializeComponent();
        }

        /// <summary>
        /// The host's DataContext is the list's ItemInspectionViewModel; the detail parts work on
        /// its DetailViewModel. The tab of the list's category is shown first, and a saved item
        /// opens its checklist.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (vm != null || !(DataContext is ItemInspectionViewModel)) return;
            vm = (ItemInspectionViewModel)DataContext;
            itemsdetail.DataContext = vm.DetailViewModel;
            quarantine.DataContext = vm.DetailViewModel;
            rejected.DataContext = vm.DetailViewModel;
            vm.GotoChecklist += Vm_GotoChecklist;

            if (vm.CurrentCategory == (int)ItemCategoryType.Quarantine)
                tabQuarantine.IsSelected = true;
            else if (vm.CurrentCategory == (int)ItemCategoryType.Rejected)
                tabRejected.IsSelected = true;
            else
                tabItemDetail.IsSelected = true;
        }

        private void Vm_GotoChecklist(object sender, EventArgs e)
        {
            if (vm != null)
            {
                // The sender is the saved item, and each navigation gets a fresh checklist view
                // model.
                vm.ChecklistViewModel = new InspectionChecklistViewModel(sender as DORVERIX.Entities.InspectionItemModel);
            }
            tabChecklist.IsSelected = true;
        }

        /// <summary>
        /// Opening the Checklist tab of an item already saved shows its checklist; selection
        /// changes of the controls inside the tabs bubble here too and are ignored.
        /// </summary>
        private void tabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source != tabs || !tabChecklist.IsSelected || vm == null || vm.ChecklistViewModel != null) return;
            var item = vm.DetailViewModel?.CurrentItem;
            if (item != null && item.Id > 0)
                vm.ChecklistViewModel = new InspectionChecklistViewModel(item.CopyTo<DORVERIX.Entities.InspectionItemModel>());
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            if (vm != null) vm.GotoChecklist -= Vm_GotoChecklist;
            ((MainWindow)Application.Current.MainWindow).NavigateBack();
        }
    }
}
