/*
 * Represents one location on a rig, keyed locally by LocalId and on the server by Id, with setters
 * routed through BaseModel.SetProperty. LocalId is excluded from JSON, and the audit dates are
 * nullable.
 */
using System;
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Location on a rig (table InternalRigLocation); LocalId is the local key, Id the server id.
    /// </summary>
    public class InternalRigLocationModel : BaseModel
    {
        /// <summary>
        /// Device-side key; [JsonIgnore] means a location built from JSON has 0 here until local
        /// code sets it.
        /// </summary>
        private int _localId;
        private int _id;
        private string _name;
        /// <summary>
        /// Rig link as a non-nullable int, reading 0 when unset.
        /// </summary>
        private int _rigId;
        /// <summary>
        /// Nullable audit dates, so unset values serialize as null rather than DateTime.MinValue.
        /// </summary>
        private DateTime? _createdOn;
        private DateTime? _modifiedOn;
        private string _createdBy;
        private string _modifiedBy;

        /// <summary>
        /// Excluded from JSON both when writing and when reading.
        /// </summary>
        [JsonIgnore]
        public int LocalId
        {
            get { return _localId; }
            set { SetProperty(ref _localId, value); }
        }
        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }
        public int RigId
        {
            get { return _rigId; }
            set { SetProperty(ref _rigId, value); }
        }
        public DateTime? CreatedOn
        {
            get { return _createdOn; }
            set { SetProperty(ref _createdOn, value); }
        }
        public DateTime? ModifiedOn
        {
            get { return _modifiedOn; }
            set { SetProperty(ref _modifiedOn, value); }
        }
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
