/*
 * Counted response with category types under the property CategoryTypMobileList, which is also its
 * JSON key.
 */
using DORVERIX.Entities;
using System;
using System.Collections.Generic;

namespace ApiManager.Response
{
    #region Category Type List Response
    
    public class CategoryTypeListResponse : BaseListResponse
    {
        public List<CategoryTypeModel> CategoryTypMobileList { get; set; }
    }

    #endregion
}
