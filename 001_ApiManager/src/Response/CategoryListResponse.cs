/*
 * Counted response carrying the category list, null unless assigned.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class CategoryListResponse : BaseListResponse
    { 
        public List<CategoryModel> CategoryList { get; set; }
    }
}
