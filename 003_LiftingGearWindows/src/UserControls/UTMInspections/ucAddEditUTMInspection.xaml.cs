/*
 * Code-behind for the UTM inspection editor that hooks the view's GotoChecklist event once it is
 * loaded.
 */
using LiftingGear_Windows.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.UTMInspections
{
    /// <summary>
    /// Interaction logic for ucAddEditUTMInspection.xaml
    /// </summary>
    public partial class ucAddEditUTMInspection : UserControl
    {
        UTMInspectionViewModel vm;

        public ucAddEditUTMInspection()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext != null)
            {
                // Subscribing only when the DataContext is a UTMInspectionViewModel leaves a null
                // or different DataContext with no subscription and no error.
                if (DataContext is UTMInspectionViewModel)
                {
                    vm = (UTMInspectionViewModel)DataContext;
                    vm.GotoChecklist += Vm_GotoChecklist;
                }
                else
                {

                }
            }
        }

        private void Vm_GotoChecklist(object sender, EventArgs e)
        {
        }
    }
}
