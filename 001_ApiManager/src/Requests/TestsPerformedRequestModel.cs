/*
 * Carries one performed-test record for a request, with Newtonsoft.Json naming each property by
 * its JsonProperty attribute.
 */
using System;
using Newtonsoft.Json;

namespace ApiManager.Requests
{
    public class TestsPerformedRequestModel
    {
        /// <summary>
        /// Ignored by Newtonsoft.Json, so it never appears in the JSON.
        /// </summary>
        [JsonIgnore]
        public int LocalTestId { get; set; }

        [JsonProperty("testId")]
        public int TestId { get; set; }

        [JsonProperty("testName")]
        public string TestName { get; set; }

        [JsonProperty("syncId")]
        public string SyncId { get; set; }

        [JsonProperty("createdById")]
        public string CreatedBy { get; set; }

        [JsonProperty("modifiedById")]
        public string ModifiedBy { get; set; }

        /// <summary>
        /// Non-nullable, so an unset value is sent as DateTime.MinValue.
        /// </summary>
        [JsonProperty("createdOn")]
        public DateTime CreatedOn { get; set; }

        [JsonProperty("modifiedOn")]
        public DateTime ModifiedOn { get; set; }

    }
}
