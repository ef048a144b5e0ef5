/*
 * Holds a user's Id as a settable string property.
 */
namespace LiftingGear_Windows.Models
{
    public class UserInfo
    {
        public string Id { get; set; }
    }
}
