/*
 * Holds one corrective action raised against an item or an inspection prompt result as a bindable
 * entity that Newtonsoft.Json serializes. Each link comes as a pair: a server id that is
 * serialized and a local id marked JsonIgnore, so only server ids appear in JSON. The audit user
 * fields are renamed to CreatedById and ModifiedById on the wire.
 */
using System;
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Corrective action on an item or prompt result (table Corrective_Actions).
    /// </summary>
    public class CorrectiveActionsModel : BaseModel
    {
        private int _id;
        private int _carID;
        private int _itemID;
        private int _localItemId;
        private int? _inspectionPromptResultId;
        private int _localInspectionPromptResultId;
        private int _criticalityId;
        private int _status;
        private DateTime _activeSince;
        private string _createdBy;
        private string _modifiedBy;
        private DateTime _createdOn;
        private DateTime _modifiedOn;

        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        /// <summary>
        /// The lower-case name is used as it stands for JSON, so the serialized key is carID.
        /// </summary>
        public int carID
        {
            get { return _carID; }
            set { SetProperty(ref _carID, value); }
        }
        public int ItemID
        {
            get { return _itemID; }
            set { SetProperty(ref _itemID, value); }
        }
        [JsonIgnore]
        public int LocalItemId
        {
            get { return _localItemId; }
            set { SetProperty(ref _localItemId, value); }
        }
        /// <summary>
        /// Null when the action has no prompt result; its local counterpart is a plain int that
        /// reads 0 instead and is left out of JSON.
        /// </summary>
        public int? InspectionPromptResultId
        {
            get { return _inspectionPromptResultId; }
            set { SetProperty(ref _inspectionPromptResultId, value); }
        }
        [JsonIgnore]
        public int LocalInspectionPromptResultId
        {
            get { return _localInspectionPromptResultId; }
            set { SetProperty(ref _localInspectionPromptResultId, value); }
        }
        public int CriticalityId
        {
            get { return _criticalityId; }
            set { SetProperty(ref _criticalityId, value); }
        }
        /// <summary>
        /// Declared here beside its property, apart from the other fields; it has no JsonIgnore, so
        /// it is still serialized.
        /// </summary>
        private int _jobNo;
        /// <summary>The job a new draft action is raised in; Corrective_Actions has no such column.</summary>
        public int JobNo
        {
            get { return _jobNo; }
            set { SetProperty(ref _jobNo, value); }
        }
        /// <summary>
        /// Status is a bare int; no code here ties it to CorrectiveActionStatusModel ids.
        /// </summary>
        public int Status
        {
            get { return _status; }
            set { SetProperty(ref _status, value); }
        }
        /// <summary>
        /// ActiveSince is a plain DateTime and reads DateTime.MinValue until set.
        /// </summary>
        public DateTime ActiveSince
        {
            get { return _activeSince; }
            set { SetProperty(ref _activeSince, value); }
        }
        [JsonProperty("CreatedById")]
        public string CreatedBy
        {
            get { return _createdBy; }
            set { SetProperty(ref _createdBy, value); }
        }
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
