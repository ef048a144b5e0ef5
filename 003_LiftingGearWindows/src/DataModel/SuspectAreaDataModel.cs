/*
 * Wraps one suspect area model for binding, raising a change notice when the whole model is
 * replaced.
 */
using DORVERIX.Entities;

namespace LiftingGear_Windows.DataModel
{
    public class SuspectAreaDataModel : ViewModels.BaseViewModel
    {
        private SuspectAreaModel _suspectarea;
        public SuspectAreaModel SuspectArea
        {
            get { return _suspectarea; }
            set { SetProperty(ref _suspectarea, value); }
        }
    }
}
