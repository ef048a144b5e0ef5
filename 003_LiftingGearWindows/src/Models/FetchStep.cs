/*
 * Names the stages of a fetch session: string status constants for the session as a whole, and an
 * enum whose values order the fetch steps from None to Completed.
 */
namespace LiftingGear_Windows.Models
{
    public static class FetchSessionStatus
    {
        /// <summary>
        /// Status values are plain strings, so comparisons depend on exact spelling.
        /// </summary>
        public const string InProgress = "InProgress";
        public const string Completed = "Completed";
        public const string Failed = "Failed";
        public const string Cancelled = "Cancelled";
    }

    /// <summary>
    /// Numeric values are spaced 10/20/30... so that a step can later be
    /// split into sub-steps (e.g. 250, 255) without changing the ordering.
    /// </summary>
    public enum FetchStep
    {
        /// <summary>
        /// None is 0, below every real step.
        /// </summary>
        None = 0,
        SubCategories = 10,
        CorrectiveActionStatus = 20,
        InspectionResultOptions = 30,
        Rigs = 40,
        JobEquipment = 50,
        Jobs = 60,
        Clients = 70,
        InspectionUnits = 80,
        CategoryTypes = 90,
        Categories = 100,
        ItemTypes = 110,
        ItemTypeCategories = 120,
        InspectionPrompts = 130,
        Criticality = 140,
        Sections = 150,
        Manufacturers = 160,
        ItemTypeManufacturers = 170,
        PipeDetails = 180,
        PipeInspectionTools = 190,
        StandardTypes = 200,
        Standards = 210,
        Inspectors = 220,
        SuspectAreas = 230,
        AssetInventory = 240,
        RACategory = 250,
        RAEquipType = 255,
        CraneLiftingMedia = 260,
        InspectionItems = 270,
        Well = 280,
        OrganizationSettings = 290,
        Locations = 300,
        DailyMeetings = 310,
        UTMInspections = 320,
        /// <summary>
        /// UTGInspections and UTIItems use the in-between values 322 and 325, so they come after
        /// UTMInspections and before SOP.
        /// </summary>
        UTGInspections = 322,
        UTIItems = 325,
        SOP = 330,
        IRATAHours = 340,
        TimeSheets = 345,
        InternalRigLocations = 350,
        TestsPerformed = 355,
        ItemTests = 360,
        /// <summary>
        /// Completed is 999, above every step, so a numeric comparison puts it last.
        /// </summary>
        Completed = 999
    }
}
