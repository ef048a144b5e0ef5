/*
 * Counted response wrapping inspection item units; the list is null unless assigned.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class InspectionItems_UnitsListResponse : BaseListResponse
    {
        public List<InspectionItemsUnitsModel> InspectionItems_UnitsList { get; set; }
    }
}
