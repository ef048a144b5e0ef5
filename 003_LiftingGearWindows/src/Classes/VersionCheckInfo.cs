/*
 * Static holders for a version check result; IsLatest starts true until something sets it.
 */
using System.Net.Http;

namespace LiftingGear_Windows.Classes
{
    // Holds result
    public static class VersionCheckInfo
    {
        public static string LatestVersion { get; set; }
        public static string ErrorMessage { get; set; }
        public static bool IsLatest { get; set; } = true;
    }
}
