/*
 * Groups an item type with its category links and a category type for binding. Only CategoryType
 * raises change notification through SetProperty; the other two are plain properties.
 */
using DORVERIX.Entities;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LiftingGear_Windows.DataModel
{
    public class ItemTypeDataModel : BaseModel
    {
        private CategoryTypeModel _categoryType;
        public ItemTypeModel ItemType { get; set; }
        public List<ItemTypeCategoryModel> Categories { get; set; }

        public CategoryTypeModel CategoryType
        {
            get => _categoryType;
            set => SetProperty(ref _categoryType, value);
        }
    }
}
