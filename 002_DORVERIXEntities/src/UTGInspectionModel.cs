/*
 * Models one UTG inspection as a bindable object that is also the JSON shape read and written
 * through Newtonsoft.Json, with its measurements and pictures nested as child lists. Every
 * property keeps a private backing field and assigns it through the inherited SetProperty by
 * reference. Attributes decide what crosses the JSON boundary: local ids, sync bookkeeping and the
 * legacy string dates are ignored, and the two child lists are renamed to UTGMeasurements and
 * UTGItemPictures. Most descriptive values are held as strings, including numeric-looking ones
 * such as pressures and rates, so any parsing or formatting happens in callers.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DORVERIX.Entities
{
    /// <summary>
    /// There is no constructor. Child lists and nullable fields start as null, plain ints start at
    /// 0, and non-nullable DateTimes start at DateTime.MinValue.
    /// </summary>
    public class UTGInspectionModel : BaseModel
    {
        #region Property

        /// <summary>
        /// JsonIgnore keeps this local id out of serialization in both directions. A freshly
        /// deserialized instance therefore holds 0 here until code sets it, and UTGInspectionId
        /// below is the id that travels in JSON.
        /// </summary>
        private int _localUTGInspectionId;
        [JsonIgnore]
        public int LocalUTGInspectionId
        {
            get { return _localUTGInspectionId; }
            set { SetProperty(ref _localUTGInspectionId, value); }
        }

        /// <summary>
        /// Because this is a plain int, a JSON payload that omits it leaves the value at 0. Of the
        /// record's two ids, only this one is serialized.
        /// </summary>
        private int _uTGInspectionId;
        public int UTGInspectionId
        {
            get { return _uTGInspectionId; }
            set { SetProperty(ref _uTGInspectionId, value); }
        }

        private string _serialNumber;
        public string SerialNumber
        {
            get { return _serialNumber; }
            set { SetProperty(ref _serialNumber, value); }
        }

        /// <summary>
        /// JobNo is an int while SerialNumber is a string. A non-numeric JobNo value in JSON makes
        /// Newtonsoft deserialization fail instead of being stored.
        /// </summary>
        private int _jobNo;
        public int JobNo
        {
            get { return _jobNo; }
            set { SetProperty(ref _jobNo, value); }
        }

        private int _inspectorId;
        public int InspectorId
        {
            get { return _inspectorId; }
            set { SetProperty(ref _inspectorId, value); }
        }

        private int _itemtypeId;
        public int ItemtypeId
        {
            get { return _itemtypeId; }
            set { SetProperty(ref _itemtypeId, value); }
        }

        /// <summary>
        /// Unlike the plain int InspectorId, ItemtypeId and SubcategoryId above, these foreign keys
        /// are nullable. Null here means no value and serializes as null under default settings,
        /// whereas the plain ints can only express absence as 0.
        /// </summary>
        private int? _standardId;
        public int? StandardId
        {
            get { return _standardId; }
            set { SetProperty(ref _standardId, value); }
        }

        private int _subcategoryId;
        public int SubcategoryId
        {
            get { return _subcategoryId; }
            set { SetProperty(ref _subcategoryId, value); }
        }

        private int? _manufacturerId;
        public int? ManufacturerId
        {
            get { return _manufacturerId; }
            set { SetProperty(ref _manufacturerId, value); }
        }

        private int? _locationId;
        public int? LocationId
        {
            get { return _locationId; }
            set { SetProperty(ref _locationId, value); }
        }


        private int? _certId;
        public int? CertId
        {
            get { return _certId; }
            set { SetProperty(ref _certId, value); }
        }

        /// <summary>
        /// OperationalDataId is serialized, but its companion OperationalDataSyncId is JsonIgnore.
        /// Only the numeric id crosses the JSON boundary, and the sync id stays with the local
        /// copy.
        /// </summary>
        private int? _operationalDataId;
        public int? OperationalDataId
        {
            get { return _operationalDataId; }
            set { SetProperty(ref _operationalDataId, value); }
        }

        private string _operationalDataSyncId;
        [JsonIgnore]
        public string OperationalDataSyncId
        {
            get { return _operationalDataSyncId; }
            set { SetProperty(ref _operationalDataSyncId, value); }
        }

        /// <summary>
        /// SyncStatus is excluded from JSON. No status values are defined or checked here, so the
        /// set of statuses lives in calling code.
        /// </summary>
        private string _syncStatus;
        [JsonIgnore]
        public string SyncStatus
        {
            get { return _syncStatus; }
            set { SetProperty(ref _syncStatus, value); }
        }

        private string _typeAndTag;
        public string TypeAndTag
        {
            get { return _typeAndTag; }
            set { SetProperty(ref _typeAndTag, value); }
        }

        private string _transducer;
        public string Transducer
        {
            get { return _transducer; }
            set { SetProperty(ref _transducer, value); }
        }

        /// <summary>
        /// CalibrationDate is a nullable DateTime, while CalibrationValidity beside it is free
        /// text. This class computes no relation between them.
        /// </summary>
        private DateTime? _calibrationDate;
        public DateTime? CalibrationDate
        {
            get { return _calibrationDate; }
            set { SetProperty(ref _calibrationDate, value); }
        }

        private string _calibrationBlock;
        public string CalibrationBlock
        {
            get { return _calibrationBlock; }
            set { SetProperty(ref _calibrationBlock, value); }
        }

        private string _calibrationValidity;
        public string CalibrationValidity
        {
            get { return _calibrationValidity; }
            set { SetProperty(ref _calibrationValidity, value); }
        }

        /// <summary>
        /// Revision, RevisionDate, RevisionReason and RevisionReviewNo are independent fields.
        /// Nothing here requires them to be set together.
        /// </summary>
        private string _revision;
        public string Revision
        {
            get { return _revision; }
            set { SetProperty(ref _revision, value); }
        }

        private string _executedService;
        public string ExecutedService
        {
            get { return _executedService; }
            set { SetProperty(ref _executedService, value); }
        }
        private string _inspectLineSys;
        public string InspectLineSys
        {
            get { return _inspectLineSys; }
            set { SetProperty(ref _inspectLineSys, value); }
        }

        private string _wo;
        public string Wo
        {
            get { return _wo; }
            set { SetProperty(ref _wo, value); }
        }

        private string _scope;
        public string Scope
        {
            get { return _scope; }
            set { SetProperty(ref _scope, value); }
        }

        private string _testExamExecuted;
        public string TestExamExecuted
        {
            get { return _testExamExecuted; }
            set { SetProperty(ref _testExamExecuted, value); }
        }

        private string _results;
        public string Results
        {
            get { return _results; }
            set { SetProperty(ref _results, value); }
        }

        private DateTime? _revisionDate;
        public DateTime? RevisionDate
        {
            get { return _revisionDate; }
            set { SetProperty(ref _revisionDate, value); }
        }

        private string _revisionReason;
        public string RevisionReason
        {
            get { return _revisionReason; }
            set { SetProperty(ref _revisionReason, value); }
        }

        private string _revisionReviewNo;
        public string RevisionReviewNo
        {
            get { return _revisionReviewNo; }
            set { SetProperty(ref _revisionReviewNo, value); }
        }

        private string _comments;
        public string Comments
        {
            get { return _comments; }
            set { SetProperty(ref _comments, value); }
        }

        /// <summary>
        /// These four nullable DateTime fields are the serialized inspection dates. The
        /// underscore-named string properties further down hold separate values and are not derived
        /// from these.
        /// </summary>
        private DateTime? _inspectDate;
        public DateTime? InspectDate
        {
            get { return _inspectDate; }
            set { SetProperty(ref _inspectDate, value); }
        }

        private DateTime? _nextInspectDate;
        public DateTime? NextInspectDate
        {
            get { return _nextInspectDate; }
            set { SetProperty(ref _nextInspectDate, value); }
        }
        private DateTime? _inspectStartDate;
        public DateTime? InspectStartDate
        {
            get { return _inspectStartDate; }
            set { SetProperty(ref _inspectStartDate, value); }
        }

        private DateTime? _inspectEndDate;
        public DateTime? InspectEndDate
        {
            get { return _inspectEndDate; }
            set { SetProperty(ref _inspectEndDate, value); }
        }

        /// <summary>
        /// The underscore-named date strings are all JsonIgnore and have no conversion to or from
        /// the DateTime? properties above. Setting Inspect_Date leaves InspectDate unchanged, and
        /// the reverse also holds, so a caller that needs both must assign both.
        /// </summary>
        private string _inspectDateLegacy;
        [JsonIgnore]
        public string Inspect_Date
        {
            get { return _inspectDateLegacy; }
            set { SetProperty(ref _inspectDateLegacy, value); }
        }

        private string _nextInspDateLegacy;
        [JsonIgnore]
        public string Next_Insp_Date
        {
            get { return _nextInspDateLegacy; }
            set { SetProperty(ref _nextInspDateLegacy, value); }
        }

        private string _inspectStartDateLegacy;
        [JsonIgnore]
        public string Inspect_Start_Date
        {
            get { return _inspectStartDateLegacy; }
            set { SetProperty(ref _inspectStartDateLegacy, value); }
        }

        private string _inspectEndDateLegacy;
        [JsonIgnore]
        public string Inspect_End_Date
        {
            get { return _inspectEndDateLegacy; }
            set { SetProperty(ref _inspectEndDateLegacy, value); }
        }

        /// <summary>
        /// From here on, design and technical data are plain strings even where they look numeric.
        /// For example, a DesignPressure of "10.5" is stored and serialized as the text "10.5", so
        /// comparisons or arithmetic need parsing by the caller.
        /// </summary>
        private string _manufactureYear;
        public string ManufactureYear
        {
            get { return _manufactureYear; }
            set { SetProperty(ref _manufactureYear, value); }
        }

        private string _materialSpecification;
        public string MaterialSpecification
        {
            get { return _materialSpecification; }
            set { SetProperty(ref _materialSpecification, value); }
        }

        private string _designTemperature;
        public string DesignTemperature
        {
            get { return _designTemperature; }
            set { SetProperty(ref _designTemperature, value); }
        }

        private string _designPressure;
        public string DesignPressure
        {
            get { return _designPressure; }
            set { SetProperty(ref _designPressure, value); }
        }

        private string _thicknessRange;
        public string ThicknessRange
        {
            get { return _thicknessRange; }
            set { SetProperty(ref _thicknessRange, value); }
        }

        /// <summary>
        /// HighestCorrosionRate and LowestRemainingLife sit beside the CorrosionRate and
        /// RemainingLife fields below and the per-row values in UTGMeasurementModel. This class
        /// does not compute any of them from the Measurements list.
        /// </summary>
        private string _highestCorrosionRate;
        public string HighestCorrosionRate
        {
            get { return _highestCorrosionRate; }
            set { SetProperty(ref _highestCorrosionRate, value); }
        }

        private string _lowestRemainingLife;
        public string LowestRemainingLife
        {
            get { return _lowestRemainingLife; }
            set { SetProperty(ref _lowestRemainingLife, value); }
        }

        private string _technique;
        public string Technique
        {
            get { return _technique; }
            set { SetProperty(ref _technique, value); }
        }

        private string _instrumentManufacturer;
        public string InstrumentManufacturer
        {
            get { return _instrumentManufacturer; }
            set { SetProperty(ref _instrumentManufacturer, value); }
        }

        private string _instrumentModel;
        public string InstrumentModel
        {
            get { return _instrumentModel; }
            set { SetProperty(ref _instrumentModel, value); }
        }

        private string _instrumentSerialNumber;
        public string InstrumentSerialNumber
        {
            get { return _instrumentSerialNumber; }
            set { SetProperty(ref _instrumentSerialNumber, value); }
        }

        private string _transducerSerialNumber;
        public string TransducerSerialNumber
        {
            get { return _transducerSerialNumber; }
            set { SetProperty(ref _transducerSerialNumber, value); }
        }

        private string _transducerModelFrequency;
        public string TransducerModelFrequency
        {
            get { return _transducerModelFrequency; }
            set { SetProperty(ref _transducerModelFrequency, value); }
        }

        private string _transducerManufacturer;
        public string TransducerManufacturer
        {
            get { return _transducerManufacturer; }
            set { SetProperty(ref _transducerManufacturer, value); }
        }

        /// <summary>
        /// CalibrationBlockIdentification and CalibrationCertificate are stored separately from
        /// CalibrationBlock above, and no member links or validates them.
        /// </summary>
        private string _calibrationBlockIdentification;
        public string CalibrationBlockIdentification
        {
            get { return _calibrationBlockIdentification; }
            set { SetProperty(ref _calibrationBlockIdentification, value); }
        }

        private string _calibrationCertificate;
        public string CalibrationCertificate
        {
            get { return _calibrationCertificate; }
            set { SetProperty(ref _calibrationCertificate, value); }
        }

        private string _measuredPartTemperature;
        public string MeasuredPartTemperature
        {
            get { return _measuredPartTemperature; }
            set { SetProperty(ref _measuredPartTemperature, value); }
        }

        private string _measuredSurfaceCondition;
        public string MeasuredSurfaceCondition
        {
            get { return _measuredSurfaceCondition; }
            set { SetProperty(ref _measuredSurfaceCondition, value); }
        }

        private string _couplant;
        public string Couplant
        {
            get { return _couplant; }
            set { SetProperty(ref _couplant, value); }
        }



        private string _designLife;
        public string DesignLife
        {
            get { return _designLife; }
            set { SetProperty(ref _designLife, value); }
        }

        private string _feature;
        public string Feature
        {
            get { return _feature; }
            set { SetProperty(ref _feature, value); }
        }

        private string _piping;
        public string Piping
        {
            get { return _piping; }
            set { SetProperty(ref _piping, value); }
        }

        private string _remainingLife;
        public string RemainingLife
        {
            get { return _remainingLife; }
            set { SetProperty(ref _remainingLife, value); }
        }

        private string _corrosionRate;
        public string CorrosionRate
        {
            get { return _corrosionRate; }
            set { SetProperty(ref _corrosionRate, value); }
        }

        private string _external;
        public string External
        {
            get { return _external; }
            set { SetProperty(ref _external, value); }
        }

        private string _internal;
        public string Internal
        {
            get { return _internal; }
            set { SetProperty(ref _internal, value); }
        }

        private string _equipment;
        public string Equipment
        {
            get { return _equipment; }
            set { SetProperty(ref _equipment, value); }
        }


        /// <summary>
        /// DeadlineForUTM is the only nullable DateTime in this later group. When unset, it
        /// serializes as null under default Newtonsoft settings.
        /// </summary>
        private DateTime? _deadlineForUTM;
        public DateTime? DeadlineForUTM
        {
            get { return _deadlineForUTM; }
            set { SetProperty(ref _deadlineForUTM, value); }
        }

        /// <summary>
        /// MAWP and HydrotestPressure are strings, so their units and number format are whatever
        /// the caller writes.
        /// </summary>
        private string _mawp;
        public string MAWP
        {
            get { return _mawp; }
            set { SetProperty(ref _mawp, value); }
        }

        private string _hydrotestPressure;
        public string HydrotestPressure
        {
            get { return _hydrotestPressure; }
            set { SetProperty(ref _hydrotestPressure, value); }
        }

        private string _fluid;
        public string Fluid
        {
            get { return _fluid; }
            set { SetProperty(ref _fluid, value); }
        }

        private string _previousReferenceReport;
        public string PreviousReferenceReport
        {
            get { return _previousReferenceReport; }
            set { SetProperty(ref _previousReferenceReport, value); }
        }

        /// <summary>
        /// These audit timestamps are non-nullable, so an unset CreatedOn or ModifiedOn is
        /// DateTime.MinValue and is serialized as that value, not as null.
        /// </summary>
        private DateTime _createdOn;
        public DateTime CreatedOn
        {
            get { return _createdOn; }
            set { SetProperty(ref _createdOn, value); }
        }

        private DateTime _modifiedOn;
        public DateTime ModifiedOn
        {
            get { return _modifiedOn; }
            set { SetProperty(ref _modifiedOn, value); }
        }

        /// <summary>
        /// CreatedBy and ModifiedBy are free strings with no format checked here.
        /// UTGItemPictureModel instead splits this into separate Id and Name fields.
        /// </summary>
        private string _createdBy;
        public string CreatedBy
        {
            get { return _createdBy; }
            set { SetProperty(ref _createdBy, value); }
        }

        private string _modifiedBy;
        public string ModifiedBy
        {
            get { return _modifiedBy; }
            set { SetProperty(ref _modifiedBy, value); }
        }

        /// <summary>
        /// JsonProperty maps the JSON key UTGMeasurements to this list. A payload such as
        /// {"UTGMeasurements":[{...},{...}]} fills Measurements with two items. The list starts as
        /// null, so callers must check it before iterating or adding.
        /// </summary>
        private List<UTGMeasurementModel> _measurements;
        [JsonProperty("UTGMeasurements")]
        public List<UTGMeasurementModel> Measurements
        {
            get { return _measurements; }
            set { SetProperty(ref _measurements, value); }
        }
        /// <summary>
        /// Follows the same pattern as Measurements under the key UTGItemPictures. Replacing the
        /// whole list goes through SetProperty, but adding or removing items changes the existing
        /// list without calling it.
        /// </summary>
        private List<UTGItemPictureModel> _pictures;
        [JsonProperty("UTGItemPictures")]
        public List<UTGItemPictureModel> Pictures
        {
            get { return _pictures; }
            set { SetProperty(ref _pictures, value); }
        }
        #endregion
    }
}
