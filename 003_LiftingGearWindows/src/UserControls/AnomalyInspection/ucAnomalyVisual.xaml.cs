/*
 * Hosts the anomaly visual inspection tabs and switches to the checklist tab when its view model
 * raises GotoChecklist.
 */
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.ViewModels.ItemInspection;
using LiftingGear_Windows.Views.Popups;
using DORVERIX.Entities;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.AnomalyInspection
{
    /// <summary>
    /// Interaction logic for ucAnomalyVisual.xaml
    /// </summary>
    public partial class ucAnomalyVisual : UserControl
    {
        ItemInspectionViewModel vm;
        public ucAnomalyVisual()
        {

            InitializeComponent();

        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                if (this.DataContext is ItemInspectionViewModel)
                {
                    vm = this.DataContext as ItemInspectionViewModel;

                    // Attached only when DataContext is an ItemInspectionViewModel; btnBack_Click
                    // detaches it again.
                    vm.GotoChecklist += Vm_GotoChecklist;
                }
            }
        }
        void Vm_GotoChecklist(object sender, EventArgs e)
        {
            // The sender is taken as the inspection item; if it is of another type, the
            // constructor receives null. The tab switches even when no view model is held.
            if (vm != null)
                vm.ChecklistViewModel = new InspectionChecklistViewModel(sender as InspectionItemModel);

            tabChecklist.IsSelected = true;
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Detaching first keeps the view model from calling into this control after the user
            // has left it.
            if (vm != null) vm.GotoChecklist -= Vm_GotoChecklist;
            ((MainWindow)Application.Current.MainWindow).NavigateBack();
        }
    }
}
