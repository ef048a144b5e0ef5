/*
 * Adds a list of RA equipment type entities to the inherited base list response.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class RAEquipTypeListResponse:BaseListResponse
    {
        public  List<RAEquipTypeModel> RAEquipTypes { get; set; }
    }
}
