/*
 * Carries one item-to-test link for a request; Newtonsoft.Json writes each property under its
 * JsonProperty name.
 */
using System;
using Newtonsoft.Json;

namespace ApiManager.Requests
{
    public class ItemTestRequestModel
    {
        /// <summary>
        /// JsonIgnore leaves this id out of serialized and deserialized JSON.
        /// </summary>
        [JsonIgnore]
        public int LocalTestId { get; set; }

        [JsonProperty("itemTestId")]
        public int ItemTestId { get; set; }

        [JsonProperty("itemId")]
        public int ItemId { get; set; }

        [JsonProperty("testId")]
        public int TestId { get; set; }

        [JsonProperty("localItemId")]
        public string LocalItemId { get; set; }

        [JsonProperty("syncId")]
        public string SyncId { get; set; }

        /// <summary>
        /// Serialized as createdById, not createdBy; ModifiedBy is likewise sent as modifiedById.
        /// </summary>
        [JsonProperty("createdById")]
        public string CreatedBy { get; set; }

        [JsonProperty("modifiedById")]
        public string ModifiedBy { get; set; }

        [JsonProperty("createdOn")]
        public DateTime CreatedOn { get; set; }

        [JsonProperty("modifiedOn")]
        public DateTime ModifiedOn { get; set; }

    }
}
