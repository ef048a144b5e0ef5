/*
 * Carries one corrective action between client and API as JSON, with each serialized key pinned by
 * a JsonProperty attribute so renaming a C# property leaves the wire format unchanged. Dates are
 * plain strings, so no date parsing or formatting happens in this type; whatever text the sender
 * supplies is passed through.
 */
using Newtonsoft.Json;

namespace ApiManager.Requests
{
    public class CorrectiveActionRequestModel
    {
        /// <summary>
        /// Excluded from JSON in both directions, so it holds only a value assigned in code and is
        /// lost on a round trip through the API.
        /// </summary>
        [JsonIgnore]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "syncId")]
        public string SyncId { get; set; }
        [JsonProperty(PropertyName = "jobNo")]
        public string JobNo { get; set; }
        /// <summary>
        /// Unlike the string identifiers around it, this is an int, so a missing key leaves it at
        /// 0.
        /// </summary>
        [JsonProperty(PropertyName = "carID")]
        public int carID { get; set; }
        [JsonProperty(PropertyName = "itemID")]
        public string ItemID { get; set; }
        [JsonProperty(PropertyName = "inspectionPromptResultId")]
        public string InspectionPromptResultId { get; set; }
        [JsonProperty(PropertyName = "observation")]
        public string Observation { get; set; }
        /// <summary>
        /// The JSON key is matched exactly as spelled here; changing it breaks the exchange with
        /// the other side.
        /// </summary>
        [JsonProperty(PropertyName = "recomendedActions")]
        public string RecomendedActions { get; set; }
        [JsonProperty(PropertyName = "status")]
        public int status { get; set; }
        [JsonProperty(PropertyName = "criticalityId")]
        public string CriticalityId { get; set; }
        [JsonProperty(PropertyName = "comments")]
        public string Comments { get; set; }
        [JsonProperty(PropertyName = "createdOn")]
        public string CreatedOn { get; set; }
        [JsonProperty(PropertyName = "modifiedOn")]
        public string ModifiedOn { get; set; }
        [JsonProperty(PropertyName = "activeSince")]
        public string ActiveSince { get; set; }
        /// <summary>
        /// Serialized under "createdById", not "createdBy", as is ModifiedBy below.
        /// </summary>
        [JsonProperty(PropertyName = "createdById")]
        public string CreatedBy { get; set; }
        [JsonProperty(PropertyName = "modifiedById")]
        public string ModifiedBy { get; set; }
        /// <summary>
        /// An int that reads 0 when the key is absent from incoming JSON.
        /// </summary>
        [JsonProperty(PropertyName = "actionNumber")]
        public int ActionNumber { get; set; }
    }
}
