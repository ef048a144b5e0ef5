/*
 * Binds an SOP with its option set and item type; it derives from BaseViewModel rather than
 * BaseModel, and every setter goes through SetProperty, so replacing any of the three raises a
 * change notice.
 */
using DORVERIX.Entities;
using LiftingGear_Windows.ViewModels;

namespace LiftingGear_Windows.DataModel
{
    public class SOPDataModel : ViewModels.BaseViewModel
    {
        private SOPModel _sop;

        public OptionSet OptionsSet
        {
            get { return _optionSet; }
            set { SetProperty(ref _optionSet, value); }
        }

        private OptionSet _optionSet;

        public ItemTypeModel ItemType
        {
            get { return _itemType; }
            set { SetProperty(ref _itemType, value); }
        }

        private ItemTypeModel _itemType;

        public SOPModel SOps
        {
            get { return _sop; }
            set { SetProperty(ref _sop, value); }
        }
    }
}
