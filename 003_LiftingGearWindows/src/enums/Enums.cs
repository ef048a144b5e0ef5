/*
 * Enums for the inspection work mode and for a message's severity.
 */
namespace LiftingGear_Windows.enums
{
    public enum WorkMode
    {
        INSPECTION_ITEMS,
        TEST_AND_VISUAL,
        QUARANTINE_IEMS,
        REJECTED_ITEMS
    }
    public enum enumType
    {
        Success,
        Warning,
        Error,
        Info
    }
}
