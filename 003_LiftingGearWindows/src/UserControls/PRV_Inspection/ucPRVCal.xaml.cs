/*
 * Calibration tab for a PRV item. When it loads, it reads every calibration statement, sorts them
 * and pre-fills the statement text box when the item has no calibration yet, so the user starts
 * from the standard wording.
 */
namespace LiftingGear_Windows.UserControls.PRV_Inspection
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using DAL;
    using DORVERIX.Entities;
    using ViewModels.ItemInspection;

    /// <summary>
    /// Interaction logic for ucPRVCal.xaml
    /// </summary>
    public partial class ucPRVCal : UserControl
    {
        /// <summary>
        /// Statements sorted by their text, refilled on each Loaded.
        /// </summary>
        public List<CalibrationStatementModel> calibrationStatements { get; set; }

        public ucPRVCal()
        {
            this.InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The DataContext must be an ItemDetailViewModel with a CurrentItem by the time Loaded
            // fires.
            var itemDetailViewModel = this.DataContext as ItemDetailViewModel;
            this.calibrationStatements = new CalibrationStatementDAL().Get(null).OrderBy(x => x.Statement).ToList();
            // Text is filled only when the box is blank and the item has no calibration, so stored
            // or typed text is kept if Loaded fires again; statements "B" and "A" give "A", a new
            // line, then "B".
            if (string.IsNullOrWhiteSpace(this.statementTxtBox.Text) && itemDetailViewModel.CurrentItem.Calibration == null)
                this.statementTxtBox.Text = string.Join
                    (System.Environment.NewLine, this.calibrationStatements.Select(x => x.Statement));
        }
    }
}
