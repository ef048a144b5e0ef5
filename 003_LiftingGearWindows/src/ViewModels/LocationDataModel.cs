/*
 * Holds one settable location id and nothing else.
 */
namespace LiftingGear_Windows.ViewModels
{
    public class LocationDataModel
    {
        public int LocationId { get; set; }
    }
}
