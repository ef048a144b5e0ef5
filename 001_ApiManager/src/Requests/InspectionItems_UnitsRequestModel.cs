/*
 * Links one inspection item to one inspection unit by their int ids, with sync and audit fields
 * and no JSON attributes.
 */
using System;

namespace ApiManager.Requests
{
    public class InspectionItems_UnitsRequestModel
    {
        public int InspectionItemsUnitsId { get; set; }
        public int ItemId { get; set; }
        public int InspectionUnitId { get; set; }
        public string SyncId { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime ModifiedOn { get; set; }
    }
}
