/*
 * Counted response carrying locations; LocationList is null unless assigned.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class LocationsResponse : BaseListResponse
    {
        public List<LocationModel> LocationList { get; set; }
    }
}
