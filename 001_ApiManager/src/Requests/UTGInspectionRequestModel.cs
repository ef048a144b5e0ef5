/*
 * Holds one UTG inspection and its list of thickness measurements as a plain data object with no
 * logic of its own. Every member is an automatic property, so a value is whatever the caller last
 * assigned and nothing is checked or converted. Design, thickness, corrosion and life figures are
 * all text, so whatever format the caller writes passes through unparsed.
 */
using System;
using System.Collections.Generic;

namespace ApiManager.Requests
{
    /// <summary>
    /// UTG item inspection sent with its measurements, copied by name from UTGInspectionModel.
    /// </summary>
    public class UTGInspectionRequestModel
    {
        /// <summary>
        /// Non-nullable ids such as this one, JobNo, InspectorId, ItemtypeId and SubcategoryId read
        /// 0 when never assigned, so an unset id cannot be told apart from a real value of 0.
        /// </summary>
        public int UTGInspectionId { get; set; }
        public string SerialNumber { get; set; }
        public int JobNo { get; set; }
        public int InspectorId { get; set; }
        public int ItemtypeId { get; set; }
        /// <summary>
        /// The nullable ids (StandardId, ManufacturerId, LocationId, CertId, OperationalDataId) can
        /// be left null, unlike the plain int ids around them.
        /// </summary>
        public int? StandardId { get; set; }
        public int SubcategoryId { get; set; }
        public int? ManufacturerId { get; set; }
        public int? LocationId { get; set; }
        public int? CertId { get; set; }
        public int? OperationalDataId { get; set; }
        public string TypeAndTag { get; set; }
        public string Transducer { get; set; }
        /// <summary>
        /// Inspection, calibration and revision dates are nullable and stay null until set, while
        /// CreatedOn and ModifiedOn below are plain DateTime and read DateTime.MinValue if never
        /// assigned.
        /// </summary>
        public DateTime? CalibrationDate { get; set; }
        public string CalibrationBlock { get; set; }
        public string CalibrationValidity { get; set; }
        public string Revision { get; set; }
        public string ExecutedService { get; set; }
        public string InspectLineSys { get; set; }
        public string Wo { get; set; }
        public string Scope { get; set; }
        public string TestExamExecuted { get; set; }
        public string Results { get; set; }
        public DateTime? RevisionDate { get; set; }
        public string RevisionReason { get; set; }
        public string RevisionReviewNo { get; set; }
        public string Comments { get; set; }
        public DateTime? InspectDate { get; set; }
        public DateTime? NextInspectDate { get; set; }
        public DateTime? InspectStartDate { get; set; }
        public DateTime? InspectEndDate { get; set; }
        public string ManufactureYear { get; set; }
        public string MaterialSpecification { get; set; }
        public string DesignTemperature { get; set; }
        public string DesignPressure { get; set; }
        public string ThicknessRange { get; set; }
        public string HighestCorrosionRate { get; set; }
        public string LowestRemainingLife { get; set; }
        public string Technique { get; set; }
        public string InstrumentManufacturer { get; set; }
        public string InstrumentModel { get; set; }
        public string InstrumentSerialNumber { get; set; }
        public string TransducerSerialNumber { get; set; }
        public string TransducerModelFrequency { get; set; }
        public string TransducerManufacturer { get; set; }
        public string CalibrationBlockIdentification { get; set; }
        public string CalibrationCertificate { get; set; }
        public string MeasuredPartTemperature { get; set; }
        public string MeasuredSurfaceCondition { get; set; }
        public string Couplant { get; set; }
        public string DesignLife { get; set; }
        public string Feature { get; set; }
        public string Piping { get; set; }
        public string RemainingLife { get; set; }
        public string CorrosionRate { get; set; }
        public string External { get; set; }
        public string Internal { get; set; }
        public string Equipment { get; set; }
        public DateTime? DeadlineForUTM { get; set; }
        public string MAWP { get; set; }
        public string HydrotestPressure { get; set; }
        public string Fluid { get; set; }
        public string PreviousReferenceReport { get; set; }
        public string SyncId { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
        /// <summary>
        /// Not initialised here, so it is null until a caller assigns a list; code that adds
        /// measurements must create the list first.
        /// </summary>
        public List<UTGMeasurementRequestModel> UTGMeasurements { get; set; }
    }
}
