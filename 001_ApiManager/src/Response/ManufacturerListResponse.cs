/*
 * Counted response carrying manufacturers under ManufactureList; the list stays null until
 * assigned.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    #region Manufacturer List Response

    public class ManufacturerListResponse : BaseListResponse
    {
        public List<ManufacturerModel> ManufactureList { get; set; }
    }

    #endregion
}
