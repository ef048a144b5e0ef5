/*
 * Holds a user name, password and server URL as plain settable properties.
 */
namespace LiftingGear_Windows.Classes
{
    public class AppSettings
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string ServerUrl { get; set; }
    }
}
