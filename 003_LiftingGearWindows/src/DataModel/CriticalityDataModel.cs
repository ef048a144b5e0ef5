using DORVERIX.Entities;

namespace LiftingGear_Windows.DataModel
{
    /// <summary>
    /// One severity choice of the corrective-action form, marked when it is the chosen one.
    /// </summary>
    public class CriticalityDataModel : BaseModel
    {
        private CriticalityModel _severity;
        private bool _isSelected;

        public CriticalityModel Severity
        {
            get { return _severity; }
            set { SetProperty(ref _severity, value); }
        }
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }
    }
}
