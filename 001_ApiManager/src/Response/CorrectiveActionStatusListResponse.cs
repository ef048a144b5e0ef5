/*
 * Counted response carrying corrective action statuses; the list is null unless assigned.
 */
using System.Collections.Generic;
using DORVERIX.Entities;
using Newtonsoft.Json;

namespace ApiManager.Response
{
    public class CorrectiveActionStatusListResponse : BaseListResponse
    {
        public List<CorrectiveActionStatusModel> CorrectiveActionStatuses { get; set; }
    }
}
