/*
 * Adds a list of crane lifting media entities to the inherited base list response.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class BulkCraneMediaListResponse:BaseListResponse
    {
        public List<CraneLiftingMediaModel> CraneLiftingMediaList { get; set; }
    }
}
