/*
 * Describes one standard with its type and item type, each given as both an id and a name, and
 * marks local-only records with a JSON-ignored IsNew flag.
 */
using System;
using Newtonsoft.Json;

namespace ApiManager.Requests
{
    public class StandardRequestModel
    {
        public int StandardID { get; set; }
        public int Standardtypeid { get; set; }
        public string StandardTypeName { get; set; }
        public string Name { get; set; }
        public int ItemtypeID { get; set; }
        public string ItemTypeName { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        public int SyncId { get; set; }
        /// <summary>
        /// Not serialized, so after deserialization it is false.
        /// </summary>
        [JsonIgnore]
        public bool IsNew { get; set; }
        /// <summary>
        /// Serialized as "CreatedById" and "ModifiedById", so the JSON keys differ from the
        /// property names.
        /// </summary>
        [JsonProperty(PropertyName = "CreatedById")]
        public string CreatedBy { get; set; }
        [JsonProperty(PropertyName = "ModifiedById")]
        public string ModifiedBy { get; set; }
    }
}
