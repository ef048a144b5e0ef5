/*
 * Bindable wrapper that holds one suspect area record, replaced through SetProperty from
 * BaseViewModel.
 */
using LiftingGear_Windows.ViewModels;
using DORVERIX.Entities;

namespace LiftingGear_Windows.DataModel
{
    public class SuspectAreaDataModel : BaseViewModel
    {
        private SuspectAreaModel _suspectarea;

        public SuspectAreaModel SuspectArea
        {
            get => _suspectarea;
            set => SetProperty(ref _suspectarea, value);
        }
    }
}
