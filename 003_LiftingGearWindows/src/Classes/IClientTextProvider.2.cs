/*
 * Declares the contract through which ClientTextConfiguration reads its label maps, and the string
 * keys shared by providers and XAML.
 */
using System.Collections.Generic;

namespace LiftingGear_Windows.Classes
{
    public interface IClientTextProvider
    {
        IDictionary<string, string> GetDefaults();
        /// <summary>
        /// ClientTextConfiguration passes CurrentClient here, which may be null, and treats a null
        /// result as an empty map.
        /// </summary>
        IDictionary<string, string> GetOverrides(string clientCode);
    }

    /// <summary>Single source of truth for every text key.</summary>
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
        /// The string value, not the constant name, is the lookup key. XAML must use
        /// "AdditionalInformation", and a missing entry humanizes to "Additional Information".
        /// </summary>
        public const string DM_Work_Description = "AdditionalInformation";
        public const string DM_Type_Of_Work = "ProjectName";
    }
}
