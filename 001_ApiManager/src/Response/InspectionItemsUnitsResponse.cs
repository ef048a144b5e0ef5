/*
 * Adds a list of inspection item unit entities to the inherited base list response.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class InspectionItemsUnitsResponse : BaseListResponse
    {
        public List<InspectionItemsUnitsModel> InspItemUnitsList { get; set; }
    }
}
