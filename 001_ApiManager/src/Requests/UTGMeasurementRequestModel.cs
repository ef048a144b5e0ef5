/*
 * Carries one thickness measurement point of a UTG inspection as a flat data object; it is the
 * element type of UTGInspectionRequestModel.UTGMeasurements.
 */
using System;

namespace ApiManager.Requests
{
    /// <summary>
    /// UTG thickness measurement sent to the server, copied by name from UTGMeasurementModel.
    /// </summary>
    public class UTGMeasurementRequestModel
    {
        public int UTGMeasurementId { get; set; }
        public int UTGInspectionId { get; set; }
        public string SerialNumber { get; set; }
        public string PointNPosition { get; set; }
        public string Drawing { get; set; }
        public string CorrosionLoop { get; set; }
        public string Piping { get; set; }
        /// <summary>
        /// Thickness, difference, rate and life values are text, so no numeric check or unit
        /// conversion happens here.
        /// </summary>
        public string TNominal { get; set; }
        public string LastThickness { get; set; }
        public string CurrentThickness { get; set; }
        public string MinThickness { get; set; }
        public string Difference { get; set; }
        public string CorrosionRate { get; set; }
        public string RemainingLife { get; set; }
        /// <summary>
        /// The measure dates are also text, unlike CreatedOn and ModifiedOn, which are DateTime and
        /// read DateTime.MinValue if never set.
        /// </summary>
        public string PreviousMeasureDate { get; set; }
        public string CurrentMeasureDate { get; set; }
        public string Laudo { get; set; }
        public string DesignLife { get; set; }
        public string SEC { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
    }
}
