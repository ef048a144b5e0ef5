using System.Collections.Generic;
using DORVERIX.Entities;

namespace ApiManager.Response
{
    /// <summary>
    /// UTG item inspection rows; the list property name includes underscores and must match the
    /// JSON key.
    /// </summary>
    public class BulkUTGItemsListResponse : BaseListResponse
    {
        public List<UTGInspectionModel> UTG_Item_InspectionsList { get; set; }
    }
}
