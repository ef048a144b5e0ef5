namespace VelteVel.Classes
{
    /// <summary>
    /// Process-wide login state; nothing here clears it.
    /// </summary>
    static class LoginModel
    {
        public static string ID { get; set; }
        public static string Username { get; set; }
        public static string Password { get; set; }
        public static int InspectorId { get; set; }
        public static string Role { get; set; }
    }
}
