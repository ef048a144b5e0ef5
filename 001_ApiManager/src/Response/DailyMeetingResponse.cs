/*
 * Two counted responses hold daily meetings; they differ only in list property name,
 * DailyMeetingList versus dailyMeetingsList, which also sets their JSON keys.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class DailyMeetingResponse : BaseListResponse
    {
        public List<DailyMeetingModel> DailyMeetingList { get; set; }
    }


    #region Get Daily Meetings List Response 

    public class DailyMeetingsList : BaseListResponse
    {
        public List<DailyMeetingModel> dailyMeetingsList { get; set; }
    }
    #endregion
}
