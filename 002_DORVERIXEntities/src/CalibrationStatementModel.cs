namespace DORVERIX.Entities
{
    /// <summary>
    /// Calibration statement text offered on the calibration forms (table CalibrationStatement).
    /// </summary>
    public class CalibrationStatementModel : BaseModel
    {
        private string _statement;

        public string Statement
        {
            get { return _statement; }
            set { SetProperty(ref _statement, value); }
        }
    }
}
