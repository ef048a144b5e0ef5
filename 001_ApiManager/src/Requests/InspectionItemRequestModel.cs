/*
 * Carries one inspection item in the API's JSON shape: a flat record of identifiers, certificate
 * data, test settings and readings. The first block pins each key with JsonProperty, and some keys
 * differ from the property names (for example "radius" to BoomRadius and "itemSerialNumber" to
 * SerialNo). From DateNextThExam onward most properties have no attribute, so their JSON names
 * follow the property names and the serializer's naming settings. Nearly every measurement and
 * date is a string, so no parsing or range check happens here. Non-nullable int, bool and DateTime
 * members fall back to 0, false or DateTime.MinValue when their keys are absent.
 */
using DORVERIX.Entities;
using System;
using Newtonsoft.Json;

namespace ApiManager.Requests
{
    public class InspectionItemRequestModel
    {
        /// <summary>
        /// Excluded from JSON in both directions, so it holds only a value assigned in code and
        /// never reaches or comes from the API.
        /// </summary>
        [JsonIgnore]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "itemId")]
        public int ItemId { get; set; }
        [JsonProperty(PropertyName = "dpis")]
        public string DPIS { get; set; }
        [JsonProperty(PropertyName = "assetID")]
        public string AssetID { get; set; }
        /// <summary>
        /// "batchNo" and "batchNumber" are separate keys bound to separate properties; a value set
        /// in one is not copied to the other.
        /// </summary>
        [JsonProperty(PropertyName = "batchNo")]
        public string BatchNo { get; set; }
        [JsonProperty(PropertyName = "batchNumber")]
        public string BatchNumber { get; set; }
        [JsonProperty(PropertyName = "boom")]
        public string Boom { get; set; }
        [JsonProperty(PropertyName = "boomLength")]
        public string BoomLength { get; set; }
        [JsonProperty(PropertyName = "boomType")]
        public string BoomType { get; set; }
        /// <summary>
        /// The JSON key is "radius", so code that builds or reads raw JSON must use that name, not
        /// "boomRadius".
        /// </summary>
        [JsonProperty(PropertyName = "radius")]
        public string BoomRadius { get; set; }
        [JsonProperty(PropertyName = "calibration")]
        public string Calibration { get; set; }
        [JsonProperty(PropertyName = "calibrationBlockName")]
        public string CalibrationBlockName { get; set; }
        /// <summary>
        /// Mapped from "calibrationDueOn"; the due date stays a string with no format enforced.
        /// </summary>
        [JsonProperty(PropertyName = "calibrationDueOn")]
        public string CalibrationDueDate { get; set; }
        [JsonProperty(PropertyName = "calibrationEquipment")]
        public string CalibrationEquipment { get; set; }
        [JsonProperty(PropertyName = "testCertDate")]
        public string TestCertDate { get; set; }
        /// <summary>
        /// An int, so a missing "certId" reads as 0, the same value as an explicit zero.
        /// </summary>
        [JsonProperty(PropertyName = "certId")]
        public int CertID { get; set; }
        [JsonProperty(PropertyName = "testCertNum")]
        public string TestCertNum { get; set; }
        [JsonProperty(PropertyName = "certType")]
        public int CertType { get; set; }
        /// <summary>
        /// The underscore in the key is part of the contract and must match exactly, as with
        /// "imO_Number", "minimum_Requirements" and "test_Procedure_Number" below.
        /// </summary>
        [JsonProperty(PropertyName = "client_Test_Procedure_Number")]
        public string ClientTestProcedureNumber { get; set; }
        [JsonProperty(PropertyName = "comments")]
        public string Comments { get; set; }
        [JsonProperty(PropertyName = "condition")]
        public string Condition { get; set; }
        [JsonProperty(PropertyName = "consumables")]
        public string Consumables { get; set; }
        [JsonProperty(PropertyName = "current")]
        public string Current { get; set; }
        [JsonProperty(PropertyName = "dateRemovedFromService")]
        public string DateRemovedFromService { get; set; }
        [JsonProperty(PropertyName = "defects")]
        public string Defects { get; set; }
        /// <summary>
        /// The wire key is spelled "demagnatisation" while the property is Demagnetisation; only
        /// the attribute string decides what is sent.
        /// </summary>
        [JsonProperty(PropertyName = "demagnatisation")]
        public string Demagnetisation { get; set; }
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }
        [JsonProperty(PropertyName = "equipType")]
        public string EquipType { get; set; }
        [JsonProperty(PropertyName = "equipmentNo")]
        public string EquipmentNo { get; set; }
        [JsonProperty(PropertyName = "frequency")]
        public string Frequency { get; set; }
        [JsonProperty(PropertyName = "gain")]
        public string Gain { get; set; }
        [JsonProperty(PropertyName = "imO_Number")]
        public string IMONumber { get; set; }
        [JsonProperty(PropertyName = "inspectDate")]
        public string InspectDate { get; set; }
        /// <summary>
        /// This and the next two ids are non-nullable ints, so 0 stands in for an unset value.
        /// </summary>
        [JsonProperty(PropertyName = "inspectionUnitId")]
        public int InspectionUnitId { get; set; }
        [JsonProperty(PropertyName = "inspectorId")]
        public int InspectorId { get; set; }
        [JsonProperty(PropertyName = "itemType")]
        public int ItemType { get; set; }
        [JsonProperty(PropertyName = "itemValidity")]
        public string ItemValidity { get; set; }
        [JsonProperty(PropertyName = "jobNo")]
        public string JobNo { get; set; }
        [JsonProperty(PropertyName = "locationId")]
        public int LocationId { get; set; }
        [JsonProperty(PropertyName = "lotnumber")]
        public string LotNumber { get; set; }
        [JsonProperty(PropertyName = "magnetType")]
        public string MagnetType { get; set; }
        [JsonProperty(PropertyName = "mainAuxiliaryHoist")]
        public string MainAuxiliaryHoist { get; set; }
        [JsonProperty(PropertyName = "makeType")]
        public string MakeType { get; set; }
        /// <summary>
        /// The only nullable id in the model, so a JSON null or a missing key leaves it null rather
        /// than 0.
        /// </summary>
        [JsonProperty(PropertyName = "manufacturerId")]
        public int? ManufacturerId { get; set; }
        /// <summary>
        /// Bound to "manufDate", not "manufactureDate".
        /// </summary>
        [JsonProperty(PropertyName = "manufDate")]
        public string ManufactureDate { get; set; }
        [JsonProperty(PropertyName = "material")]
        public string Material { get; set; }
        [JsonProperty(PropertyName = "methodRecording")]
        public string MethodRecording { get; set; }
        [JsonProperty(PropertyName = "minimum_Requirements")]
        public string MinimumRequirements { get; set; }
        [JsonProperty(PropertyName = "modelNo")]
        public string ModelNo { get; set; }
        /// <summary>
        /// Bound to "orderNum"; OrderNo is only the C# name.
        /// </summary>
        [JsonProperty(PropertyName = "orderNum")]
        public string OrderNo { get; set; }
        [JsonProperty(PropertyName = "phase")]
        public string Phase { get; set; }
        [JsonProperty(PropertyName = "probe")]
        public string Probe { get; set; }
        [JsonProperty(PropertyName = "proofLoad")]
        public string ProofLoad { get; set; }
        [JsonProperty(PropertyName = "qualification")]
        public string Qualification { get; set; }
        [JsonProperty(PropertyName = "quantity")]
        public string Quantity { get; set; }
        [JsonProperty(PropertyName = "rating")]
        public string Rating { get; set; }
        [JsonProperty(PropertyName = "relativeSensitivity")]
        public string RelativeSensitivity { get; set; }
        [JsonProperty(PropertyName = "restriction")]
        public string Restriction { get; set; }
        [JsonProperty(PropertyName = "result")]
        public string Result { get; set; }
        [JsonProperty(PropertyName = "safeLoad")]
        public string SafeLoad { get; set; }
        /// <summary>
        /// Bound to "itemSerialNumber", so the short property name does not show up in the JSON.
        /// </summary>
        [JsonProperty(PropertyName = "itemSerialNumber")]
        public string SerialNo { get; set; }
        [JsonProperty(PropertyName = "serviceDate")]
        public string ServiceDate { get; set; }
        [JsonProperty(PropertyName = "size")]
        public string Size { get; set; }
        [JsonProperty(PropertyName = "stageOfExam")]
        public string StageOfExam { get; set; }
        [JsonProperty(PropertyName = "standardId")]
        public string StandardId { get; set; }
        [JsonProperty(PropertyName = "status")]
        public string Status { get; set; }
        [JsonProperty(PropertyName = "structure")]
        public string Structure { get; set; }
        [JsonProperty(PropertyName = "subCategoryId")]
        public int SubCategoryId { get; set; }
        [JsonProperty(PropertyName = "technique")]
        public string Technique { get; set; }
        [JsonProperty(PropertyName = "test_Procedure_Number")]
        public string TestProcedureNumber { get; set; }
        [JsonProperty(PropertyName = "testWeight")]
        public string TestWeight { get; set; }
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }
        [JsonProperty(PropertyName = "wireRopeDia")]
        public string WireRopeDia { get; set; }
        /// <summary>
        /// Sent under "createdById" and "modifiedById", although the properties are named CreatedBy
        /// and ModifiedBy.
        /// </summary>
        [JsonProperty(PropertyName = "createdById")]
        public string CreatedBy { get; set; }
        [JsonProperty(PropertyName = "modifiedById")]
        public string ModifiedBy { get; set; }
        /// <summary>
        /// Non-nullable timestamps; if the keys are missing on input they stay DateTime.MinValue.
        /// </summary>
        [JsonProperty(PropertyName = "createdOn")]
        public DateTime CreatedOn { get; set; }
        [JsonProperty(PropertyName = "modifiedOn")]
        public DateTime ModifiedOn { get; set; }
        /// <summary>
        /// A string here, unlike the int SyncId on InspectionItemPicutreRequestModel.
        /// </summary>
        [JsonProperty(PropertyName = "syncId")]
        public string SyncId { get; set; }
        [JsonProperty(PropertyName = "issueDate")]
        public string IssueDate { get; set; }

        /// <summary>
        /// Bound to "class_Number"; the short property name does not appear in JSON.
        /// </summary>
        [JsonProperty(PropertyName = "class_Number")]
        public string ClassNo { get; set; }
        /// <summary>
        /// A non-nullable int, so 0 means no rig was set.
        /// </summary>
        [JsonProperty(PropertyName = "rigId")]
        public int RigId { get; set; }

        /// <summary>
        /// From here on most properties have no JsonProperty, so their keys come from the property
        /// names under the active serializer settings.
        /// </summary>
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
        public string HelideckInspection { get; set; }
        public string SWLUnit { get; set; }

        /// <summary>
        /// Explicitly bound to "preperation", so the key stays fixed even if the serializer's
        /// naming settings change.
        /// </summary>
        [JsonProperty(PropertyName = "preperation")]
        public string Preperation { get; set; }
        public string Process { get; set; }
        public string Indicator { get; set; }
        public string Particles { get; set; }
        public string PowderConc { get; set; }
        public string WetFluorescent { get; set; }
        public string DryPowder { get; set; }
        public string ReportType { get; set; }
        /// <summary>
        /// Non-nullable bool, so a missing key deserializes to false, which cannot be told apart
        /// from an explicit false.
        /// </summary>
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
        public string GaugedPort { get; set; }
        /// <summary>
        /// Both ids are non-nullable ints, so 0 is what an unset suspect area or SOP reads as.
        /// </summary>
        public int SusAreaId { get; set; }
        public int SopId { get; set; }
    }
}
