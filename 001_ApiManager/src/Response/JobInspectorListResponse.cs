/*
 * Counted response carrying job inspector entries; JobInspectorList is null unless a caller
 * assigns it.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    #region Job Inspector List Response

    public class JobInspectorListResponse : BaseListResponse
    {
        public List<JobInspectorModel> JobInspectorList { get; set; }
    }

    #endregion
}
