/*
 * Declares DeletedItem, a model that carries only an integer Id.
 */
namespace LiftingGear_Windows.Models
{
    public class DeletedItem
    {
        public int Id { get; set; }
    }
}
