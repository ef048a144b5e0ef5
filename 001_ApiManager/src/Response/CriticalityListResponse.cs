/*
 * Counted response carrying criticality entries; the list stays null until a caller assigns it.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    #region Get Criticality List Response 
    public class CriticalityListResponse : BaseListResponse
    {
        public List<CriticalityModel> CriticalityList { get; set; }
    }

    #endregion
}
