/*
 * Static state for the current sync: session id, in-progress flag, whether the last run was
 * automatic, and its status text.
 */
namespace LiftingGear_Windows.Models
{
    public class SyncDataParam
    {
        public static int syncSessionId { get; set; }
        public static bool isSyncInProgress { get; set; }
        public static bool lastSyncWasAutomatic { get; set; }
        public static string lastSyncStatusMessage { get; set; }
    }
}
