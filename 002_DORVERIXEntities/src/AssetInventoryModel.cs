/*
 * Holds one asset inventory row, either an individual asset item or a kit box header, as a
 * bindable model whose stored properties all route writes through the inherited SetProperty. Most
 * values, including quantities and dates, are kept as text; only the ids, job number and flags are
 * typed. Json.NET writes the two audit user fields under Id-suffixed names and leaves out the
 * UI-only flags and the derived GroupLabel and DisplayName. GroupLabel and DisplayName are
 * computed on each read from IsKitBoxHeader, KitBoxId, KitBoxName, AssetName and SerialNumber, so
 * setting those inputs is what changes how a row is grouped and labelled.
 */
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    public class AssetInventoryModel : BaseModel
    {
        #region Private member variables

        /// <summary>
        /// Row identity; AssetInventoryId is a separate key, and nothing in this class keeps the
        /// two in step.
        /// </summary>
        int _id;
        int _assetInventoryId;
        string _description;
        string _typesofAsset;
        string _assetName;
        string _category;
        string _brand;
        string _useFor;
        string _serialNumber;
        /// <summary>
        /// Dates are held as strings, so their format is whatever the source supplied; this class
        /// does no parsing or validation of them.
        /// </summary>
        string _purchaseDate;
        string _deliveryDate;
        string _condition;
        /// <summary>
        /// Quantity and reorder values are strings too, so any arithmetic or comparison on them
        /// needs parsing by the caller.
        /// </summary>
        string _unitQty;
        string _totalQtyOrder;
        string _qtyDistributed;
        string _currentQtyStock;
        string _stockLocation;
        string _reOrder;
        string _itemReOrderQty;
        string _remarks;
        string _createdBy;
        string _createdOn;
        string _modifiedBy;
        string _modifiedOn;
        /// <summary>
        /// Nullable links; for GroupLabel, a null KitBoxId and a KitBoxId of 0 both mean the row is
        /// not in a kit box.
        /// </summary>
        int? _storePersonnelId;
        int? _kitBoxId;
        string _assetNo;
        string _batchAndCertNo;
        string _manufactureDate;
        string _manufacturerName;
        /// <summary>
        /// Client-side flags whose properties carry JsonIgnore, so none of them reaches or comes
        /// from JSON.
        /// </summary>
        bool _isNew;
        string _userId;
        string _sNo;
        string _kitBoxName;
        int? _raCategoryId;
        int? _raEquipTypeId;
        /// <summary>
        /// Non-nullable, so an unset job number reads as 0 rather than null.
        /// </summary>
        int _jobNo;
        /// <summary>
        /// Equipment calibration details, all stored as free text with no units or ranges enforced
        /// here.
        /// </summary>
        string _equipment;
        string _type;
        string _angle;
        string _frequency;
        string _dac;
        string _sensitivity;
        string _crystal;
        string _calRange;
        bool _isKitBoxHeader;
        bool _isSelectedForGrid;
        string _probeType;
        string _probeTypeSN;
        #endregion

        #region Public properties

        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        public int AssetInventoryId
        {
            get { return _assetInventoryId; }
            set { SetProperty(ref _assetInventoryId, value); }
        }
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }
        public string TypesofAsset
        {
            get { return _typesofAsset; }
            set { SetProperty(ref _typesofAsset, value); }
        }
        public string AssetName
        {
            get { return _assetName; }
            set { SetProperty(ref _assetName, value); }
        }
        public string Category
        {
            get { return _category; }
            set { SetProperty(ref _category, value); }
        }
        public string Brand
        {
            get { return _brand; }
            set { SetProperty(ref _brand, value); }
        }
        public string UseFor
        {
            get { return _useFor; }
            set { SetProperty(ref _useFor, value); }
        }
        public string SerialNumber
        {
            get { return _serialNumber; }
            set { SetProperty(ref _serialNumber, value); }
        }
        public string PurchaseDate
        {
            get { return _purchaseDate; }
            set { SetProperty(ref _purchaseDate, value); }
        }
        public string DeliveryDate
        {
            get { return _deliveryDate; }
            set { SetProperty(ref _deliveryDate, value); }
        }
        public string Condition
        {
            get { return _condition; }
            set { SetProperty(ref _condition, value); }
        }
        public string UnitQty
        {
            get { return _unitQty; }
            set { SetProperty(ref _unitQty, value); }
        }
        public string TotalQtyOrder
        {
            get { return _totalQtyOrder; }
            set { SetProperty(ref _totalQtyOrder, value); }
        }
        public string QtyDistributed
        {
            get { return _qtyDistributed; }
            set { SetProperty(ref _qtyDistributed, value); }
        }
        public string CurrentQtyStock
        {
            get { return _currentQtyStock; }
            set { SetProperty(ref _currentQtyStock, value); }
        }
        public string StockLocation
        {
            get { return _stockLocation; }
            set { SetProperty(ref _stockLocation, value); }
        }
        public string ReOrder
        {
            get { return _reOrder; }
            set { SetProperty(ref _reOrder, value); }
        }
        public string ItemReOrderQty
        {
            get { return _itemReOrderQty; }
            set { SetProperty(ref _itemReOrderQty, value); }
        }
        public string Remarks
        {
            get { return _remarks; }
            set { SetProperty(ref _remarks, value); }
        }
        /// <summary>
        /// Serialized and deserialized under the key CreatedById, so JSON carrying a CreatedBy key
        /// does not fill this property.
        /// </summary>
        [JsonProperty("CreatedById")]
        public string CreatedBy
        {
            get { return _createdBy; }
            set { SetProperty(ref _createdBy, value); }
        }
        public string CreatedOn
        {
            get { return _createdOn; }
            set { SetProperty(ref _createdOn, value); }
        }
        /// <summary>
        /// Same renaming as CreatedBy: the JSON key is ModifiedById.
        /// </summary>
        [JsonProperty("ModifiedById")]
        public string ModifiedBy
        {
            get { return _modifiedBy; }
            set { SetProperty(ref _modifiedBy, value); }
        }
        public string ModifiedOn
        {
            get { return _modifiedOn; }
            set { SetProperty(ref _modifiedOn, value); }
        }
        public int? StorePersonnelId
        {
            get { return _storePersonnelId; }
            set { SetProperty(ref _storePersonnelId, value); }
        }
        public int? KitBoxId
        {
            get { return _kitBoxId; }
            set { SetProperty(ref _kitBoxId, value); }
        }
        public int? RACategoryId
        {
            get { return _raCategoryId; }
            set { SetProperty(ref _raCategoryId, value); }
        }
        public int? RAEquipTypeId
        {
            get { return _raEquipTypeId; }
            set { SetProperty(ref _raEquipTypeId, value); }
        }
        public string AssetNo
        {
            get { return _assetNo; }
            set { SetProperty(ref _assetNo, value); }
        }
        public string BatchAndCertNo
        {
            get { return _batchAndCertNo; }
            set { SetProperty(ref _batchAndCertNo, value); }
        }
        public string ManufactureDate
        {
            get { return _manufactureDate; }
            set { SetProperty(ref _manufactureDate, value); }
        }
        public string ManufacturerName
        {
            get { return _manufacturerName; }
            set { SetProperty(ref _manufacturerName, value); }
        }
        /// <summary>
        /// Kept out of JSON, so a deserialized instance holds false here until code sets it.
        /// </summary>
        [JsonIgnore]
        public bool IsNew
        {
            get { return _isNew; }
            set { SetProperty(ref _isNew, value); }
        }
        public string UserId
        {
            get { return _userId; }
            set { SetProperty(ref _userId, value); }
        }
        public string SNo
        {
            get { return _sNo; }
            set { SetProperty(ref _sNo, value); }
        }
        public string KitBoxName
        {
            get { return _kitBoxName; }
            set { SetProperty(ref _kitBoxName, value); }
        }

        /// <summary>
        /// Marks a row that stands for a kit box itself rather than an asset; it takes precedence
        /// in both GroupLabel and DisplayName and is not serialized.
        /// </summary>
        [JsonIgnore]
        public bool IsKitBoxHeader
        {
            get { return _isKitBoxHeader; }
            set { SetProperty(ref _isKitBoxHeader, value); }
        }

        /// <summary>
        /// Headers, and any row whose KitBoxId is above 0, fall under "Kit Boxes"; everything else
        /// falls under "Asset Items". For example, KitBoxId 3 gives "Kit Boxes", while a non-header
        /// with KitBoxId null or 0 gives "Asset Items".
        /// </summary>
        [JsonIgnore]
        public string GroupLabel => IsKitBoxHeader || (KitBoxId.HasValue && KitBoxId > 0)
            ? "Kit Boxes"
            : "Asset Items";

        /// <summary>
        /// Label chosen in priority order: header rows show the kit box name with a box icon, asset
        /// rows show the name and serial, and rows with a blank serial show the name alone.
        /// </summary>
        [JsonIgnore]
        public string DisplayName
        {
            get
            {
                // The header check runs first, so a header row ignores AssetName and SerialNumber
                // even when they are set.
                if (IsKitBoxHeader)
                    return $"📦 {KitBoxName}";

                // for asset: show name + serial
                if (!string.IsNullOrWhiteSpace(SerialNumber))
                    return $"{AssetName} - {SerialNumber}";

                // Reached when SerialNumber is null, empty or whitespace. For example, AssetName
                // "Drill" with SerialNumber " " yields "Drill", whereas SerialNumber "SN1" would
                // have given "Drill - SN1". A null AssetName returns null.
                return AssetName;
            }
        }

        /// <summary>
        /// Grid selection state, excluded from JSON like the other UI flags.
        /// </summary>
        [JsonIgnore]
        public bool IsSelectedForGrid
        {
            get => _isSelectedForGrid;
            set => SetProperty(ref _isSelectedForGrid, value);
        }
        /// <summary>
        /// Plain int with no JSON renaming, so the key is JobNo and a missing value deserializes to
        /// 0.
        /// </summary>
        public int JobNo
        {
            get { return _jobNo; }
            set { SetProperty(ref _jobNo, value); }
        }

        /// <summary>
        /// The upper-case property name is also the JSON key, because no JsonProperty renames it.
        /// </summary>
        public string EQUIPMENT
        {
            get { return _equipment; }
            set { SetProperty(ref _equipment, value); }
        }

        public string Type
        {
            get { return _type; }
            set { SetProperty(ref _type, value); }
        }

        public string Angle
        {
            get { return _angle; }
            set { SetProperty(ref _angle, value); }
        }

        public string Frequency
        {
            get { return _frequency; }
            set { SetProperty(ref _frequency, value); }
        }
        /// <summary>
        /// DAC, Sensitivity, Crystal and CalRange are plain text; nothing here checks their
        /// content.
        /// </summary>
        public string DAC
        {
            get { return _dac; }
            set { SetProperty(ref _dac, value); }
        }

        public string Sensitivity
        {
            get { return _sensitivity; }
            set { SetProperty(ref _sensitivity, value); }
        }

        public string Crystal
        {
            get { return _crystal; }
            set { SetProperty(ref _crystal, value); }
        }

        public string CalRange
        {
            get { return _calRange; }
            set { SetProperty(ref _calRange, value); }
        }

        /// <summary>
        /// Probe details of eddy current equipment; AssetInventoryDAL adds their columns.
        /// </summary>
        public string ProbeType
        {
            get { return _probeType; }
            set { SetProperty(ref _probeType, value); }
        }

        /// <summary>
        /// Serial number kept beside ProbeType; the two are stored independently, and nothing in
        /// this class ties them together.
        /// </summary>
        public string ProbeTypeSN
        {
            get { return _probeTypeSN; }
            set { SetProperty(ref _probeTypeSN, value); }
        }
        #endregion

    }
}
