/*
 * Counted response with standards plus deleted record ids; neither list has an initializer.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    #region Standards List Response

    public class StandardsListResponse : BaseListResponse
    {
        public List<StandardModel> Standards { get; set; }
        public List<int> DeletedRecordsId { get; set; }
    }

    #endregion
}
