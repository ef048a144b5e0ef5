/*
 * Adds a list of well entities to what BaseListResponse provides; the list is null unless set or
 * deserialized.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class WellListResponse : BaseListResponse
    {
        public List<WellModel> WellList { get; set; }
    }
}
