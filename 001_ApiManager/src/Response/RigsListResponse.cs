/*
 * Counted response carrying rigs; Rigs stays null unless assigned.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class RigsListResponse : BaseListResponse
    {
        public List<RigModel> Rigs { get; set; }
    }
}
