/*
 * Counted response carrying sections under SectionDatalist; the list stays null until assigned.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    #region Get Sections List Response

    public class SectionListResponse : BaseListResponse
    {
        public List<SectionModel> SectionDatalist { get; set; }
    }
    #endregion
}
