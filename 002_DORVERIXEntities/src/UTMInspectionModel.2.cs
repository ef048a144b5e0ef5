using System;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Model class for UTMInspection
    /// </summary>
    public class UTMInspectionModel : BaseModel
    {
        #region Properties

        /// <summary>
        /// Every setter goes through the inherited SetProperty so that bound listeners hear about
        /// changes; assigning a backing field directly would skip that notification.
        /// </summary>
        private int _uTMId;
        /// <summary>
        /// Gets or sets the UTMId
        /// </summary>
        public int UTMId
        {
            get { return _uTMId; }
            set { this.SetProperty(ref _uTMId, value); }
        }

        /// <summary>
        /// UTMInspectId is a separate key from UTMId. Picture records carry both, so keep them in
        /// step when copying between models.
        /// </summary>
        private int _uTMInspectId;
        /// <summary>
        /// Gets or sets the UTMInspectId
        /// </summary>
        public int UTMInspectId
        {
            get { return _uTMInspectId; }
            set { this.SetProperty(ref _uTMInspectId, value); }
        }

        private int _itemtypeId;
        /// <summary>
        /// Gets or sets the ItemtypeId
        /// </summary>
        public int ItemtypeId
        {
            get { return _itemtypeId; }
            set { this.SetProperty(ref _itemtypeId, value); }
        }

        private string _itemTypeName;
        /// <summary>
        /// Gets or sets the ItemTypeName
        /// </summary>
        public string ItemTypeName
        {
            get { return _itemTypeName; }
            set { this.SetProperty(ref _itemTypeName, value); }
        }

        /// <summary>
        /// JobNo is an int, so a job number with letters or leading zeros cannot be held here.
        /// Unset ids stay at 0.
        /// </summary>
        private int _jobNo;
        /// <summary>
        /// Gets or sets the JobNo
        /// </summary>
        public int JobNo
        {
            get { return _jobNo; }
            set { this.SetProperty(ref _jobNo, value); }
        }

        private int _inspectorId;
        /// <summary>
        /// Gets or sets the InspectorId
        /// </summary>
        public int InspectorId
        {
            get { return _inspectorId; }
            set { this.SetProperty(ref _inspectorId, value); }
        }

        private int _standardId;
        /// <summary>
        /// Gets or sets the StandardId
        /// </summary>
        public int StandardId
        {
            get { return _standardId; }
            set { this.SetProperty(ref _standardId, value); }
        }

        private int _subcategoryId;
        /// <summary>
        /// Gets or sets the SubcategoryId
        /// </summary>
        public int SubcategoryId
        {
            get { return _subcategoryId; }
            set { this.SetProperty(ref _subcategoryId, value); }
        }

        private int _categoryId;
        /// <summary>
        /// Gets or sets the CategoryId
        /// </summary>
        public int CategoryId
        {
            get { return _categoryId; }
            set { this.SetProperty(ref _categoryId, value); }
        }

        /// <summary>
        /// String properties default to null, not empty, until they are assigned or filled from
        /// JSON.
        /// </summary>
        private string _serialNumber;
        /// <summary>
        /// Gets or sets the SerialNumber
        /// </summary>
        public string SerialNumber
        {
            get { return _serialNumber; }
            set { this.SetProperty(ref _serialNumber, value); }
        }

        private string _representative;
        /// <summary>
        /// Gets or sets the Representative
        /// </summary>
        public string Representative
        {
            get { return _representative; }
            set { this.SetProperty(ref _representative, value); }
        }

        /// <summary>
        /// All thickness figures are kept as text, and nothing here parses or range-checks them.
        /// Callers must parse them with a culture-aware conversion before doing any arithmetic.
        /// </summary>
        private string _orgThk;
        /// <summary>
        /// Gets or sets the OrgThk
        /// </summary>
        public string OrgThk
        {
            get { return _orgThk; }
            set { this.SetProperty(ref _orgThk, value); }
        }

        private string _ruleThk;
        /// <summary>
        /// Gets or sets the RuleThk
        /// </summary>
        public string RuleThk
        {
            get { return _ruleThk; }
            set { this.SetProperty(ref _ruleThk, value); }
        }

        /// <summary>
        /// The allowed figure is stored beside the gauged and diminution values, and nothing here
        /// compares them. Any pass or fail decision happens where these strings are read.
        /// </summary>
        private string _maxAllowDim;
        /// <summary>
        /// Gets or sets the MaxAllowDim
        /// </summary>
        public string MaxAllowDim
        {
            get { return _maxAllowDim; }
            set { this.SetProperty(ref _maxAllowDim, value); }
        }

        /// <summary>
        /// Port and starboard readings are independent fields. One side may be filled while the
        /// other stays null.
        /// </summary>
        private string _gaugedPort;
        /// <summary>
        /// Gets or sets the GaugedPort
        /// </summary>
        public string GaugedPort
        {
            get { return _gaugedPort; }
            set { this.SetProperty(ref _gaugedPort, value); }
        }

        private string _gaugedStarboard;
        /// <summary>
        /// Gets or sets the GaugedStarboard
        /// </summary>
        public string GaugedStarboard
        {
            get { return _gaugedStarboard; }
            set { this.SetProperty(ref _gaugedStarboard, value); }
        }

        private string _dimPort;
        /// <summary>
        /// Gets or sets the DimPort
        /// </summary>
        public string DimPort
        {
            get { return _dimPort; }
            set { this.SetProperty(ref _dimPort, value); }
        }

        /// <summary>
        /// The percentage is stored rather than computed, so it does not update when the gauged or
        /// original thickness changes. Whoever sets DimPort must also set this field.
        /// </summary>
        private string _dimPortPct;
        /// <summary>
        /// Gets or sets the DimPortPct
        /// </summary>
        public string DimPortPct
        {
            get { return _dimPortPct; }
            set { this.SetProperty(ref _dimPortPct, value); }
        }

        private string _dimStarboard;
        /// <summary>
        /// Gets or sets the DimStarboard
        /// </summary>
        public string DimStarboard
        {
            get { return _dimStarboard; }
            set { this.SetProperty(ref _dimStarboard, value); }
        }

        /// <summary>
        /// As on the port side, the percentage is not derived from DimStarboard here and must be
        /// kept consistent by the caller.
        /// </summary>
        private string _dimStarboardPct;
        /// <summary>
        /// Gets or sets the DimStarboardPct
        /// </summary>
        public string DimStarboardPct
        {
            get { return _dimStarboardPct; }
            set { this.SetProperty(ref _dimStarboardPct, value); }
        }

        private string _comments;
        /// <summary>
        /// Gets or sets the Comments
        /// </summary>
        public string Comments
        {
            get { return _comments; }
            set { this.SetProperty(ref _comments, value); }
        }


        private string _syncId;
        /// <summary>
        /// An unset DateTime is DateTime.MinValue. It serialises as that value rather than as null.
        /// </summary>
        private DateTime _createdOn;
        /// <summary>
        /// Gets or sets the CreatedOn
        /// </summary>
        public DateTime CreatedOn
        {
            get { return _createdOn; }
            set { this.SetProperty(ref _createdOn, value); }
        }

        private DateTime _modifiedOn;
        /// <summary>
        /// Gets or sets the ModifiedOn
        /// </summary>
        public DateTime ModifiedOn
        {
            get { return _modifiedOn; }
            set { this.SetProperty(ref _modifiedOn, value); }
        }

        private string _createdBy;
        /// <summary>
        /// Gets or sets the CreatedBy
        /// </summary>
        public string CreatedBy
        {
            get { return _createdBy; }
            set { this.SetProperty(ref _createdBy, value); }
        }

        private string _modifiedBy;
        /// <summary>
        /// Gets or sets the ModifiedBy
        /// </summary>
        public string ModifiedBy
        {
            get { return _modifiedBy; }
            set { this.SetProperty(ref _modifiedBy, value); }
        }
        #endregion
    }
}
