/*
 * Combines a standard with its standard type and item type for binding; each setter uses
 * SetProperty, so the view learns when one is replaced, though this class relays no changes made
 * inside them.
 */
using DORVERIX.Entities;

namespace LiftingGear_Windows.DataModel
{
    public class StandardDataModel : BaseModel
    {
        private StandardModel _standard;

        public StandardModel Standard
        {
            get { return _standard; }
            set { SetProperty(ref _standard, value); }
        }

        private StandardTypeModel _standardType;
        public StandardTypeModel StandardType
        {
            get { return _standardType; }
            set { SetProperty(ref _standardType, value); }
        }

        private ItemTypeModel _itemType;
        public ItemTypeModel ItemType
        {
            get { return _itemType; }
            set { SetProperty(ref _itemType, value); }
        }
    }
}
