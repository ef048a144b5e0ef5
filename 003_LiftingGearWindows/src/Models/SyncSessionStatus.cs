/*
 * Names the steps of a sync session and its status strings. SyncStep values rise with declaration
 * order in steps of ten, AssetInventory at 235 fills one of the gaps, and Completed at 999 lies
 * above every step.
 */
namespace LiftingGear_Windows.Models
{
    public enum SyncStep
    {
        None                    = 0,
        ItemTypes               = 10,
        Manufacturers           = 20,
        SuspectAreas            = 30,
        SOP                     = 40,
        Locations               = 50,
        UTMInspection           = 60,
        InspectionUnits         = 70,
        StandardTypes           = 80,
        Standards               = 90,
        InspectionItems         = 100,   // must come AFTER InspectionUnits – child JOIN
        InspectionResults       = 110,
        DeletedInspectionItems  = 120,
        InspectionItemPictures  = 130,
        DailyMeetings           = 140,
        DeletedDailyMeetings    = 150,
        DailyMeetingPictures    = 160,
        IRATAHours              = 170,
        DeletedIRATAHours       = 180,
        WorkScope               = 190,
        DeletedWorkScope        = 200,
        CorrectiveActions       = 210,
        DeletedCorrectiveActions= 220,
        CraneLiftingMedia       = 230,
        AssetInventory          = 235,
        CorrectiveActionPictures= 240,
        ContainerEquipment      = 250,

        // ── sentinel ────────────────────────────────────────────────────
        Completed = 999
    }

    /// <summary>
    /// Holds the same four status strings as FetchSessionStatus in a separate class; each text
    /// equals its constant's name.
    /// </summary>
    public static class SyncSessionStatus
    {
        public const string InProgress = "InProgress";
        public const string Completed  = "Completed";
        public const string Failed     = "Failed";
        public const string Cancelled  = "Cancelled";
    }

}
