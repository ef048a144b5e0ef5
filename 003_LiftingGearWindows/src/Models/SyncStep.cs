/*
 * Names the stages of a sync session: the same four status strings that fetch sessions use, and an
 * enum that orders sync steps from None to Completed.
 */
namespace LiftingGear_Windows.Models
{
    public static class SyncSessionStatus
    {
        public const string InProgress = "InProgress";
        public const string Completed = "Completed";
        public const string Failed = "Failed";
        public const string Cancelled = "Cancelled";
    }

    /// <summary>
    /// Steps are spaced by 10. In-between values such as 205 and 215 place UTIItems and UTIReadings
    /// among the neighbouring steps.
    /// </summary>
    public enum SyncStep
    {
        None = 0,
        ItemTypes = 10,
        Manufacturers = 20,
        SuspectAreas = 30,
        SOP = 40,
        Locations = 50,
        UTMInspection = 60,
        InspectionUnits = 70,
        StandardTypes = 80,
        Standards = 90,
        InspectionItems = 100,
        InspectionResults = 110,
        DeletedInspectionItems = 120,
        InspectionItemPictures = 130,
        DailyMeetings = 140,
        DeletedDailyMeetings = 150,
        DailyMeetingPictures = 160,
        IRATAHours = 170,
        DeletedIRATAHours = 180,
        WorkScope = 190,
        DeletedWorkScope = 200,
        UTIItems = 205,
        CorrectiveActions = 210,
        UTIReadings = 215,
        DeletedCorrectiveActions = 220,
        CraneLiftingMedia = 230,
        AssetInventory = 235,
        CorrectiveActionPictures = 240,
        ContainerEquipment = 250,
        JobEquipment = 255,
        TimeSheets = 260,
        TimeSheetAssets = 265,
        /// <summary>
        /// Completed is 999, above every step, so it sorts last.
        /// </summary>
        Completed = 999
    }
}
