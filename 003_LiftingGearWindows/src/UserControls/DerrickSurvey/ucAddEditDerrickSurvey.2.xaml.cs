/*
 * Sets up the add/edit inspection view: it fixes a day-month-year short date pattern on the UI
 * thread, then takes its ItemInspectionViewModel from DataContext once loaded. When the view model
 * raises GotoChecklist, it builds a checklist view model for the item and switches to the
 * checklist tab.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.ViewModels;
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.DerrickSurvey
{
    /// <summary>
    /// Interaction logic for ucAddEditDerrickSurvey.xaml
    /// </summary>
    public partial class ucAddEditDerrickSurvey : UserControl
    {
        public ucAddEditDerrickSurvey()
        {
            InitializeComponent();

            // The current culture is copied so that only the short date pattern differs. Every
            // other culture setting stays as it was for later formatting and parsing on this
            // thread.
            CultureInfo ci = CultureInfo.CreateSpecificCulture(CultureInfo.CurrentCulture.Name);
            ci.DateTimeFormat.ShortDatePattern = "dd-MM-yyyy";
            Thread.CurrentThread.CurrentCulture = ci;
        }

        /// <summary>
        /// Stays null until Loaded runs with a DataContext set.
        /// </summary>
        ItemInspectionViewModel vm;

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                vm = (ItemInspectionViewModel)this.DataContext;
                vm.GotoChecklist += Vm_GotoChecklist;
            }
        }

        private void Vm_GotoChecklist(object sender, EventArgs e)
        {
            if (vm != null)
            {
                // If the event sender is not an InspectionItemModel, `as` yields null and that
                // null is passed on. The tab below is selected even when vm is null.
                vm.ChecklistViewModel = new ViewModels.ItemInspection.InspectionChecklistViewModel(sender as InspectionItemModel);
            }
            tabChecklist.IsSelected = true;
        }
    }
}
