/*
 * Carries one piece of equipment linked to a job through JobNo, and every setter passes the new
 * value to SetProperty of BaseModel. Only JobEquipmentsId is left out of JSON; all other fields,
 * including DeliveryDate as plain text, are exchanged as they stand. Unset ints read 0 and unset
 * strings read null.
 */
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Equipment assigned to a job (table JobEquipements).
    /// </summary>
    public class JobEquipementModel : BaseModel
    {
        private int _jobEquipmentsId;
        private int _equipmentId;
        private int _jobNo;
        private int _assetInventoryId;
        private string _assetName;
        private string _personalName;
        private string _deliveryDate;
        private string _serialNumber;
        private string _category;
        private string _description;
        private string _modifiedBy;

        /// <summary>
        /// JobEquipmentsId is excluded from JSON in both directions, so it is only ever set by code
        /// and an instance built from a payload holds 0 here.
        /// </summary>
        [JsonIgnore]
        public int JobEquipmentsId
        {
            get { return _jobEquipmentsId; }
            set { SetProperty(ref _jobEquipmentsId, value); }
        }
        public int EquipmentId
        {
            get { return _equipmentId; }
            set { SetProperty(ref _equipmentId, value); }
        }
        /// <summary>
        /// JobNo is an int like JobModel.JobNo, not the text JobNumber of that class.
        /// </summary>
        public int JobNo
        {
            get { return _jobNo; }
            set { SetProperty(ref _jobNo, value); }
        }
        public int AssetInventoryId
        {
            get { return _assetInventoryId; }
            set { SetProperty(ref _assetInventoryId, value); }
        }
        public string AssetName
        {
            get { return _assetName; }
            set { SetProperty(ref _assetName, value); }
        }
        public string PersonalName
        {
            get { return _personalName; }
            set { SetProperty(ref _personalName, value); }
        }
        /// <summary>
        /// DeliveryDate is a string, so no date parsing or format check happens here; whatever text
        /// arrives is stored and sent back unchanged.
        /// </summary>
        public string DeliveryDate
        {
            get { return _deliveryDate; }
            set { SetProperty(ref _deliveryDate, value); }
        }
        public string SerialNumber
        {
            get { return _serialNumber; }
            set { SetProperty(ref _serialNumber, value); }
        }
        public string Category
        {
            get { return _category; }
            set { SetProperty(ref _category, value); }
        }
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }
        public string ModifiedBy
        {
            get { return _modifiedBy; }
            set { SetProperty(ref _modifiedBy, value); }
        }
    }
}
