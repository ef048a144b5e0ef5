/*
 * Represents one inspected item as a flat bindable record, with every setter routed through
 * BaseModel.SetProperty. Nearly all identifying, load, certificate, date, result and test-method
 * values are plain strings, and the class stores them exactly as given, with no parsing or
 * validation. Json.NET serializes every property except the two local lookup ids. The audit user
 * fields are renamed on the wire, and the audit dates are non-nullable. Foreign keys to unit,
 * manufacturer and standard are nullable, while the other ids fall back to 0 when unset.
 */
using System;
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Inspected item (table ItemMaster); Id is the local key, ItemId the server id.
    /// </summary>
    public class InspectionItemModel : BaseModel
    {
        /// <summary>
        /// Local row key. It has no [JsonIgnore], so unlike the local keys of the picture and
        /// location models it is written into JSON alongside ItemId.
        /// </summary>
        private int _id;
        private int _itemId;
        /// <summary>
        /// Numeric item type as it is serialized; LocalItemTypeId holds the device-side
        /// counterpart.
        /// </summary>
        private int _itemType;
        private int _subCategoryId;
        /// <summary>
        /// Serial number is free text; nothing here enforces uniqueness or a format, and an empty
        /// string or null passes through unchanged.
        /// </summary>
        private string _serialNo;
        private string _description;
        private string _assetID;
        private string _dPIS;
        private string _defects;
        private string _invoice;
        private string _internalId;
        private string _norm;
        private string _orderNo;
        private string _minimumRequirements;
        /// <summary>
        /// Load-related values are stored as strings, so a number such as 5 and a text such as "5
        /// t" are equally accepted, and any arithmetic or unit handling has to parse them
        /// elsewhere.
        /// </summary>
        private string _safeLoad;
        private string _sWLUnit;
        private string _proofLoad;
        private string _pctSafeLoad;
        /// <summary>
        /// Load cell and measurement reading are likewise kept as text and never parsed here.
        /// </summary>
        private string _loadCell;
        private string _measurementReading;
        private string _drawingRefNo;
        /// <summary>
        /// All date fields from here to ServiceDate are strings, not DateTime. The format is
        /// whatever the caller writes, the values are never compared or checked here, and an empty
        /// or null value serializes as it stands.
        /// </summary>
        private string _manufactureDate;
        private string _testCertNum;
        private string _testCertDate;
        private string _inspectDate;
        private string _dateLastThInspection;
        private string _dateRemovedFromService;
        private string _calibrationDueDate;
        private string _issueDate;
        private string _serviceDate;
        /// <summary>
        /// Result, status, validity and acceptance criteria are unconstrained strings; no enum or
        /// allowed-value check exists in this class.
        /// </summary>
        private string _result;
        private string _status;
        private string _itemValidity;
        private string _acceptCriteria;
        private string _comments;
        /// <summary>
        /// Non-nullable, so an item with no certificate set reads as 0 and is serialized as 0, not
        /// omitted.
        /// </summary>
        private int _certId;
        private string _jobNo;
        /// <summary>
        /// LocationId and the following non-nullable ids (SopId, SusAreaId) default to 0 when never
        /// assigned, which callers must distinguish from a real id themselves.
        /// </summary>
        private int _locationId;
        /// <summary>
        /// Nullable, so "no unit" is representable as null rather than 0; the same holds for
        /// ManufacturerId and StandardId.
        /// </summary>
        private int? _inspectionUnitId;
        /// <summary>
        /// Device-side item type id, excluded from JSON by [JsonIgnore]; a deserialized item always
        /// has 0 here until local code sets it.
        /// </summary>
        private int _localItemTypeId;
        /// <summary>
        /// Device-side manufacturer id, excluded from JSON; ManufacturerId is the nullable
        /// serialized counterpart.
        /// </summary>
        private int _localManufactureId;
        private int? _manufacturerId;
        private int _sopId;
        private int? _standardId;
        private int _susAreaId;
        /// <summary>
        /// Next examination date is also a string, stored without parsing like the other dates.
        /// </summary>
        private string _dateNextThExam;
        private string _technique;
        private string _current;
        private string _detectionMedia;
        private string _dwellTime;
        private string _devTime;
        private string _probe;
        private string _frequency;
        private string _gain;
        private string _calibration;
        private string _relativeSensitivity;
        private string _material;
        private string _testProcedureNumber;
        /// <summary>
        /// Observation and Condition are free-text strings like the rest of the test fields.
        /// </summary>
        private string _observation;
        private string _condition;
        private string _createdBy;
        private string _modifiedBy;
        /// <summary>
        /// Non-nullable, so an unset audit date holds DateTime.MinValue and is serialized with that
        /// value rather than as null.
        /// </summary>
        private DateTime _createdOn;
        private DateTime _modifiedOn;

        /// <summary>
        /// Id, not ItemId, is the key other local rows such as picture and result ItemMasterId
        /// values presumably match; the code here does not enforce that link.
        /// </summary>
        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        public int ItemId
        {
            get { return _itemId; }
            set { SetProperty(ref _itemId, value); }
        }
        public int ItemType
        {
            get { return _itemType; }
            set { SetProperty(ref _itemType, value); }
        }
        public int SubCategoryId
        {
            get { return _subCategoryId; }
            set { SetProperty(ref _subCategoryId, value); }
        }
        public string SerialNo
        {
            get { return _serialNo; }
            set { SetProperty(ref _serialNo, value); }
        }
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }
        public string AssetID
        {
            get { return _assetID; }
            set { SetProperty(ref _assetID, value); }
        }
        public string DPIS
        {
            get { return _dPIS; }
            set { SetProperty(ref _dPIS, value); }
        }
        public string Defects
        {
            get { return _defects; }
            set { SetProperty(ref _defects, value); }
        }
        public string Invoice
        {
            get { return _invoice; }
            set { SetProperty(ref _invoice, value); }
        }
        public string InternalId
        {
            get { return _internalId; }
            set { SetProperty(ref _internalId, value); }
        }
        public string Norm
        {
            get { return _norm; }
            set { SetProperty(ref _norm, value); }
        }
        public string OrderNo
        {
            get { return _orderNo; }
            set { SetProperty(ref _orderNo, value); }
        }
        public string MinimumRequirements
        {
            get { return _minimumRequirements; }
            set { SetProperty(ref _minimumRequirements, value); }
        }
        public string SafeLoad
        {
            get { return _safeLoad; }
            set { SetProperty(ref _safeLoad, value); }
        }
        public string SWLUnit
        {
            get { return _sWLUnit; }
            set { SetProperty(ref _sWLUnit, value); }
        }
        public string ProofLoad
        {
            get { return _proofLoad; }
            set { SetProperty(ref _proofLoad, value); }
        }
        public string PctSafeLoad
        {
            get { return _pctSafeLoad; }
            set { SetProperty(ref _pctSafeLoad, value); }
        }
        public string LoadCell
        {
            get { return _loadCell; }
            set { SetProperty(ref _loadCell, value); }
        }
        public string MeasurementReading
        {
            get { return _measurementReading; }
            set { SetProperty(ref _measurementReading, value); }
        }
        public string DrawingRefNo
        {
            get { return _drawingRefNo; }
            set { SetProperty(ref _drawingRefNo, value); }
        }
        public string ManufactureDate
        {
            get { return _manufactureDate; }
            set { SetProperty(ref _manufactureDate, value); }
        }
        public string TestCertNum
        {
            get { return _testCertNum; }
            set { SetProperty(ref _testCertNum, value); }
        }
        public string TestCertDate
        {
            get { return _testCertDate; }
            set { SetProperty(ref _testCertDate, value); }
        }
        public string InspectDate
        {
            get { return _inspectDate; }
            set { SetProperty(ref _inspectDate, value); }
        }
        public string DateLastThInspection
        {
            get { return _dateLastThInspection; }
            set { SetProperty(ref _dateLastThInspection, value); }
        }
        public string DateRemovedFromService
        {
            get { return _dateRemovedFromService; }
            set { SetProperty(ref _dateRemovedFromService, value); }
        }
        public string CalibrationDueDate
        {
            get { return _calibrationDueDate; }
            set { SetProperty(ref _calibrationDueDate, value); }
        }
        public string IssueDate
        {
            get { return _issueDate; }
            set { SetProperty(ref _issueDate, value); }
        }
        public string ServiceDate
        {
            get { return _serviceDate; }
            set { SetProperty(ref _serviceDate, value); }
        }
        public string Result
        {
            get { return _result; }
            set { SetProperty(ref _result, value); }
        }
        public string Status
        {
            get { return _status; }
            set { SetProperty(ref _status, value); }
        }
        public string ItemValidity
        {
            get { return _itemValidity; }
            set { SetProperty(ref _itemValidity, value); }
        }
        public string AcceptCriteria
        {
            get { return _acceptCriteria; }
            set { SetProperty(ref _acceptCriteria, value); }
        }
        public string Comments
        {
            get { return _comments; }
            set { SetProperty(ref _comments, value); }
        }
        public int CertId
        {
            get { return _certId; }
            set { SetProperty(ref _certId, value); }
        }
        public string JobNo
        {
            get { return _jobNo; }
            set { SetProperty(ref _jobNo, value); }
        }
        public int LocationId
        {
            get { return _locationId; }
            set { SetProperty(ref _locationId, value); }
        }
        public int? InspectionUnitId
        {
            get { return _inspectionUnitId; }
            set { SetProperty(ref _inspectionUnitId, value); }
        }
        /// <summary>
        /// [JsonIgnore] makes Json.NET skip this property both ways, so a round trip resets it to
        /// 0.
        /// </summary>
        [JsonIgnore]
        public int LocalItemTypeId
        {
            get { return _localItemTypeId; }
            set { SetProperty(ref _localItemTypeId, value); }
        }
        [JsonIgnore]
        public int LocalManufactureId
        {
            get { return _localManufactureId; }
            set { SetProperty(ref _localManufactureId, value); }
        }
        /// <summary>
        /// Serialized manufacturer id; null here serializes as JSON null under default Json.NET
        /// settings.
        /// </summary>
        public int? ManufacturerId
        {
            get { return _manufacturerId; }
            set { SetProperty(ref _manufacturerId, value); }
        }
        public int SopId
        {
            get { return _sopId; }
            set { SetProperty(ref _sopId, value); }
        }
        public int? StandardId
        {
            get { return _standardId; }
            set { SetProperty(ref _standardId, value); }
        }
        public int SusAreaId
        {
            get { return _susAreaId; }
            set { SetProperty(ref _susAreaId, value); }
        }
        // Test and visual and NDT fields of the item forms (the upload carries them).
        public string DateNextThExam
        {
            get { return _dateNextThExam; }
            set { SetProperty(ref _dateNextThExam, value); }
        }
        public string Technique
        {
            get { return _technique; }
            set { SetProperty(ref _technique, value); }
        }
        public string Current
        {
            get { return _current; }
            set { SetProperty(ref _current, value); }
        }
        public string DetectionMedia
        {
            get { return _detectionMedia; }
            set { SetProperty(ref _detectionMedia, value); }
        }
        public string DwellTime
        {
            get { return _dwellTime; }
            set { SetProperty(ref _dwellTime, value); }
        }
        public string DevTime
        {
            get { return _devTime; }
            set { SetProperty(ref _devTime, value); }
        }
        public string Probe
        {
            get { return _probe; }
            set { SetProperty(ref _probe, value); }
        }
        public string Frequency
        {
            get { return _frequency; }
            set { SetProperty(ref _frequency, value); }
        }
        public string Gain
        {
            get { return _gain; }
            set { SetProperty(ref _gain, value); }
        }
        public string Calibration
        {
            get { return _calibration; }
            set { SetProperty(ref _calibration, value); }
        }
        public string RelativeSensitivity
        {
            get { return _relativeSensitivity; }
            set { SetProperty(ref _relativeSensitivity, value); }
        }
        public string Material
        {
            get { return _material; }
            set { SetProperty(ref _material, value); }
        }
        public string TestProcedureNumber
        {
            get { return _testProcedureNumber; }
            set { SetProperty(ref _testProcedureNumber, value); }
        }
        public string Observation
        {
            get { return _observation; }
            set { SetProperty(ref _observation, value); }
        }
        public string Condition
        {
            get { return _condition; }
            set { SetProperty(ref _condition, value); }
        }
        /// <summary>
        /// Json.NET writes and reads this value under the key CreatedById, so renaming the C#
        /// property does not change the wire name; the other models in this namespace use the plain
        /// property name.
        /// </summary>
        [JsonProperty("CreatedById")]
        public string CreatedBy
        {
            get { return _createdBy; }
            set { SetProperty(ref _createdBy, value); }
        }
        /// <summary>
        /// Same rename on the wire, here to ModifiedById.
        /// </summary>
        [JsonProperty("ModifiedById")]
        public string ModifiedBy
        {
            get { return _modifiedBy; }
            set { SetProperty(ref _modifiedBy, value); }
        }
        public DateTime CreatedOn
        {
            get { return _createdOn; }
            set { SetProperty(ref _createdOn, value); }
        }
        public DateTime ModifiedOn
        {
            get { return _modifiedOn; }
            set { SetProperty(ref _modifiedOn, value); }
        }
    }
}
