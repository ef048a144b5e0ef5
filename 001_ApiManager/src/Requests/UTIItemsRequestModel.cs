/*
 * Holds one UTI item definition with an active flag and change-tracking fields.
 */
using Newtonsoft.Json;
using System;

namespace ApiManager.Requests
{
    public class UTIItemsRequestModel
    {
        public int UTIItemId { get; set; }
        public string ItemName { get; set; }
        public bool IsActive { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
        public string SyncId { get; set; }
        /// <summary>
        /// IsUpdated and IsDeleted are ints, not bools; both start at zero unless set.
        /// </summary>
        public int IsUpdated { get; set; }
        public int IsDeleted { get; set; }
    }
}
