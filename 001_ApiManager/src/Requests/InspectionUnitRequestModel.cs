/*
 * Describes one inspection unit: equipment and probe details and test settings stored as strings
 * under fixed JSON keys, plus a list of item-to-unit links. Integer and nullable fields mark ids
 * and flags.
 */
using DORVERIX.Entities;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ApiManager.Requests
{
    public class InspectionUnitRequestModel
    {
        /// <summary>
        /// The key is "inspection_UnitId" with an underscore, unlike the property name.
        /// </summary>
        [JsonProperty(PropertyName = "inspection_UnitId")]
        public int InspectionUnitId { get; set; }
        [JsonProperty(PropertyName = "categoryId")]
        public int CategoryId { get; set; }
        [JsonProperty(PropertyName = "unitSerialNumber")]
        public string UnitSerialNumber { get; set; }
        [JsonProperty(PropertyName = "thickness")]
        public string Thickness { get; set; }
        /// <summary>
        /// Nullable int used as a flag, so null (not supplied) is kept apart from 0.
        /// </summary>
        [JsonProperty(PropertyName = "isThicknessChecked")]
        public int? IsThicknessChecked { get; set; }
        [JsonProperty(PropertyName = "thicknessResult")]
        public string ThicknessResult { get; set; }
        [JsonProperty(PropertyName = "probeType")]
        public string ProbeType { get; set; }
        /// <summary>
        /// These probe and equipment keys use underscore-separated names that must match the wire
        /// format exactly.
        /// </summary>
        [JsonProperty(PropertyName = "probe_Type_Serial_Number")]
        public string ProbeTypeSerialNumber { get; set; }
        [JsonProperty(PropertyName = "probe_Type_Model_Number")]
        public string ProbeTypeModelNumber { get; set; }
        [JsonProperty(PropertyName = "equipment_Type")]
        public string EquipmentType { get; set; }
        [JsonProperty(PropertyName = "equipment_Type_Serial_Number")]
        public string EquipmentTypeSerialNumber { get; set; }
        [JsonProperty(PropertyName = "equipment_Type_Model_Number")]
        public string EquipmentTypeModelNumber { get; set; }
        [JsonProperty(PropertyName = "dwell_Time")]
        public string DwellTime { get; set; }
        [JsonProperty(PropertyName = "dry_Time")]
        public string DryTime { get; set; }
        [JsonProperty(PropertyName = "method_Of_Application")]
        public string MethodOfApplication { get; set; }
        [JsonProperty(PropertyName = "contrast_Media")]
        public string ContrastMedia { get; set; }
        [JsonProperty(PropertyName = "method_Of_Removal")]
        public string MethodOfRemoval { get; set; }
        [JsonProperty(PropertyName = "indicator")]
        public string Indicator { get; set; }
        [JsonProperty(PropertyName = "current")]
        public string Current { get; set; }
        [JsonProperty(PropertyName = "poleSpacing")]
        public string PoleSpacing { get; set; }
        /// <summary>
        /// The wire key is "fluxRading"; only the attribute string decides what is sent or read,
        /// whatever the property is called.
        /// </summary>
        [JsonProperty(PropertyName = "fluxRading")]
        public string FluxReading { get; set; }
        [JsonProperty(PropertyName = "calibrationResults")]
        public string CalibrationResults { get; set; }
        [JsonProperty(PropertyName = "syncId")]
        public string SyncId { get; set; }
        /// <summary>
        /// No attribute and no initializer, so the key follows the property name and the list is
        /// null unless it is assigned or deserialized.
        /// </summary>
        public List<InspectionItemsUnitsModel> InspectionItems_Units { get; set; }
    }
}
