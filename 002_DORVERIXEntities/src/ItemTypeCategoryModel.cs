/*
 * Links an item type to a category. It carries both the serialized item type id and a device-side
 * item type id that Json.NET skips. All setters go through BaseModel.SetProperty.
 */
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Link between an item type and a category (table ItemTypeCategory).
    /// </summary>
    public class ItemTypeCategoryModel : BaseModel
    {
        private int _id;
        /// <summary>
        /// Link row id as serialized; Id is the local key, and both are sent.
        /// </summary>
        private int _itemtypeCategoryId;
        private int _itemtypeId;
        /// <summary>
        /// Device-side item type id, excluded from JSON, so a deserialized link has 0 here until
        /// set locally.
        /// </summary>
        private int _localItemTypeId;
        private int _categoryId;

        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        public int ItemtypeCategoryId
        {
            get { return _itemtypeCategoryId; }
            set { SetProperty(ref _itemtypeCategoryId, value); }
        }
        public int ItemtypeId
        {
            get { return _itemtypeId; }
            set { SetProperty(ref _itemtypeId, value); }
        }
        [JsonIgnore]
        public int LocalItemTypeId
        {
            get { return _localItemTypeId; }
            set { SetProperty(ref _localItemTypeId, value); }
        }
        public int CategoryId
        {
            get { return _categoryId; }
            set { SetProperty(ref _categoryId, value); }
        }
    }
}
