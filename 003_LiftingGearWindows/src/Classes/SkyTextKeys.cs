/*
 * Gathers constant key strings in one place so callers share the same spelling. Most constants
 * hold their own name, but DM_Work_Description holds "AdditionalInformation" and DM_Type_Of_Work
 * holds "ProjectName".
 */
namespace LiftingGear_Windows.Classes
{
    public static class SkyTextKeys
    {
        public const string WeldProcess = "WeldProcess";
        public const string EquipmentMakeModel = "EquipmentMakeModel";
        public const string TestTemperature = "TestTemperature";
        public const string PowderConc = "PowderConc";
        public const string MagneticParticles = "MagneticParticles";
        public const string MagnetizingProcess = "MagnetizingProcess";
        public const string MagnetizingCurrent = "MagnetizingCurrent";
        public const string MagneticFieldIndicator = "MagneticFieldIndicator";
        public const string TestProcedureNo = "TestProcedureNo";
        public const string BlacklightIntensity = "BlacklightIntensity";
        /// <summary>
        /// The value differs from the constant name, and lookups use the value.
        /// </summary>
        public const string DM_Work_Description = "AdditionalInformation";
        public const string DM_Type_Of_Work = "ProjectName";
    }
}
