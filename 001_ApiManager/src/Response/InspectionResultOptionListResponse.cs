/*
 * Counted response carrying inspection result options in InspectionPromptResultOptForMobileList,
 * null unless assigned.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class InspectionResultOptionListResponse : BaseListResponse
    {
        public List<InspectionResultOptionModel> InspectionPromptResultOptForMobileList { get; set; }
    }
}
