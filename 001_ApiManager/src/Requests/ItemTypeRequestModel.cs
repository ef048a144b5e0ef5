/*
 * Describes an item type with its category ids and audit fields, and fills every member with a
 * default in its constructor.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ApiManager.Requests
{
    public class ItemTypeRequestModel
    {
        public int ItemTypeID { get; set; }
        /// <summary>
        /// Serialized as "ItemTypeName" although the C# property is Name.
        /// </summary>
        [JsonProperty(PropertyName = "ItemTypeName")]
        public string Name { get; set; }
        public List<int> CategoryId { get; set; }
        public int CategoryTypeId { get; set; }
        public Boolean IsContainsSections { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
        public int SyncId { get; set; }
        /// <summary>
        /// Excluded from JSON, so it is set only by code and stays false after deserialization.
        /// </summary>
        [JsonIgnore]
        public bool IsNew { get; set; }
        
        /// <summary>
        /// Newtonsoft calls this parameterless constructor and then sets only the keys that are
        /// present, so absent keys keep these defaults, such as an empty name, an empty CategoryId
        /// list and a SyncId of 0.
        /// </summary>
        public ItemTypeRequestModel() 
        {
            ItemTypeID = 0;
            Name = "";
            CategoryId = new List<int>();
            CategoryTypeId = 0;
            IsContainsSections = false;
            // Both timestamps take local time at construction, so a new object carries the time it
            // was created, not a time from the server.
            CreatedOn = DateTime.Now;
            ModifiedOn = DateTime.Now;
            CreatedBy = "";
            ModifiedBy = "";
            SyncId = 0;
    }
    }
}
