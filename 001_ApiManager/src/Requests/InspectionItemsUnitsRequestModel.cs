/*
 * Holds one record linking an inspection item to an inspection unit and an asset inventory entry,
 * both optional. Newtonsoft.Json attributes fix the JSON key names, along with audit names, dates
 * and user ids.
 */
using Newtonsoft.Json;
using System;

namespace ApiManager.Requests
{
    public class InspectionItemsUnitsRequestModel
    {
        
        [JsonProperty("inspectionItemsUnitsId")]
        public int InspectionItemsUnitsId { get; set; }

        [JsonProperty("itemId")]
        public int ItemId { get; set; }

        /// <summary>
        /// The JSON key inspection_UnitId, underscore included, differs from the property name, so
        /// payloads must use that key to fill InspectionUnitId.
        /// </summary>
        [JsonProperty("inspection_UnitId")]
        public int? InspectionUnitId { get; set; }

        [JsonProperty("assetInventoryId")]
        public int? AssetInventoryId { get; set; }

        [JsonProperty("syncId")]
        public string SyncId { get; set; }

        [JsonProperty("createdBy")]
        public string CreatedBy { get; set; }

        [JsonProperty("createdOn")]
        public DateTime? CreatedOn { get; set; }

        [JsonProperty("modifiedBy")]
        public string ModifiedBy { get; set; }

        [JsonProperty("modifiedOn")]
        public DateTime? ModifiedOn { get; set; }


        [JsonProperty("createdById")]
        public string CreatedById { get; set; }

        [JsonProperty("modifiedById")]
        public string ModifiedById { get; set; }

    }
}
