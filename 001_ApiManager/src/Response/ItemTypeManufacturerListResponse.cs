/*
 * Counted response carrying ItemTypeManufacturerModel entries in ItemType_M_List, null until
 * assigned.
 */
using DORVERIX.Entities;
using System;
using System.Collections.Generic;

namespace ApiManager.Response
{
    #region Item Type Manufacturer List Response

    public class ItemTypeManufacturerListResponse : BaseListResponse
    {
        public List<ItemTypeManufacturerModel> ItemType_M_List { get; set; }
    }

    #endregion
}
