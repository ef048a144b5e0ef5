/*
 * Holds one client as a bindable entity that Newtonsoft.Json can write and read. The audit user
 * fields are renamed in JSON, so the C# names and the wire names differ.
 */
using System;
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Client row (table Clients); ClientID is the server id and Id the local key.
    /// </summary>
    public class ClientModel : BaseModel
    {
        private int _id;
        private int _clientID;
        private string _clientName;
        private string _createdBy;
        private string _modifiedBy;
        private DateTime _createdOn;
        private DateTime _modifiedOn;

        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        public int ClientID
        {
            get { return _clientID; }
            set { SetProperty(ref _clientID, value); }
        }
        public string ClientName
        {
            get { return _clientName; }
            set { SetProperty(ref _clientName, value); }
        }
        /// <summary>
        /// Serialized under CreatedById and ModifiedById, so JSON that uses the names CreatedBy or
        /// ModifiedBy will not fill these properties.
        /// </summary>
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
        /// <summary>
        /// CreatedOn and ModifiedOn are plain DateTime, so they read DateTime.MinValue when never
        /// set or missing from JSON.
        /// </summary>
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
