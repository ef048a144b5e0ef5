/*
 * Holds one equipment category as a bindable entity whose setters all go through BaseModel's
 * SetProperty.
 */
namespace DORVERIX.Entities
{
    /// <summary>
    /// Equipment category row (table Category), with the sub-category it was read for.
    /// </summary>
    public class CategoryModel : BaseModel
    {
        private int _categoryId;
        private string _categoryName;
        private int _categoryTypeId;
        /// <summary>
        /// SubCategoryId is the sub-category the row was read for, not a field of the category
        /// itself; like the other ids it reads 0 until set.
        /// </summary>
        private int _subCategoryId;

        public int CategoryId
        {
            get { return _categoryId; }
            set { SetProperty(ref _categoryId, value); }
        }
        public string CategoryName
        {
            get { return _categoryName; }
            set { SetProperty(ref _categoryName, value); }
        }
        public int CategoryTypeId
        {
            get { return _categoryTypeId; }
            set { SetProperty(ref _categoryTypeId, value); }
        }
        public int SubCategoryId
        {
            get { return _subCategoryId; }
            set { SetProperty(ref _subCategoryId, value); }
        }
    }
}
