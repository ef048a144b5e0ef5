/*
 * Carries one UTM inspection of an item as a flat data object with automatic properties and no
 * logic.
 */
using System;

namespace ApiManager.Requests
{
    /// <summary>
    /// UTM item inspection sent to the server, copied by property name from UTMInspectionModel.
    /// </summary>
    public class UTMInspRequestModel
    {
        public int UTMId { get; set; }
        public int UTMInspectId { get; set; }
        public int RigId { get; set; }
        public int ItemtypeId { get; set; }
        public string ItemTypeName { get; set; }
        public int JobNo { get; set; }
        public int InspectorId { get; set; }
        /// <summary>
        /// StandardId, like CategoryId and the other ids here, is a plain int, so an unset value
        /// reads 0 rather than null, unlike the nullable StandardId of the UTG inspection request.
        /// </summary>
        public int StandardId { get; set; }
        public int SubcategoryId { get; set; }
        public int CategoryId { get; set; }
        public string SerialNumber { get; set; }
        public string Representative { get; set; }
        /// <summary>
        /// Thickness and diminution figures, including the port and starboard percentages, are
        /// stored as text; nothing here computes DimPortPct from DimPort.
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
        public string SyncId { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
    }
}
