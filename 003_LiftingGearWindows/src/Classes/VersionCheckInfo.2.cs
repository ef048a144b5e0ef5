/*
 * Holds the result of a version check in static, process-wide properties; IsLatest starts true
 * until something sets it.
 */
namespace LiftingGear_Windows.Classes
{
    public static class VersionCheckInfo
    {
        public static bool IsLatest { get; set; } = true;
        public static string LatestVersion { get; set; }
        public static string ErrorMessage { get; set; }
    }
}
