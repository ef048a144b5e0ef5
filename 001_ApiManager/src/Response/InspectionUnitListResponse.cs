/*
 * Counted response wrapping inspection units; the list is null unless assigned.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class InspectionUnitListResponse : BaseListResponse
    {
        public List<InspectionUnitModel> InspectionUnitList { get; set; }
    }
}
