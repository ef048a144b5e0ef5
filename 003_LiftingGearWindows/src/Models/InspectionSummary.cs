/*
 * Plain row of prompt, result and overdue counts for one item and item type.
 */
namespace LiftingGear_Windows.Models
{
    public class InspectionSummary
    {
        public int mItemId { get; set; }
        public int itemTypeId { get; set; }
        public int Prompts { get; set; }
        public int Results { get; set; }
        public int Overdue { get; set; }
    }
}
