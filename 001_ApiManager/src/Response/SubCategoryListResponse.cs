/*
 * Counted response carrying subcategories; SubCategoryList is null unless assigned.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class SubCategoryListResponse : BaseListResponse
    {
        public List<SubCategoryModel> SubCategoryList { get; set; }
    }
}
