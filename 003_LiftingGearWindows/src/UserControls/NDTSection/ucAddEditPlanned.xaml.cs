/*
 * Code-behind for a screen that reacts to the ItemInspectionViewModel in its DataContext. On load
 * it keeps that view model and listens for its GotoChecklist event, which builds a checklist view
 * model for the item sent and switches to the checklist tab. The back button drops that
 * subscription before returning to the previous screen through the main window.
 */
using LiftingGear_Windows.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.NDTSection
{
    /// <summary>
    /// Interaction logic for ucAddEditPlanned.xaml
    /// </summary>
    public partial class ucAddEditPlanned : UserControl
    {
        /// <summary>
        /// Set only in UserControl_Loaded; it stays null when the DataContext is not an
        /// ItemInspectionViewModel, and both handlers check for that.
        /// </summary>
        ItemInspectionViewModel vm = null;
        public ucAddEditPlanned()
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
                }
            }
        }

        private void Vm_GotoChecklist(object sender, EventArgs e)
        {
            if(vm != null)
            {
                // The event's sender is the item to check; "as" gives null when the sender is not
                // an InspectionItemModel, and that null goes to the new checklist view model.
                vm.ChecklistViewModel = new ViewModels.ItemInspection.InspectionChecklistViewModel(((sender) as DORVERIX.Entities.InspectionItemModel));
            }
            // Runs even when vm is null, so the tab still switches, with no new checklist.
            tabChecklist.IsSelected = true;
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first stops the view model from calling this control's handler once
            // the screen has been left.
            if (vm != null) vm.GotoChecklist -= Vm_GotoChecklist;
            ((MainWindow)Application.Current.MainWindow).NavigateBack();
        }
    }
}
