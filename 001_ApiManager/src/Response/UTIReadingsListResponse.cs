/*
 * List response from BaseListResponse carrying UTI readings in UTIReadingList.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class UTIReadingsListResponse : BaseListResponse
    {
        public List<UTIReadingsModel> UTIReadingList { get; set; }
    }
}
