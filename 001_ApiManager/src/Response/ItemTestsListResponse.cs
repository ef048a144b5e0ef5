/*
 * List response that adds the item-test records to the BaseListResponse members.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class ItemTestsListResponse: BaseListResponse
    {
        public List<ItemTestsModel> ItemTestsList { get;set;}
    }
}
