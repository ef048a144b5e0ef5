/*
 * Pairs an item type id with a serial number string.
 */
namespace LiftingGear_Windows.Classes
{
    public class ItemTypeResult
    {
        public int ItemTypeId { get; set; }
        public string SerialNo { get; set; }
    }
}
