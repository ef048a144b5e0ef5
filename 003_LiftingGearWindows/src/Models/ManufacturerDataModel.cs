using DORVERIX.Entities;
namespace LiftingGear_Windows.Models
{
    /// <summary>
    /// Bindable manufacturer record; each setter raises a change notification under the property's
    /// own name through SetProperty.
    /// </summary>
    public class ManufacturerDataModel:BaseModel
    {
        private int _manufactureid;
        public int ManufactureId
        {
            get { return _manufactureid; }
            set { SetProperty(ref _manufactureid, value, "ManufactureId"); }
        }
        private string _manufacturename;
        public string ManufactureName
        {
            get { return _manufacturename; }
            set { SetProperty(ref _manufacturename, value, "ManufactureName"); }
        }

        private int _itemtypeid;
        public int ItemtypeId
        {
            get { return _itemtypeid; }
            set { SetProperty(ref _itemtypeid, value, "ItemtypeId"); }
        }
        private string _address;
        public string Address
        {
            get { return _address; }
            set { SetProperty(ref _address, value, "Address"); }
        }
        private int _id;
        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value, "Id"); }
        }
        /// <summary>
        /// Strings start as empty rather than null, so bound text fields never receive null from a
        /// new instance.
        /// </summary>
        public ManufacturerDataModel()
        {
            ManufactureId = 0;
            ManufactureName = "";
            ItemtypeId = 0;
            Address = "";
            Id = 0;
        }
    }
    /// <summary>
    /// Maps a local Id and SyncId to a ManufactureId.
    /// </summary>
    public class ManufactureLookupResult
    {
        public int Id { get; set; }
        public string SyncId { get; set; }
        public int ManufactureId { get; set; }
    }
}
