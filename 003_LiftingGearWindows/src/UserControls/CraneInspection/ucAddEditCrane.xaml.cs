/*
 * Code-behind for the crane add/edit screen, driven by an ItemInspectionViewModel it finds in
 * DataContext at load. Loading hooks the view model's checklist and save events and loads the
 * crane media rows. A save then writes those rows for the saved item, and a checklist request
 * builds a checklist view model and switches to its tab. Back unhooks both events before returning
 * to the previous screen.
 */
using LiftingGear_Windows.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.CraneInspection
{
    /// <summary>
    /// Interaction logic for ucAddEditCrane.xaml
    /// </summary>
    public partial class ucAddEditCrane : UserControl
    {
        ItemInspectionViewModel vm;
        public ucAddEditCrane()
        {
            InitializeComponent();
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            if (this.DataContext != null)
            {
                if (this.DataContext is ItemInspectionViewModel)
                {
                    vm = (ItemInspectionViewModel)this.DataContext;
                    vm.GotoChecklist += Vm_GotoChecklist;
                    // The lifting media rows of the item; they are written when the item is
                    // saved.
                    vm.DetailViewModel.LoadCraneMedias();
                    // The handler is removed before it is added, so each Loaded, which can run
                    // more than once, leaves a single save handler attached.
                    vm.DetailViewModel.OnItemSaved -= DetailViewModel_OnItemSaved;
                    vm.DetailViewModel.OnItemSaved += DetailViewModel_OnItemSaved;
                }
            }
        }

        private void Vm_GotoChecklist(object sender, EventArgs e)
        {
            if(vm!= null)
            {
                // A sender of any other type reaches the constructor as null.
                vm.ChecklistViewModel = new ViewModels.ItemInspection.InspectionChecklistViewModel(sender as DORVERIX.Entities.InspectionItemModel);
            }
            tabChecklist.IsSelected = true;
        }

        private void DetailViewModel_OnItemSaved(object sender, EventArgs e)
        {
            vm.DetailViewModel.SaveCraneMedias(sender as DORVERIX.Entities.InspectionItemModel);
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Both events are unhooked so the view model's later events no longer reach this
            // control.
            if (vm != null) vm.GotoChecklist -= Vm_GotoChecklist;
            if (vm != null) vm.DetailViewModel.OnItemSaved -= DetailViewModel_OnItemSaved;
            ((MainWindow)Application.Current.MainWindow).NavigateBack();
        }
    }
}
