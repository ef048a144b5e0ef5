/*
 * List response from BaseListResponse carrying UTI items in ItemsList.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class UTIItemsListResponse:BaseListResponse
    {
        public List<UTIItemsModel> ItemsList { get; set; }
    }
}
