/*
 * Holds one work scope entry for a job, optionally tied to a daily meeting. The estimated days,
 * spent days, remaining days and percent completed are separate nullable decimals.
 */
using System;

namespace ApiManager.Requests
{
    public class WorkScopeRequestModel
    {
        public int WorkScopeId { get; set; }

  
        public int? DailyMeetingId { get; set; }

        public int JobNo { get; set; }

        public string WorkScope { get; set; }

        public decimal? EstDaysOnTask { get; set; }

        public decimal? DaysOnTask { get; set; }

        /// <summary>
        /// Nothing here derives DaysRemaining or PctCompleted from the other day counts, so
        /// whatever the sender supplies is stored as is.
        /// </summary>
        public decimal? DaysRemaining { get; set; }

        public decimal? PctCompleted { get; set; }

        public DateTime CreatedOn { get; set; }

        public DateTime? ModifiedOn { get; set; }

        public string CreatedBy { get; set; }

        public string ModifiedBy { get; set; }

        public string SyncId { get; set; }
        public int IsUpdated { get; set; }
        public int IsDeleted { get; set; }




    }
}
