/*
 * Holds one daily meeting record as plain properties with no JSON attributes, so any serialized
 * names come from the property names and the serializer's settings. Most measures, such as
 * percentages and day counts, are strings, so no numeric checks or conversions happen here.
 */
using System;

namespace ApiManager.Requests
{
    public class DailyMeetingsRequestModel
    {
        public int DailyMeetingId { get; set; }
        /// <summary>
        /// Nullable, so null means no date was supplied rather than DateTime.MinValue.
        /// </summary>
        public DateTime? MeetingDate { get; set; }
        public string Activity { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// A non-nullable int that stays 0 when no job is set.
        /// </summary>
        public int JobId { get; set; } 
        public string SyncId { get; set; }
        public string WorkScope { get; set; }
        public string ConReport { get; set; }
        public string AddWork { get; set; }
        public string Delays { get; set; }
        public string PctWorkscope { get; set; }
        public string AlloctDays { get; set; }
        public string OnSiteDays { get; set; }
        public string EstTime { get; set; }
        public string ChargedEqup { get; set; }
        public string Toolbox { get; set; }
        public string TimeKeep { get; set; }
        public string PerformSwp { get; set; }
        public DateTime? CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
    }
}
