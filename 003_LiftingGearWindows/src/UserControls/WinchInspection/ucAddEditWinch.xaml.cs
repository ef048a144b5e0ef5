/*
 * Host screen for adding or editing a winch inspection, bound to the ItemInspectionViewModel
 * passed in by the winch list. When the view model raises GotoChecklist, the host builds a
 * checklist view model for the item sent with the event and switches to the checklist tab. Back
 * removes that subscription before leaving, because the list passes the same view model to every
 * host it opens.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using LiftingGear_Windows.ViewModels.ItemInspection;
using Ookii.Dialogs.Wpf;
using iTextSharp.text;
using iTextSharp.text.pdf;
using DORVERIX.Entities;
using LiftingGear_Windows.ViewModels;

namespace LiftingGear_Windows.UserControls.WinchInspection
{
    /// <summary>
    /// Interaction logic for ucAddEditWinch.xaml
    /// </summary>
    public partial class ucAddEditWinch : UserControl
    {
        ItemInspectionViewModel vm;

        public ucAddEditWinch()
        {
            InitializeComponent();
            // The culture is copied from the current one, so only the short date pattern changes.
            // Assigning it to Thread.CurrentThread changes formatting for all later code on the UI
            // thread, not just this control: the third day of the fourth month becomes 03-04
            // followed by the four-digit year.
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CreateSpecificCulture(System.Globalization.CultureInfo.CurrentCulture.Name);
            ci.DateTimeFormat.ShortDatePattern = "dd-MM-yyyy";
            Thread.CurrentThread.CurrentCulture = ci;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext != null)
            {
                if (DataContext is ItemInspectionViewModel)
                {
                    vm = (ItemInspectionViewModel)DataContext;
                    // Subscribing in Loaded rather than in the constructor is needed because the
                    // DataContext is set through the object initializer after the constructor
                    // runs.
                    vm.GotoChecklist += Vm_GotoChecklist;
                }
                else
                {

                }
            }
        }

        private void Vm_GotoChecklist(object sender, EventArgs e)
        {
            if (vm != null)
            {
                // The sender is cast with as, so a sender that is not an InspectionItemModel
                // reaches the checklist view model as null.
                vm.ChecklistViewModel = new InspectionChecklistViewModel(sender as InspectionItemModel);
            }

            // The tab is selected even when vm is null, so the checklist tab opens with whatever
            // it held before.
            tabChecklist.IsSelected = true;
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Without this, the shared view model would keep calling this discarded host, and each
            // later host would add another handler.
            if (vm != null) vm.GotoChecklist -= Vm_GotoChecklist;
            ((MainWindow)Application.Current.MainWindow).NavigateBack();
        }
    }

}
