/*
 * Stores one equipment type with its own RAEquipTypeId, a name and the RACategoryId that ties it
 * to an RACategoryModel row; nothing here checks that the category exists, and an unset link reads
 * 0.
 */
namespace DORVERIX.Entities
{
    /// <summary>
    /// Rope access equipment type of a category (table RAEquipType).
    /// </summary>
    public class RAEquipTypeModel : BaseModel
    {
        private int _rAEquipTypeId;
        private int _rACategoryId;
        private string _name;

        public int RAEquipTypeId
        {
            get { return _rAEquipTypeId; }
            set { SetProperty(ref _rAEquipTypeId, value); }
        }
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
