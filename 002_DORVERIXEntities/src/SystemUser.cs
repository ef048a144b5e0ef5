using System.Collections.Generic;

namespace DORVERIX.Entities
{
    /// <summary>
    /// User returned by the login API and kept as the login session row (table Login).
    /// </summary>
    public class SystemUser
    {
        public string Id { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public int? InspectorId { get; set; }
        public string UserRole { get; set; }
        public List<SystemUserRole> UserRoles { get; set; }

        /// <summary>
        /// One role of the user; only Role is read.
        /// </summary>
        public class SystemUserRole
        {
            public string Role { get; set; }
        }
    }
}
