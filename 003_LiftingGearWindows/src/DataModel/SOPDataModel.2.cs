/*
 * Bindable wrapper that pairs an SOP record with an item type and an option set, each replaced
 * through SetProperty from BaseViewModel. Bindings must use the property name OptionsSet.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.ViewModels;

namespace LiftingGear_Windows.DataModel
{
    public class SOPDataModel : BaseViewModel
    {
        private SOPModel _sop;
        private OptionSet _optionSet;
        private ItemTypeModel _itemType;
        
        public OptionSet OptionsSet
        {
            get => _optionSet;
            set => SetProperty(ref _optionSet, value);
        }

        public ItemTypeModel ItemType
        {
            get => _itemType;
            set => SetProperty(ref _itemType, value);
        }
        public SOPModel SOps
        {
            get => _sop;
            set => SetProperty(ref _sop, value);
        }
    }
}
