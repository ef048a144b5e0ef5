/*
 * List response from BaseListResponse carrying time-sheet entries in TimeSheetList.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class TimeSheetResponse: BaseListResponse
    {
        public List<TimeSheetModel> TimeSheetList { get; set; }
    }
}
