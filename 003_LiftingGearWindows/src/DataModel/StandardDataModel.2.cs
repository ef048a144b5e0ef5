/*
 * Bindable grouping of a standard, its standard type and an item type. Each setter calls
 * SetProperty from BaseModel when the object is replaced; changes made inside those objects are
 * seen only if the objects notify on their own.
 */
using DORVERIX.Entities;

namespace LiftingGear_Windows.DataModel
{
    public class StandardDataModel : BaseModel
    {
        private StandardModel _standard;
        private StandardTypeModel _standardType;
        private ItemTypeModel _itemType;

        public StandardModel Standard
        {
            get => _standard;
            set
            {
                SetProperty(ref _standard, value);
            }
        }

        public StandardTypeModel StandardType
        {
            get => _standardType;
            set
            {
                SetProperty(ref _standardType, value);
            }
        }

        public ItemTypeModel ItemType
        {
            get => _itemType;
            set
            {
                SetProperty(ref _itemType, value);
            }
        }
    }
}
