/*
 * Adds a list of SOP entities to what BaseListResponse provides; the list is null unless set or
 * deserialized.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class SOPListResponse : BaseListResponse
    {
        public List<SOPModel> sopList { get; set; }
    }
}
