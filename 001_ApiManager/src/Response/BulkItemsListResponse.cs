/*
 * Counted response carrying a list of bulk inspection items; the list stays null unless set.
 */
using DORVERIX.Entities;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class BulkItemsListResponse : BaseListResponse
    {
        public List<BulkItemResponse> InspectionItems { get; set; }
    }
}
