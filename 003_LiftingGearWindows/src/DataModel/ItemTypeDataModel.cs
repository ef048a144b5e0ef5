/*
 * Groups an item type with its categories and a category type for binding; only CategoryType
 * raises change notification, the other two are plain properties.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace LiftingGear_Windows.DataModel
{
    public class ItemTypeDataModel : BaseModel
    {
        public ItemTypeModel ItemType { get; set; }
        public List<ItemTypeCategoryModel> Categories { get; set; }
        private CategoryTypeModel _categoryType;
        public CategoryTypeModel CategoryType
        {
            get { return _categoryType; }
            set { SetProperty(ref _categoryType, value); }
        }
    }
}
