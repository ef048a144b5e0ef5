/*
 * Supplies label text from in-code tables: one default map and per-client override maps keyed by a
 * normalized client name. GetOverrides normalizes the requested code the same way before the
 * lookup, so differences in case, spacing and punctuation between client names still match.
 * Validate is a separate diagnostic pass that logs override keys with no default.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace LiftingGear_Windows.Classes
{
    public sealed class CodeClientTextProvider : IClientTextProvider
    {
        // All label text lives in code.
        private static readonly Dictionary<string, string> Defaults =
            new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase)
            {
                { SkyTextKeys.WeldProcess,            "Weld Process" },
                { SkyTextKeys.EquipmentMakeModel,     "Equipment Make / Model" },
                { SkyTextKeys.TestTemperature,        "Test Temperature" },
                { SkyTextKeys.PowderConc,             "Powder Conc" },
                { SkyTextKeys.MagneticParticles,      "Magnetic Particles" },
                { SkyTextKeys.MagnetizingProcess ,    "Magnetizing Process" },
                { SkyTextKeys.MagnetizingCurrent,     "Magnetizing Current" },
                { SkyTextKeys.MagneticFieldIndicator, "Magnetic Field Indicator" },
                { SkyTextKeys.TestProcedureNo,        "Test Procedure #" },
                { SkyTextKeys.BlacklightIntensity,    "Blacklight Intensity" },
                { SkyTextKeys.DM_Work_Description,     "Additional Information" },  
                { SkyTextKeys.DM_Type_Of_Work,"Project Name"}


            };

        /// <summary>
        /// Outer keys are built with Normalize, so they match the normalized code that GetOverrides
        /// looks up. The inner maps hold only the keys a client relabels.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> Overrides =
            new Dictionary<string, Dictionary<string, string>>(System.StringComparer.OrdinalIgnoreCase)
            {
                {
                    Normalize("PRINOVIA LLC"), new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase)
                    {
                        // One override per customized key. Fields whose label matches the
                        // default stay absent and fall through to Defaults.
                        { SkyTextKeys.WeldProcess,            "Service Type" },
                        { SkyTextKeys.EquipmentMakeModel,     "Model No." },
                        { SkyTextKeys.TestTemperature,        "Surface Temperature in °C" },
                        { SkyTextKeys.PowderConc,             "Test Method" },
                        { SkyTextKeys.MagneticParticles,      "Lighting Method" },
                        { SkyTextKeys.MagnetizingProcess,     "Magnetism Type" },
                        { SkyTextKeys.MagnetizingCurrent,     "Current Type" },
                        { SkyTextKeys.MagneticFieldIndicator, "Magnetic Field Direction" },
                        { SkyTextKeys.TestProcedureNo,        "Procedure No." },
                        { SkyTextKeys.BlacklightIntensity,    "Light Intensity" }
                    }
                },
                {
                    Normalize("PRILAVEL PROJECTS"), new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase)
                    {
                        { SkyTextKeys.MagneticParticles,      "Particle & Light Type" }
                    }
                },

                     {
                    Normalize("LGIDIPS"), new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase)
                    {
                        { SkyTextKeys.DM_Work_Description,      "Work Description " },
                        { SkyTextKeys.DM_Type_Of_Work,      "Type Of Work" }

                    }
                }
            };

        /// <summary>
        /// Returns the shared static map itself, and ClientTextConfiguration copies it before use.
        /// </summary>
        public IDictionary<string, string> GetDefaults() => Defaults;

        /// <summary>
        /// Returns the client's shared map on a match. Null, blank or unknown codes get a new empty
        /// dictionary, so this provider never hands back null.
        /// </summary>
        public IDictionary<string, string> GetOverrides(string clientCode)
        {
            if (!string.IsNullOrWhiteSpace(clientCode) &&
                Overrides.TryGetValue(Normalize(clientCode), out var map))
                return map;
            // This empty map uses the default case-sensitive comparer. It holds no keys, and
            // ClientTextConfiguration rewraps it case-insensitively anyway.
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// Keeps letters and digits only and lowercases them, so "PRINOVIA LLC", "Prinovia-LLC" and
        /// "prinoviallc" all match.
        /// </summary>
        private static string Normalize(string name) =>
            new string((name ?? string.Empty).Where(char.IsLetterOrDigit).ToArray()).ToLowerInvariant();

        /// <summary>Logs stale overrides but never fails.</summary>
        public static void Validate()
        {
            // Both maps compare keys case-insensitively, so a key that differs only in case from a
            // default is not reported. Debug.WriteLine calls are compiled in only when DEBUG is
            // defined, so release builds log nothing here.
            foreach (var client in Overrides)
                foreach (var key in client.Value.Keys)
                    if (!Defaults.ContainsKey(key))
                        Debug.WriteLine("[ClientText] '" + client.Key + "' overrides unknown key: " + key);
        }
    }
}
