using LiftingGear_Windows.Classes;
using LiftingGear_Windows.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.UserControls
{
    public partial class ucItemTypes : UserControl
    {
        public ucItemTypes()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on every Loaded event, which can fire again after the control is re-added to the
        /// tree.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
