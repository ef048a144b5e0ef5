/*
 * Adds a list of suspect-area entities to what BaseListResponse provides; the list is null unless
 * set or deserialized.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class SuspectAreaListResponse : BaseListResponse
    {
        public List<SuspectAreaModel> suspectAreaList { get; set; }
    }
}
