/*
 * Supplies label text from two compiled tables: one default label per key, and override blocks for
 * each client, keyed by a lower-cased, letters-and-digits-only form of the client name.
 * GetOverrides reduces the incoming client code the same way, so case, spaces and punctuation in
 * the client name do not matter as long as the letters and digits match. Validate is a standalone
 * check that only writes debug warnings for override keys that have no default.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace LiftingGear_Windows.Classes
{
    /// <summary>
    /// Compiled source of translation data.
    /// </summary>
    public sealed class CodeClientTextProvider : IClientTextProvider
    {
        // ---- Defaults. ----
        private static readonly Dictionary<string, string> Defaults =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "WeldProcess",           "Weld Process" },
                { "EquipmentMakeModel",    "Equipment Make / Model" },
                { "TestTemperature",       "Test Temperature" },
                { "PowderConc",            "Powder Conc" },
                { "MagneticParticles",     "Magnetic Particles" },
                { "MagnetizingProcess",    "Magnetizing Process" },
                { "MagnetizingCurrent",    "Magnetizing Current" },
                { "MagneticFieldIndicator","Magnetic Field Indicator" },
                { "TestProcedureNo",       "Test Procedure #" },
                { "BlacklightIntensity",   "Blacklight Intensity" },
                { "AdditionalInformation", "Additional Information" },
                { "ProjectName",           "Project Name" },
            };

        // ---- Overrides: one block per client. Only listed keys differ. ----
        // Keys may arrive in any case/punctuation - lookup is normalized.
        private static readonly Dictionary<string, Dictionary<string, string>> Overrides =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase)
            {
                {
                    Normalize("PRINOVIA LLC"),
                    new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                    {
                        { "WeldProcess",            "Service Type" },
                        { "EquipmentMakeModel",     "Model No." },
                        { "TestTemperature",        "Surface Temperature in °C" },
                        { "PowderConc",             "Test Method" },
                        { "MagneticParticles",      "Lighting Method" },
                        { "MagnetizingProcess",     "Magnetism Type" },
                        { "MagnetizingCurrent",     "Current Type" },
                        { "MagneticFieldIndicator", "Magnetic Field Direction" },
                        { "TestProcedureNo",        "Procedure No." },
                        { "BlacklightIntensity",    "Light Intensity" },
                    }
                },
                {
                    Normalize("KEA PROJECTS"),
                    new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                    {
                        { "MagneticParticles",      "Particle & Light Type" },
                    }
                },
                {
                    Normalize("VELTALIO"),
                    new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                    {
                        { "AdditionalInformation",  "Work Description " },
                        { "ProjectName",            "Type Of Work" },
                    }
                },
            };

        /// <summary>
        /// Hands back the static table itself rather than a copy.
        /// </summary>
        public IDictionary<string, string> GetDefaults()
        {
            return Defaults;
        }

        /// <summary>
        /// Example: "Kea Projects" normalizes to "keaprojects" and returns the KEA PROJECTS block,
        /// whose one entry relabels MagneticParticles.
        /// </summary>
        public IDictionary<string, string> GetOverrides(string clientCode)
        {
            // Receives the matching client block when the lookup succeeds.
            Dictionary<string, string> overrides;
            // The blank check skips the lookup for null or whitespace codes, which would otherwise
            // normalize to an empty key.
            if (!string.IsNullOrWhiteSpace(clientCode) &&
                Overrides.TryGetValue(Normalize(clientCode), out overrides))
                return overrides;

            // A new empty dictionary comes back on every miss, so the result for an unknown or
            // blank client is never shared.
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// A null name becomes an empty string; ToLowerInvariant keeps the result the same under
        /// any culture, and non-Latin letters also count as letters.
        /// </summary>
        private static string Normalize(string name)
        {
            // Keeps letters and digits, lower-cased: "PRINOVIA LLC" and "Prinovia, L.L.C." both
            // become "prinoviallc". Two client entries that normalize alike would throw when the
            // type initializes.
            return new string((name ?? string.Empty).Where(char.IsLetterOrDigit).ToArray()).ToLowerInvariant();
        }

        /// <summary>
        /// Guard against silent typos: warns when an override names a key that
        /// has no default.
        /// </summary>
        public static void Validate()
        {
            // Prints client names in their normalized form, such as "keaprojects"; because
            // Defaults ignores case, an override key that differs only in case is not reported.
            foreach (var client in Overrides)
                foreach (var key in client.Value.Keys)
                    if (!Defaults.ContainsKey(key))
                        Debug.WriteLine("[ClientText] '" + client.Key + "' overrides unknown key: " + key);
        }
    }
}
