/*
 * Code-behind for the UTM report add/edit form, which is shown on the UTMReportsViewModel. On load
 * it keeps that view model and subscribes to its GotoChecklist event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DORVERIX.Entities ;
using LiftingGear_Windows.ViewModels ;

namespace LiftingGear_Windows.UserControls.UTM
{
    /// <summary>
    /// Interaction logic for ucAddEditUTMInspection.xaml
    /// </summary>
    public partial class ucAddEditUTMInspection : UserControl
    {
        UTMReportsViewModel vm;
        public ucAddEditUTMInspection()
        {
            InitializeComponent();

        }
       
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A DataContext of any other type leaves vm unset and adds no subscription.
            if (DataContext != null)
            {
                if (DataContext is UTMReportsViewModel)
                {
                    vm = DataContext as UTMReportsViewModel;
                    vm.GotoChecklist += Vm_GotoChecklist;
                }
            }
        }

        private void Vm_GotoChecklist(object sender, EventArgs e)
        {
             
        }
          
     
    }
}
