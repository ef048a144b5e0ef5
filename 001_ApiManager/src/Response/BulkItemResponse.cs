/*
 * Flat data shape for one inspection item exchanged in bulk, serialized with Newtonsoft.Json. Most
 * fields are strings, including dates and measurements, so values travel exactly as sent with no
 * parsing or validation here. Several properties carry a JsonProperty name that differs from the
 * C# name, so JSON keys and code names must be kept apart when mapping. Related records such as
 * pictures, prompt results, corrective actions, units, media, container equipment and readings
 * ride along as nested lists that stay null unless assigned.
 */
using DORVERIX.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class BulkItemResponse
    {
        public int ItemId { get; set; }
        public string DPIS { get; set; }
        public string AssetID { get; set; }
        /// <summary>
        /// BatchNo and BatchNumber are separate properties with separate JSON keys; setting one
        /// does not fill the other.
        /// </summary>
        public string BatchNo { get; set; }
        public string BatchNumber { get; set; }
        public string Boom { get; set; }
        public string BoomLength { get; set; }
        public string BoomType { get; set; }
        /// <summary>
        /// Serialized and read under the key Radius, not BoomRadius.
        /// </summary>
        [JsonProperty("Radius")]
        public string BoomRadius { get; set; }
        public string Calibration { get; set; }
        public string CalibrationBlockName { get; set; }
        /// <summary>
        /// JSON key is CalibrationDueOn; the value stays a string, so no date format is enforced.
        /// </summary>
        [JsonProperty("CalibrationDueOn")]
        public string CalibrationDueDate { get; set; }
        public string CalibrationEquipment { get; set; }
        public string TestCertDate { get; set; }
        /// <summary>
        /// Non-nullable ints such as CertId and CertType read as 0 when the key is missing from the
        /// JSON.
        /// </summary>
        public int CertId { get; set; }
        public string TestCertNum { get; set; }
        public int CertType { get; set; }
        /// <summary>
        /// Bound through the underscored key Client_Test_Procedure_Number; the C# name is not the
        /// JSON key.
        /// </summary>
        [JsonProperty("Client_Test_Procedure_Number")]
        public string ClientTestProcedureNumber { get; set; }
        public string Comments { get; set; }
        public string Condition { get; set; }
        public string Consumables { get; set; }
        public string Current { get; set; }
        public string DateRemovedFromService { get; set; }
        public string Defects { get; set; }
        /// <summary>
        /// Keyed as demagnatisation in JSON, spelled differently from the property name, so both
        /// spellings must stay as they are.
        /// </summary>
        [JsonProperty("demagnatisation")]
        public string Demagnetisation { get; set; }
        public string Description { get; set; }
        public string EquipType { get; set; }
        public string EquipmentNo { get; set; }
        public string Frequency { get; set; }
        public string Gain { get; set; }
        /// <summary>
        /// Uses the underscored key IMO_Number.
        /// </summary>
        [JsonProperty("IMO_Number")]
        public string IMONumber { get; set; }
        public string InspectDate { get; set; }
        /// <summary>
        /// Nullable, unlike InspectorId and LocationId, so a missing unit stays null instead of
        /// becoming 0.
        /// </summary>
        public int? InspectionUnitId { get; set; }
        public int InspectorId { get; set; }
        public int ItemType { get; set; }
        public string ItemValidity { get; set; }
        public string JobNo { get; set; }
        public int LocationId { get; set; }
        public string LotNumber { get; set; }
        public string MagnetType { get; set; }
        public string MainAuxiliaryHoist { get; set; }
        public string MakeType { get; set; }
        public int ManufacturerId { get; set; }
        /// <summary>
        /// Key ManufDate; the string is not parsed.
        /// </summary>
        [JsonProperty("ManufDate")]
        public string ManufactureDate { get; set; }
        public string Material { get; set; }
        public string MethodRecording { get; set; }
        public string MinimumRequirements { get; set; }
        public string ModelNo { get; set; }
        /// <summary>
        /// Key is orderNum, lower camel case unlike most other keys here.
        /// </summary>
        [JsonProperty("orderNum")]
        public string OrderNo { get; set; }
        public string Phase { get; set; }
        public string Preparation { get; set; }
        public string Probe { get; set; }
        public string ProofLoad { get; set; }
        public string Qualification { get; set; }
        public string Quantity { get; set; }
        public string Rating { get; set; }
        public string RelativeSensitivity { get; set; }
        public string Restriction { get; set; }
        public string Result { get; set; }
        public string SafeLoad { get; set; }
        /// <summary>
        /// Serial number travels under ItemSerialNumber.
        /// </summary>
        [JsonProperty("ItemSerialNumber")]
        public string SerialNo { get; set; }
        public string ServiceDate { get; set; }
        public string Size { get; set; }
        public string StageOfExam { get; set; }
        /// <summary>
        /// Nullable standard reference; absent means null rather than 0.
        /// </summary>
        public int? StandardId { get; set; }
        public string Status { get; set; }
        public string Structure { get; set; }
        public int SubCategoryId { get; set; }
        public string Technique { get; set; }
        /// <summary>
        /// Underscored key Test_Procedure_Number, in the same style as the client variant.
        /// </summary>
        [JsonProperty("Test_Procedure_Number")]
        public string TestProcedureNumber { get; set; }
        public string TestWeight { get; set; }
        public string Type { get; set; }
        public string WireRopeDia { get; set; }
        /// <summary>
        /// Audit user fields are named CreatedById and ModifiedById in JSON while the properties
        /// drop the Id suffix.
        /// </summary>
        [JsonProperty(PropertyName ="CreatedById")]
        public string CreatedBy { get; set; }
        [JsonProperty(PropertyName = "ModifiedById")]
        public string ModifiedBy { get; set; }
        /// <summary>
        /// Non-nullable DateTime: if the key is absent these keep DateTime.MinValue, the default.
        /// </summary>
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        /// <summary>
        /// Serialized as Class_Number.
        /// </summary>
        [JsonProperty("Class_Number")]
        public string ClassNo { get; set; }
        public string IssueDate { get; set; }
        public string DateNextThExam { get; set; }
        public string DateLastThInspection { get; set; }
        public string Capacity { get; set; }
        public string Observation { get; set; }
        public string SWL { get; set; }
        public string TareWeight { get; set; }
        public string PayLoad { get; set; }
        public string MaxGrossWeight { get; set; }
        public string MPICertNum { get; set; }
        public string MPICertDate { get; set; }
        public string ExamParticulars { get; set; }
        /// <summary>
        /// IsFirstExam and IsEquipInstalled are strings, while IsTestLoad, IsNameplate and
        /// IsManufDrawing below are bools defaulting to false.
        /// </summary>
        public string IsFirstExam { get; set; }
        public string IsEquipInstalled { get; set; }
        public string MPICompany { get; set; }
        public string TesterCompany { get; set; }
        public string DValue { get; set; }
        public string TValue { get; set; }
        public string PctSafeLoad { get; set; }
        public string MeasurementReading { get; set; }
        public string DrawingRefNo { get; set; }
        public string LoadCell { get; set; }
        public string Installation { get; set; }
        public string CleanerBatchNo { get; set; }
        public string AcceptCriteria { get; set; }
        public string LightIntensity { get; set; }
        public string LightMeterSN { get; set; }
        public string DetectionMedia { get; set; }
        public string Temperature { get; set; }
        public string DwellTime { get; set; }
        public string DevTime { get; set; }
        public string RemovalMethod { get; set; }
        public string STCheck { get; set; }
        public string QCCheck { get; set; }
        public string SWLUnit { get; set; }
        /// <summary>
        /// Preperation, keyed preperation, is a separate property from Preparation above; each
        /// binds its own JSON key.
        /// </summary>
        [JsonProperty("preperation")]
        public string Preperation { get; set; }
        public string Process { get; set; }
        public string Indicator { get; set; }
        public string Particles { get; set; }
        public string PowderConc { get; set; }
        public string WetFluorescent { get; set; }
        public string DryPowder { get; set; }
        public string ReportType { get; set; }
        public bool IsTestLoad { get; set; }
        public bool IsNameplate { get; set; }
        public string Height { get; set; }
        public string WindVelocity { get; set; }
        public bool IsManufDrawing { get; set; }
        public string MastPosition { get; set; }
        public string DevpMakeType { get; set; }
        public string ClrMakeType { get; set; }
        public string InternalId { get; set; }
        public string Invoice { get; set; }
        public string Norm { get; set; }
        public int SusAreaId { get; set; }
        public int SopId { get; set; }
        public string GaugedPort { get; set; }
        /// <summary>
        /// Nested lists have no initializer, so consumers must handle null when a list is omitted.
        /// </summary>
        public List<InspectionItemPicturesModel> InspectionItemPictures { get; set; }
        public List<InspectionResultModel> InspectionPromtResultList { get; set; }
        public List<CorrectiveActionsResponse> CorrectiveActions { get; set; }
        public List<InspectionItemsUnitsModel> InspItemsUnitList { get; set; }
        public List<CraneLiftingMediaModel> CraneLiftingMediaList { get; set; }
        public List<ContainerEquipmentModel> ContainerEquipmentList { get; set; }
        public List<UTIReadingsModel> UTIReadingList { get; set; }
    }
}
