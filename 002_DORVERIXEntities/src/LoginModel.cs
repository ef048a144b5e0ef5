namespace DORVERIX.Entities
{
    /// <summary>
    /// Credentials sent to the server to validate a user.
    /// </summary>
    public class LoginModel
    {
        public string LoginId { get; set; }
        public string Password { get; set; }
    }
}
