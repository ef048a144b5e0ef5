/*
 * Models one UTG thickness measurement row of an inspection, used both as a bindable object and as
 * an item in the inspection's UTGMeasurements JSON list. Each property writes through the
 * inherited SetProperty. The local ids, inspection sync id, sync status and redeclared SyncId are
 * JsonIgnore, so only UTGMeasurementId and UTGInspectionId identify the row in JSON. Thickness,
 * rate, life and date values are all strings, so this class does no arithmetic or date handling.
 */
using Newtonsoft.Json;
using System;

namespace DORVERIX.Entities
{
    public class UTGMeasurementModel : BaseModel
    {
        #region Property
        /// <summary>
        /// This local id is kept out of JSON, so a deserialized row leaves it at 0.
        /// UTGMeasurementId below is the id that travels.
        /// </summary>
        private int _localUTGMeasurementId;
        [JsonIgnore]
        public int LocalUTGMeasurementId
        {
            get { return _localUTGMeasurementId; }
            set { SetProperty(ref _localUTGMeasurementId, value); }
        }

        private int _uTGMeasurementId;
        public int UTGMeasurementId
        {
            get { return _uTGMeasurementId; }
            set { SetProperty(ref _uTGMeasurementId, value); }
        }

        private int _uTGInspectionId;
        public int UTGInspectionId
        {
            get { return _uTGInspectionId; }
            set { SetProperty(ref _uTGInspectionId, value); }
        }

        /// <summary>
        /// This local parent link is also JsonIgnore. Together with the serialized UTGInspectionId
        /// above and InspectionSyncId below, a row can carry three parent references, and nothing
        /// checks that they agree.
        /// </summary>
        private int _localUTGInspectionId;
        [JsonIgnore]
        public int LocalUTGInspectionId
        {
            get { return _localUTGInspectionId; }
            set { SetProperty(ref _localUTGInspectionId, value); }
        }

        private string _inspectionSyncId;
        [JsonIgnore]
        public string InspectionSyncId
        {
            get { return _inspectionSyncId; }
            set { SetProperty(ref _inspectionSyncId, value); }
        }

        private string _syncStatus;
        [JsonIgnore]
        public string SyncStatus
        {
            get { return _syncStatus; }
            set { SetProperty(ref _syncStatus, value); }
        }

        private string _serialNumber;
        public string SerialNumber
        {
            get { return _serialNumber; }
            set { SetProperty(ref _serialNumber, value); }
        }

        private string _pointNPosition;
        public string PointNPosition
        {
            get { return _pointNPosition; }
            set { SetProperty(ref _pointNPosition, value); }
        }

        private string _drawing;
        public string Drawing
        {
            get { return _drawing; }
            set { SetProperty(ref _drawing, value); }
        }

        private string _corrosionLoop;
        public string CorrosionLoop
        {
            get { return _corrosionLoop; }
            set { SetProperty(ref _corrosionLoop, value); }
        }

        private string _piping;
        public string Piping
        {
            get { return _piping; }
            set { SetProperty(ref _piping, value); }
        }

        /// <summary>
        /// Thickness values are strings: a TNominal of "6.35" and a CurrentThickness of "5.80" stay
        /// as text. Difference, CorrosionRate and RemainingLife are stored values, not computed
        /// from them here.
        /// </summary>
        private string _tNominal;
        public string TNominal
        {
            get { return _tNominal; }
            set { SetProperty(ref _tNominal, value); }
        }

        private string _lastThickness;
        public string LastThickness
        {
            get { return _lastThickness; }
            set { SetProperty(ref _lastThickness, value); }
        }

        private string _currentThickness;
        public string CurrentThickness
        {
            get { return _currentThickness; }
            set { SetProperty(ref _currentThickness, value); }
        }

        private string _minThickness;
        public string MinThickness
        {
            get { return _minThickness; }
            set { SetProperty(ref _minThickness, value); }
        }

        private string _difference;
        public string Difference
        {
            get { return _difference; }
            set { SetProperty(ref _difference, value); }
        }

        private string _corrosionRate;
        public string CorrosionRate
        {
            get { return _corrosionRate; }
            set { SetProperty(ref _corrosionRate, value); }
        }

        private string _remainingLife;
        public string RemainingLife
        {
            get { return _remainingLife; }
            set { SetProperty(ref _remainingLife, value); }
        }

        /// <summary>
        /// Measure dates are strings, unlike the inspection's DateTime? date fields. Their format
        /// is set by whoever writes them, and nothing here parses them.
        /// </summary>
        private string _previousMeasureDate;
        public string PreviousMeasureDate
        {
            get { return _previousMeasureDate; }
            set { SetProperty(ref _previousMeasureDate, value); }
        }

        private string _currentMeasureDate;
        public string CurrentMeasureDate
        {
            get { return _currentMeasureDate; }
            set { SetProperty(ref _currentMeasureDate, value); }
        }

        private string _laudo;
        public string Laudo
        {
            get { return _laudo; }
            set { SetProperty(ref _laudo, value); }
        }

        private string _designLife;
        public string DesignLife
        {
            get { return _designLife; }
            set { SetProperty(ref _designLife, value); }
        }

        private string _sec;
        public string SEC
        {
            get { return _sec; }
            set { SetProperty(ref _sec, value); }
        }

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
        /// Redeclares the inherited SyncId with new so it can carry JsonIgnore. Both accessors
        /// forward to base.SyncId, so code holding this object as BaseModel or as
        /// UTGMeasurementModel reads and writes the same value, and only the attribute differs.
        /// </summary>
        [JsonIgnore]
        public new string SyncId
        {
            get => base.SyncId;
            set => base.SyncId = value;
        }
        #endregion
    }
}
