/*
 * Holds one category type as a bindable entity, with Id as a separate local key beside the
 * server's CategoryTypeId.
 */
namespace DORVERIX.Entities
{
    /// <summary>
    /// Category type row (table CategoryType); CategoryTypeId is the server id.
    /// </summary>
    public class CategoryTypeModel : BaseModel
    {
        /// <summary>
        /// Id and CategoryTypeId are independent fields; setting one never updates the other.
        /// </summary>
        private int _id;
        private int _categoryTypeId;
        private string _categoryTypeName;

        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        public int CategoryTypeId
        {
            get { return _categoryTypeId; }
            set { SetProperty(ref _categoryTypeId, value); }
        }
        public string CategoryTypeName
        {
            get { return _categoryTypeName; }
            set { SetProperty(ref _categoryTypeName, value); }
        }
    }
}
