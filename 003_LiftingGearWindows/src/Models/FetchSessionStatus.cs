/*
 * Names the steps of a fetch session and the status strings a session can carry. FetchStep values
 * rise in declaration order, mostly in steps of ten, so comparing two steps by value follows the
 * listed order. The spacing leaves gaps, and RAEquipType at 255 fills one of them. Completed at
 * 999 lies above every step.
 */
namespace LiftingGear_Windows.Models
{
    public enum FetchStep
    {
        None                     = 0,
        SubCategories            = 10,
        CorrectiveActionStatus   = 20,
        InspectionResultOptions  = 30,
        Rigs                     = 40,
        JobEquipment             = 50,
        Jobs                     = 60,
        Clients                  = 70,
        InspectionUnits          = 80,
        CategoryTypes            = 90,
        Categories               = 100,
        ItemTypes                = 110,
        ItemTypeCategories       = 120,
        InspectionPrompts        = 130,
        Criticality              = 140,
        Sections                 = 150,
        Manufacturers            = 160,
        ItemTypeManufacturers    = 170,
        PipeDetails              = 180,
        PipeInspectionTools      = 190,
        StandardTypes            = 200,
        Standards                = 210,
        Inspectors               = 220,
        SuspectAreas             = 230,
        AssetInventory           = 240,
        RACategory               = 250,
        RAEquipType              = 255,
        CraneLiftingMedia        = 260,
        InspectionItems          = 270,
        Well                     = 280,
        OrganizationSettings     = 290,
        Locations                = 300,
        DailyMeetings            = 310,
        UTMInspections           = 320,
        SOP                      = 330,
        IRATAHours               = 340,
        InternalRigLocations     = 350,

        // ── sentinel ────────────────────────────────────────────────────
        Completed = 999
    }
    /// <summary>
    /// Four status names, where each constant's text equals its identifier, so a stored string
    /// matches the constant of the same name.
    /// </summary>
    public static class FetchSessionStatus
    {
        public const string InProgress = "InProgress";
        public const string Completed = "Completed";
        public const string Failed = "Failed";
        public const string Cancelled = "Cancelled";
    }
}
