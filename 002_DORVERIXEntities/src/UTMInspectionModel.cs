/*
 * Holds one inspection entry as a bindable model with plain get/set properties. Each setter stores
 * its value through SetProperty, and nothing is parsed, computed or validated here. Keys such as
 * the inspection, item type, job, inspector, standard and category ids are non-nullable ints. The
 * thickness and diminution readings are kept as strings, so any text is accepted and a value reads
 * back exactly as it was entered. Unlike the two picture models, no Json.NET attributes appear, so
 * any JSON written by that library uses the property names unchanged.
 */
using System;

namespace DORVERIX.Entities
{
    public class UTMInspectionModel : BaseModel
    {
        /// <summary>
        /// Non-nullable ints read 0 until assigned, so 0 cannot be told apart from "not set".
        /// </summary>
        private int _uTMId;
        private int _uTMInspectId;
        private int _itemtypeId;
        private string _itemTypeName;
        /// <summary>
        /// An int, so a job number with letters or leading zeros cannot be held.
        /// </summary>
        private int _jobNo;
        private int _inspectorId;
        private int _standardId;
        private int _subcategoryId;
        private int _categoryId;
        private string _serialNumber;
        private string _representative;
        /// <summary>
        /// Thickness values are strings: units, decimal separators and blanks are kept exactly as
        /// given, and reading them as numbers is left to callers.
        /// </summary>
        private string _orgThk;

        private string _ruleThk;

        private string _maxAllowDim;

        private string _gaugedPort;

        private string _gaugedStarboard;

        private string _dimPort;

        /// <summary>
        /// Stored on its own; changing DimPort or OrgThk does not recompute it, so callers must
        /// keep the two in step, and the same holds for DimStarboardPct.
        /// </summary>
        private string _dimPortPct;

        private string _dimStarboard;

        private string _dimStarboardPct;

        private string _comments;

        private string _syncId;

        /// <summary>
        /// DateTime is non-nullable, so an unset date reads as DateTime.MinValue.
        /// </summary>
        private DateTime _createdOn;
        private DateTime _modifiedOn;
        private string _createdBy;
        private string _modifiedBy;

        public int UTMId
        {
            get { return _uTMId; }
            set { SetProperty(ref _uTMId, value); }
        }

        public int UTMInspectId
        {
            get { return _uTMInspectId; }
            set { SetProperty(ref _uTMInspectId, value); }
        }

        public int ItemtypeId
        {
            get { return _itemtypeId; }
            set { SetProperty(ref _itemtypeId, value); }
        }

        public string ItemTypeName
        {
            get { return _itemTypeName; }
            set { SetProperty(ref _itemTypeName, value); }
        }

        public int JobNo
        {
            get { return _jobNo; }
            set { SetProperty(ref _jobNo, value); }
        }

        public int InspectorId
        {
            get { return _inspectorId; }
            set { SetProperty(ref _inspectorId, value); }
        }

        public int StandardId
        {
            get { return _standardId; }
            set { SetProperty(ref _standardId, value); }
        }

        public int SubcategoryId
        {
            get { return _subcategoryId; }
            set { SetProperty(ref _subcategoryId, value); }
        }

        public int CategoryId
        {
            get { return _categoryId; }
            set { SetProperty(ref _categoryId, value); }
        }

        public string SerialNumber
        {
            get { return _serialNumber; }
            set { SetProperty(ref _serialNumber, value); }
        }

        public string Representative
        {
            get { return _representative; }
            set { SetProperty(ref _representative, value); }
        }

        public string OrgThk
        {
            get { return _orgThk; }
            set { SetProperty(ref _orgThk, value); }
        }

        public string RuleThk
        {
            get { return _ruleThk; }
            set { SetProperty(ref _ruleThk, value); }
        }

        public string MaxAllowDim
        {
            get { return _maxAllowDim; }
            set { SetProperty(ref _maxAllowDim, value); }
        }

        public string GaugedPort
        {
            get { return _gaugedPort; }
            set { SetProperty(ref _gaugedPort, value); }
        }

        public string GaugedStarboard
        {
            get { return _gaugedStarboard; }
            set { SetProperty(ref _gaugedStarboard, value); }
        }

        public string DimPort
        {
            get { return _dimPort; }
            set { SetProperty(ref _dimPort, value); }
        }

        public string DimPortPct
        {
            get { return _dimPortPct; }
            set { SetProperty(ref _dimPortPct, value); }
        }

        public string DimStarboard
        {
            get { return _dimStarboard; }
            set { SetProperty(ref _dimStarboard, value); }
        }

        public string DimStarboardPct
        {
            get { return _dimStarboardPct; }
            set { SetProperty(ref _dimStarboardPct, value); }
        }

        public string Comments
        {
            get { return _comments; }
            set { SetProperty(ref _comments, value); }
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

        /// <summary>
        /// Carries no JsonProperty rename, so under Json.NET it is written as "CreatedBy", and
        /// ModifiedBy as "ModifiedBy", where the picture models use "CreatedById" and
        /// "ModifiedById".
        /// </summary>
        public string CreatedBy
        {
            get { return _createdBy; }
            set { SetProperty(ref _createdBy, value); }
        }

        public string ModifiedBy
        {
            get { return _modifiedBy; }
            set { SetProperty(ref _modifiedBy, value); }
        }
    }
}
