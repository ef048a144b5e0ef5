/*
 * Pairs a string key with a value of any type, as one filter entry.
 */
namespace LiftingGear_Windows.Models
{
    public class FilterModel
    {
        public string Key { get; set; }
        public object Value { get; set; }
    }
}
