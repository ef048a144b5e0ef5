/*
 * Counted response carrying pipe inspection tools; the list is null unless assigned.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class PipeInspectionToolListResponse : BaseListResponse
    {
        public List<PipeInspectionToolModel> PipeInspectionToolList { get; set; }
    }
}
