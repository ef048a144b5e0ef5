/*
 * WPF user control that builds its visual tree from the paired XAML; the data grid and combo box
 * handlers below use the standard WPF event signatures so the markup can attach them.
 */
using MaterialDesignThemes.Wpf;
using System;
using System.Windows;
using System.Windows.Controls;
using LiftingGear_Windows.Classes;


namespace LiftingGear_Windows.UserControls.DailyMeetings
{
    /// <summary>
    /// Interaction logic for ucIRATAHours.xaml
    /// </summary>
    public partial class ucIRATAHours : System.Windows.Controls.UserControl
    {
        #region ATTRIBUTES
        #endregion ATTRIBUTES

        #region INITIALISATIONS
        public ucIRATAHours()
        {
            // This must run first: it loads the XAML and creates the named elements, which are
            // null until this call.
            InitializeComponent();
        }
        #endregion INITIALISATIONS


        #region CONTROLLES
        private void dataGridItems_CurrentCellChanged(object sender, EventArgs e)
        {
        }
        private void ZentanorCombo_Loaded(object sender, RoutedEventArgs e)
        {
        }



        #endregion CONTROLLES
    }
}
