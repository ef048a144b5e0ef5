namespace DORVERIX.Entities
{
    /// <summary>
    /// Sub-category of a category (table SubCategory), e.g. the item registers.
    /// </summary>
    public class SubCategoryModel : BaseModel
    {
        private int _id;
        private string _name;
        private int _categoryId;

        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }
        public int CategoryId
        {
            get { return _categoryId; }
            set { SetProperty(ref _categoryId, value); }
        }

        private bool _isSelected;

        /// <summary>
        /// The sub category's id under the name the UTM report rows use.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public int SubCategoryId
        {
            get { return Id; }
            set { Id = value; }
        }
        /// <summary>
        /// Ticked on a UTM report row when the report is in this sub category.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }
    }
}
