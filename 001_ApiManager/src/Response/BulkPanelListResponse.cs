/*
 * Returns panels with optional report and structure links and thickness values.
 */
using System.Collections.Generic;

namespace ApiManager.Response
{
    /// <summary>
    /// Derives from BaseResponse, not BaseListResponse, so it carries no TotalRecords count.
    /// </summary>
    public class BulkPanelListResponse : BaseResponse
    {
        public List<PanelListResponse> PanelList { get; set; }
    }
    public class PanelListResponse
    {
        public int PanelId { get; set; }
        public int? ReportId { get; set; }
        public int? StructureId { get; set; }
        public string PanelName { get; set; }
        /// <summary>
        /// Each thickness and its _F counterpart are independent nullable decimals; nothing here
        /// derives one from another.
        /// </summary>
        public decimal? AsBuiltThickness { get; set; }
        public decimal? ReassessmentThickness { get; set; }
        public decimal? AsBuiltThickness_F { get; set; }
        public decimal? ReassessmentThickness_F { get; set; }
        public string SyncId { get; set; }
    }
}
