/*
 * Counted response carrying internal rig locations; InternalRigLocationList stays null until
 * assigned, so consumers must check it.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    #region Get InternalRig Locations List Response

    public class InternalRigLocationListResponse : BaseListResponse
    {
        public List<InternalRigLocationModel> InternalRigLocationList { get; set; }
    }

    #endregion
}
