/*
 * Holds one time-sheet entry for a job; nullable members may be left unset.
 */
using System;

namespace ApiManager.Requests
{
    public class TimeSheetRequestModel
    {
        public int TimeSheetId { get; set; }
        /// <summary>
        /// Nullable, unlike CreatedOn, so an entry may carry no date.
        /// </summary>
        public DateTime? Date { get; set; }
        /// <summary>
        /// FromTime and ToTime are plain strings; nothing here checks their format.
        /// </summary>
        public string FromTime { get; set; }
        public string ToTime { get; set; }
        public string Activity { get; set; }
        public string Comments { get; set; }
        public byte[] ClientRepresentativeSignature { get; set; }
        public byte[] InspectorSignature { get; set; }
        public int? InspectorId { get; set; }
        public string Shift { get; set; }
        public int JobId { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
        public string SyncId { get; set; }
        /// <summary>
        /// IsUpdated and IsDeleted are ints rather than bools and start at zero unless set.
        /// </summary>
        public int IsUpdated { get; set; }
        public int IsDeleted { get; set; }
    }
}
