/*
 * Counted response with inspectors under the lower-case property inspectorList, which also names
 * the JSON key.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    #region Inspector List Response

    public class InspectorListResponse : BaseListResponse
    {
        public List<InspectorModel> inspectorList { get; set; }
    }

    #endregion
}
