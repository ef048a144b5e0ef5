/*
 * Describes a manufacturer and its links to item types, with a JSON-ignored IsNew marker for local
 * use.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ApiManager.Requests
{
    public class ManufacturerRequestModel
    {
        public int ManufactureId { get; set; }
        public string ManufactureName { get; set; }
        public string Address { get; set; }
        public int SyncId { get; set; }
        /// <summary>
        /// Not serialized, so it holds only a value set in code and is lost on a round trip.
        /// </summary>
        [JsonIgnore]
        public bool IsNew { get; set; }
        /// <summary>
        /// Two ways of linking item types: bare ids here and full link records in the next list.
        /// Neither list is initialized, so both are null unless set.
        /// </summary>
        public List<int> ItemTypeIdList { get; set; }
        public List<ItemTypeManufacturerRequest> ItemTypeManufacturer { get; set; }
    }
    public class ItemTypeManufacturerRequest
    {
        public int ItemTypeManufactureId { get; set; }
        public int ManufactureId { get; set; }
        public int ItemTypeId { get; set; }
        public string ManufactureName { get; set; }
        public string ItemTypeName { get; set; }
    }
}
