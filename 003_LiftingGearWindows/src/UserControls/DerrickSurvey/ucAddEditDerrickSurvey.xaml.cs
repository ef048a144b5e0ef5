/*
 * Hosts an inspection view model taken from DataContext when the control loads, and listens for
 * its GotoChecklist event to build a checklist view model for the item sent with it and switch to
 * the checklist tab. The back button detaches that listener and then asks the main window to
 * navigate back. The constructor also changes the culture of the current thread so that short
 * dates use a day-month-year pattern with dashes.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using LiftingGear_Windows.ViewModels;

namespace LiftingGear_Windows.UserControls.DerrickSurvey
{
    /// <summary>
    /// Interaction logic for ucAddEditDerrickSurvey.xaml
    /// </summary>
    public partial class ucAddEditDerrickSurvey : UserControl
    {
        #region Private Fields
        private ItemInspectionViewModel vm;
        #endregion

        #region Constructor
        public ucAddEditDerrickSurvey()
        {
            InitializeComponent();

            // The current culture is cloned so only the short date pattern changes, but it is set
            // on the whole thread, so it affects other controls on that thread as well as this
            // one.
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CreateSpecificCulture(System.Globalization.CultureInfo.CurrentCulture.Name);
            ci.DateTimeFormat.ShortDatePattern = "dd-MM-yyyy";
            System.Threading.Thread.CurrentThread.CurrentCulture = ci;
        }
        #endregion

        #region Events

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                // This is a direct cast, so a DataContext of any other type throws
                // InvalidCastException.
                vm = (ItemInspectionViewModel)this.DataContext;
                vm.GotoChecklist += Vm_GotoChecklist;
            }
        }

        private void Vm_GotoChecklist(object sender, EventArgs e)
        {
            if (vm != null)
            {
                // The event sender is taken as the inspection item; if it is some other object,
                // `as` yields null and that null is passed to the constructor.
                vm.ChecklistViewModel = new ViewModels.ItemInspection.InspectionChecklistViewModel(sender as DORVERIX.Entities.InspectionItemModel);
            }
            tabChecklist.IsSelected = true;
        }

        #endregion

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // The handler is removed before leaving so the view model stops calling back into this
            // control.
            if (vm != null) vm.GotoChecklist -= Vm_GotoChecklist;
            ((MainWindow)Application.Current.MainWindow).NavigateBack();
        }
    }
}
