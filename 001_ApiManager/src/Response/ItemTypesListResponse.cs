/*
 * Counted response with item types plus a separate list of ids for deleted records.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    #region Item Types List Response

    public class ItemTypesListResponse : BaseListResponse
    {
        public List<ItemTypeModel> ItemTypes { get; set; }
        public List<int> DeletedRecordsId { get; set; }
    }

    #endregion
}
