/*
 * Pairs an integer identifier with a string value, both freely settable.
 */
namespace DORVERIX.Entities
{
    public class OptionSet
    {
        public int Id { get; set; }
        public string Value { get; set; }
    }
}
