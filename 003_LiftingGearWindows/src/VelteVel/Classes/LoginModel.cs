namespace VelteVel.Classes
{
    /// <summary>
    /// Process-wide login state; nothing here clears it.
    /// </summary>
    static class LoginModel
    {
        // The logged-in user, as the login stores it (GetLoginParameter).
        public static string ID => LiftingGear_Windows.Models.GetLoginParameter.UserId;
        public static string Username => LiftingGear_Windows.Models.GetLoginParameter.SystemUser?.UserName;
        public static string Password { get; set; }
        public static int InspectorId { get; set; }
        public static string Role { get; set; }
    }
}
