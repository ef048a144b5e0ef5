/*
 * Links an inspection item to an inspection unit and, optionally, to an asset inventory record,
 * with sync and audit fields. Every serialized member carries an explicit JsonProperty name, while
 * the local Id is excluded from JSON. LocalItemId, CreatedById and ModifiedById are plain
 * auto-properties that skip SetProperty.
 */
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    public class InspectionItemsUnitsModel : BaseModel
    {
        #region Private member variables

        int _id;
        int _inspectionItemsUnitsId;
        int _itemId;
        int? _inspectionUnitId;
        int? _assetInventoryId;
        string _syncId;
        string _createdBy;
        System.DateTime? _createdOn;
        string _modifiedBy;
        System.DateTime? _modifiedOn;
        #endregion

        #region Public properties

        /// <summary>
        /// Auto-property, so assigning it bypasses SetProperty, unlike the other stored values.
        /// </summary>
        [JsonProperty("LocalItemId")]
        public int LocalItemId { get; set; }
        /// <summary>
        /// Local key excluded from JSON, so a deserialized link holds 0 here.
        /// </summary>
        [JsonIgnore]
        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        [JsonProperty("InspectionItemsUnitsId")]
        public int InspectionItemsUnitsId
        {
            get { return _inspectionItemsUnitsId; }
            set { SetProperty(ref _inspectionItemsUnitsId, value); }
        }
        [JsonProperty("ItemId")]
        public int ItemId
        {
            get { return _itemId; }
            set { SetProperty(ref _itemId, value); }
        }
        /// <summary>
        /// The JSON key Inspection_UnitId differs from the property name, so payloads must use the
        /// underscored form to fill it.
        /// </summary>
        [JsonProperty("Inspection_UnitId")]
        public int? InspectionUnitId
        {
            get { return _inspectionUnitId; }
            set { SetProperty(ref _inspectionUnitId, value); }
        }
        /// <summary>
        /// Nullable like InspectionUnitId, so a link may lack either target.
        /// </summary>
        [JsonProperty("AssetInventoryId")]
        public int? AssetInventoryId
        {
            get { return _assetInventoryId; }
            set { SetProperty(ref _assetInventoryId, value); }
        }
        [JsonProperty("SyncId")]
        public string SyncId
        {
            get { return _syncId; }
            set { SetProperty(ref _syncId, value); }
        }
        [JsonProperty("CreatedBy")]
        public string CreatedBy
        {
            get { return _createdBy; }
            set { SetProperty(ref _createdBy, value); }
        }
        /// <summary>
        /// Nullable audit dates, so a missing timestamp stays null instead of DateTime.MinValue.
        /// </summary>
        [JsonProperty("CreatedOn")]
        public System.DateTime? CreatedOn
        {
            get { return _createdOn; }
            set { SetProperty(ref _createdOn, value); }
        }
        [JsonProperty("ModifiedBy")]
        public string ModifiedBy
        {
            get { return _modifiedBy; }
            set { SetProperty(ref _modifiedBy, value); }
        }
        [JsonProperty("ModifiedOn")]
        public System.DateTime? ModifiedOn
        {
            get { return _modifiedOn; }
            set { SetProperty(ref _modifiedOn, value); }
        }
        /// <summary>
        /// Separate from CreatedBy: each is serialized under its own key, and nothing here copies
        /// one to the other; the same holds for ModifiedById and ModifiedBy.
        /// </summary>
        [JsonProperty("CreatedById")]
        public string CreatedById { get; set; }
        [JsonProperty("ModifiedById")]
        public string ModifiedById { get; set; }
        #endregion

    }
}
