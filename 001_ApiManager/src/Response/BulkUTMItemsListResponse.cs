/*
 * Returns UTM item inspection rows in a counted response; each row holds gauged and diminution
 * values as strings with optional job, inspector, standard and category links.
 */
using System;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class BulkUTMItemsListResponse : BaseListResponse
    {
        public List<BulkUTMItemResponse> UTM_Item_InspectionsList { get; set; }
    }

    public class BulkUTMItemResponse
    {
        /// <summary>
        /// UTMId is the only non-nullable int; every other id here is nullable and stays null when
        /// absent.
        /// </summary>
        public int UTMId { get; set; }
        public int? UTMInspectId { get; set; }
        public int? ItemtypeId { get; set; }
        public string SerialNumber { get; set; }
        public string Representative { get; set; }
        /// <summary>
        /// Thickness, diminution and percentage values are plain strings, so no numeric checks or
        /// unit conversion happen here.
        /// </summary>
        public string OrgThk { get; set; }
        public string RuleThk { get; set; }
        public string MaxAllowDim { get; set; }
        public string GaugedPort { get; set; }
        public string GaugedStarboard { get; set; }
        public string DimPort { get; set; }
        public string DimPortPct { get; set; }
        public string DimStarboard { get; set; }
        public string DimStarboardPct { get; set; }
        public string Comments { get; set; }
        public int? JobNo { get; set; }
        public int? InspectorId { get; set; }
        public int? StandardId { get; set; }
        public int? SubcategoryId { get; set; }
        public int? CategoryId { get; set; }
        public string SyncId { get; set; }
        /// <summary>
        /// IsUpdated and IsDeleted are nullable ints rather than bools.
        /// </summary>
        public int? IsUpdated { get; set; }
        public int? IsDeleted { get; set; }
        public DateTime? CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
        public string ItemTypeName { get; set; }
    }
}
