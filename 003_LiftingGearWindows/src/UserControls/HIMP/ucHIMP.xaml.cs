/*
 * Code-behind for the HIMP host screen. On load it takes the ItemInspectionViewModel from its
 * DataContext, subscribes to that view model's GotoChecklist event and asks the detail view model
 * to load the item's file slots. Each GotoChecklist event then sets a new checklist view model on
 * the shared view model. Back removes the subscription before navigating the main window back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LiftingGear_Windows.ViewModels;
using DORVERIX.Entities;
using NLog;
using LiftingGear_Windows.ViewModels.ItemInspection;

namespace LiftingGear_Windows.UserControls.HIMP
{
    /// <summary>
    /// Interaction logic for ucHIMP.xaml
    /// </summary>
    public partial class ucHIMP : UserControl
    {
        ItemInspectionViewModel vm;
        public ucHIMP()
        {
            InitializeComponent();
            
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext != null)
            {
                if (DataContext is ItemInspectionViewModel)
                {
                    vm = DataContext as ItemInspectionViewModel;
                    vm.GotoChecklist += Vm_GotoChecklist;
                    // The files already chosen for the item's slots.
                    vm.DetailViewModel.LoadFileSlots();
                }
            }
        }

        private void Vm_GotoChecklist(object sender, EventArgs e)
        {
            if (vm != null)
            {
                // The sender is cast to the inspection item. Any other type gives null, and null
                // is what the checklist view model receives.
                vm.ChecklistViewModel = new ViewModels.ItemInspection.InspectionChecklistViewModel(sender as InspectionItemModel);
            }
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // The view model outlives this screen, so the handler is removed first; otherwise
            // later events would still reach this discarded control.
            if (vm != null) vm.GotoChecklist -= Vm_GotoChecklist;
            ((MainWindow)Application.Current.MainWindow).NavigateBack();
        }
    }
}
