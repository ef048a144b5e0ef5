/*
 * Four work modes with explicit values 0 through 3.
 */
namespace LiftingGear_Windows.enums
{
    public enum WorkMode
    {
        INSPECTION_ITEMS = 0,
        TEST_AND_VISUAL = 1,
        QUARANTINE_IEMS = 2,
        REJECTED_ITEMS = 3,
    }
}
