/*
 * Holds a manufacturer record as properties whose setters all go through BaseModel's SetProperty,
 * passing the property's name. The constructor starts every number at 0 and every string as empty
 * rather than null. IsNew is marked JsonIgnore, so it is left out when the model is serialized
 * with Newtonsoft.Json. ManufactureLookupResult is a separate plain type that pairs an Id and
 * SyncId with a manufacturer id.
 */
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    public class ManufacturerModel:BaseModel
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
        private bool _isnew;
        /// <summary>
        /// Not serialized, so a deserialized instance always has IsNew false.
        /// </summary>
        [JsonIgnore]
        public bool IsNew
        {
            get { return _isnew; }
            set { SetProperty(ref _isnew, value, "IsNew"); }
        }
        public ManufacturerModel()
        {
            ManufactureId = 0;
            ManufactureName = "";
            ItemtypeId = 0;
            Address = "";
            Id = 0;
        }
    }
    public class ManufactureLookupResult
    {
        public int Id { get; set; }
        public string SyncId { get; set; }
        public int ManufactureId { get; set; }
    }
}
