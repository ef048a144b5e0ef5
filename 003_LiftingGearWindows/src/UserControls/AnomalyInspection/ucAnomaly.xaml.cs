/*
 * Code-behind for the anomaly view. When it loads, it keeps a typed reference to its DataContext,
 * but only if that is an ItemInspectionViewModel.
 */
using LiftingGear_Windows.ViewModels;
using LiftingGear_Windows.ViewModels.ItemInspection;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls.AnomalyInspection
{
    /// <summary>
    /// Interaction logic for ucAnomaly.xaml
    /// </summary>
    public partial class ucAnomaly : UserControl
    {
        private ItemInspectionViewModel vm;
        public ucAnomaly()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on Loaded, so the DataContext the parent sets after construction is already in
        /// place.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                // The type test means any other DataContext leaves vm null instead of throwing.
                if (this.DataContext is ItemInspectionViewModel)
                {
                    vm = (ItemInspectionViewModel)this.DataContext;
                }
            }
        }
    }
}
