/*
 * Describes one location tied to a rig and a client, with a local Id, a server LocationId and an
 * InternalRigLocationId. LocalInternalLocationId is the only member excluded from JSON, so it is
 * never sent or filled from a payload. All setters route through SetProperty of BaseModel, and the
 * audit dates are DateTime.
 */
using System;
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Inspection location (table Location); Id is the local key, LocationId the server id.
    /// </summary>
    public class LocationModel : BaseModel
    {
        private int _id;
        private int _locationId;
        private string _locationName;
        private int _rigId;
        private int _clientId;
        private int _internalRigLocationId;
        private int _localInternalLocationId;
        private string _createdBy;
        private string _modifiedBy;
        private DateTime _createdOn;
        private DateTime _modifiedOn;

        /// <summary>
        /// Id and LocationId are separate ints; both default to 0 and neither is derived from the
        /// other here.
        /// </summary>
        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        public int LocationId
        {
            get { return _locationId; }
            set { SetProperty(ref _locationId, value); }
        }
        public string LocationName
        {
            get { return _locationName; }
            set { SetProperty(ref _locationName, value); }
        }
        public int RigId
        {
            get { return _rigId; }
            set { SetProperty(ref _rigId, value); }
        }
        public int ClientId
        {
            get { return _clientId; }
            set { SetProperty(ref _clientId, value); }
        }
        /// <summary>
        /// InternalRigLocationId has the same name and int type as
        /// JobLocationModel.InternalRigLocationId.
        /// </summary>
        public int InternalRigLocationId
        {
            get { return _internalRigLocationId; }
            set { SetProperty(ref _internalRigLocationId, value); }
        }
        /// <summary>
        /// Excluded from JSON both ways, so a location deserialized from a payload reads 0 here.
        /// </summary>
        [JsonIgnore]
        public int LocalInternalLocationId
        {
            get { return _localInternalLocationId; }
            set { SetProperty(ref _localInternalLocationId, value); }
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
