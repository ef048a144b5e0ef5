/*
 * Holds one inspector's logged hours as nullable decimals, split into rope and other work under
 * the OS and OF groups plus training. It also derives read-only rope, other and grand totals from
 * these fields, alongside the audit, sync and flag fields.
 */
using System;

namespace ApiManager.Requests
{
    public class IRATAHoursRequestModel
    {
        public int IRATAExpId { get; set; }
        public int InspectorId { get; set; }
        public string InspectorName { get; set; }
        /// <summary>
        /// Each hour field may be null, and the computed totals treat null as 0. For example,
        /// OS_RopeHrs 3.5 with OF_RopeHrs null gives TotalRopeHrs 3.5. Adding OS_OtherHrs 2 and
        /// TrainingHrs 1 then gives TotalHrs 6.5.
        /// </summary>
        public decimal? OS_RopeHrs { get; set; }
        public decimal? OS_OtherHrs { get; set; }
        public decimal? OF_RopeHrs { get; set; }
        public decimal? OF_OtherHrs { get; set; }
        public decimal? TrainingHrs { get; set; }
        public string Details { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string CreatedBy { get; set; }
        public string SyncId { get; set; }
        public int IsUpdated { get; set; }
        public int IsDeleted { get; set; }

        public string ModifiedBy { get; set; }

        // Total Rope Hours Calculation
        public decimal TotalRopeHrs => (OS_RopeHrs ?? 0) + (OF_RopeHrs ?? 0);

        // Total Other Hours Calculation
        public decimal TotalOtherHrs => (OS_OtherHrs ?? 0) + (OF_OtherHrs ?? 0);

        // Grand Total Calculation (including training)
        public decimal TotalHrs => (OS_RopeHrs ?? 0) + (OF_RopeHrs ?? 0) +
                                  (OS_OtherHrs ?? 0) + (OF_OtherHrs ?? 0) +
                                  (TrainingHrs ?? 0);
    }
}
