/*
 * Calibration tab for a pressure gauge item. On load it fetches all calibration statements, orders
 * them by text and writes them one per line into the statement box, but only if that box is empty
 * and the current item has no calibration.
 */
namespace LiftingGear_Windows.UserControls.PressureGuage
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    using LiftingGear_Windows.DAL;
    using LiftingGear_Windows.ViewModels.ItemInspection;

    using DORVERIX.Entities;

    /// <summary>
    /// Interaction logic for ucPressureGaugeCal.xaml
    /// </summary>
    public partial class ucPressureGaugeCal : UserControl
    {
        /// <summary>
        /// Sorted statement list, rebuilt every time the control loads.
        /// </summary>
        public List<CalibrationStatementModel> calibrationStatements { get; set; }

        public ucPressureGaugeCal()
        {
            this.InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Expects an ItemDetailViewModel with a CurrentItem as DataContext.
            ItemDetailViewModel itemDetailViewModel = this.DataContext as ItemDetailViewModel;
            this.calibrationStatements = new CalibrationStatementDAL().Get(null).OrderBy(x => x.Statement).ToList();
            // The blank-box check keeps existing text when Loaded fires more than once; two
            // statements "Y" and "X" become "X", a new line, then "Y".
            if (string.IsNullOrWhiteSpace(this.statementTxtBox.Text) && itemDetailViewModel.CurrentItem.Calibration == null)
                this.statementTxtBox.Text = string.Join
                    (System.Environment.NewLine, this.calibrationStatements.Select(x => x.Statement));
        }
    }
}
