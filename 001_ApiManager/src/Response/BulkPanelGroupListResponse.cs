/*
 * Returns panel groups in a counted response; each group ties a name to a structure and carries
 * audit fields and a sync id.
 */
using System;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class BulkPanelGroupListResponse : BaseListResponse
    {
        public List<PanelGroupResponse> PanelGroupList { get; set; }
    }

    public class PanelGroupResponse
    {
        public int PanelGroupId { get; set; }
        public int StructureId { get; set; }
        public string GroupName { get; set; }
        /// <summary>
        /// Non-nullable dates default to DateTime.MinValue when absent.
        /// </summary>
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
        public string SyncId { get; set; }
    }
}
