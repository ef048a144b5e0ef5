/*
 * Pairs a category id with its name, each assigned through SetProperty of BaseModel;
 * RAEquipTypeModel refers back to it through its own RACategoryId.
 */
namespace DORVERIX.Entities
{
    /// <summary>
    /// Rope access equipment category (table RACategory).
    /// </summary>
    public class RACategoryModel : BaseModel
    {
        private int _rACategoryId;
        private string _name;

        public int RACategoryId
        {
            get { return _rACategoryId; }
            set { SetProperty(ref _rACategoryId, value); }
        }
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }
    }
}
