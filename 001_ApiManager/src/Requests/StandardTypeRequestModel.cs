/*
 * Describes one standard type with a CurrentInspection flag, an int sync id and audit fields, and
 * renames the audit properties on the wire.
 */
using System;
using Newtonsoft.Json;

namespace ApiManager.Requests
{
    public class StandardTypeRequestModel
    {
        public int Id { get; set; }
        public int StandardID { get; set; }
        public string StandardName { get; set; }
        public Boolean CurrentInspection { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        public int SyncId { get; set; }
        /// <summary>
        /// Excluded from JSON, so it is false after deserialization and only code sets it.
        /// </summary>
        [JsonIgnore]
        public bool IsNew { get; set; }
        /// <summary>
        /// Serialized as "CreatedById" and "ModifiedById" instead of the property names.
        /// </summary>
        [JsonProperty(PropertyName = "CreatedById")]
        public string CreatedBy { get; set; }
        [JsonProperty(PropertyName = "ModifiedById")]
        public string ModifiedBy { get; set; }
    }
}
