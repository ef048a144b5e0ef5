/*
 * Code-behind for the view that adds or edits lifting equipment. On construction it switches the
 * UI thread's culture to a copy whose short date pattern is day-month-year. On Loaded it keeps the
 * DataContext as an ItemInspectionViewModel and subscribes to its GotoChecklist event. That event
 * builds a checklist view model from the sender and selects the checklist tab, and the Back button
 * unsubscribes before navigating back.
 */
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
    /// Interaction logic for ucAddEditLiftingEquipment.xaml
    /// </summary>
    public partial class ucAddEditLiftingEquipment : UserControl
    {
        /// <summary>
        /// Stays null until Loaded finds an ItemInspectionViewModel DataContext, so the handlers
        /// below check it before use.
        /// </summary>
        ItemInspectionViewModel vm;

        public ucAddEditLiftingEquipment()
        {
            InitializeComponent();
            // CreateSpecificCulture gives a new, writable culture, because the current culture
            // itself may be read-only.
            CultureInfo ci = CultureInfo.CreateSpecificCulture(CultureInfo.CurrentCulture.Name);
            ci.DateTimeFormat.ShortDatePattern = "dd-MM-yyyy";
            // This applies to the whole thread, so every later date format and parse on it uses
            // dd-MM-yyyy, not just this control.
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
                }
            }
        }

        private void Vm_GotoChecklist(object sender, EventArgs e)
        {
            if (vm != null)
            {
                // The sender is read as the inspection item; the `as` cast passes null when it is
                // another type.
                vm.ChecklistViewModel = new InspectionChecklistViewModel(sender as DORVERIX.Entities.InspectionItemModel);
            }
            tabChecklist.IsSelected = true;
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Unsubscribing keeps the view model from calling back into this control after it
            // leaves the screen.
            if (vm != null) vm.GotoChecklist -= Vm_GotoChecklist;
            ((MainWindow)Application.Current.MainWindow).NavigateBack();
        }
    }
}
