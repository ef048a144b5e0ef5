/*
 * Adds a list of RA category entities to the inherited base list response.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class RACategoryListResponse : BaseListResponse
    {
        public  List<RACategoryModel> RACategories { get; set; }
    }
}
