/*
 * Counted response with standard types and a separate list of deleted record ids, both null unless
 * assigned.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    #region Standard Types List Response

    public class StandardTypesListResponse : BaseListResponse
    {
        public List<StandardTypeModel> StandardTypes { get; set; }
        public List<int> DeletedRecordsId { get; set; }
    }
    #endregion
}
