/*
 * Describes one structure component for an item type, with a local-only id that is kept out of the
 * JSON.
 */
using Newtonsoft.Json;
using System;

namespace ApiManager.Requests
{
    public class StructureRequestModel
    {
        /// <summary>
        /// Excluded from JSON in both directions; StructureId below is the id that is exchanged
        /// with the API.
        /// </summary>
        [JsonIgnore]
        public int LocalStructureId { get; set; }
        public int StructureId { get; set; }
        public int ItemtypeId { get; set; } 
        public string StructureName { get; set; }
        public string ComponentType { get; set; }
        public string StiffenerType { get; set; }
        /// <summary>
        /// Nullable int, unlike the string JobNo on other request models, so null means no job.
        /// </summary>
        public int? JobNo { get; set; }
        public string Code { get; set; }
        public string Side { get; set; }
        /// <summary>
        /// Nullable timestamps, so a missing value stays null rather than DateTime.MinValue.
        /// </summary>
        public DateTime? CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
        public string SyncId { get; set; }
    }
}
