/*
 * Static store for a user id, a role and a SystemUser record, one per process.
 */
using DORVERIX.Entities;

namespace LiftingGear_Windows.Models
{
    public class GetLoginParameter
    {
        public static string UserId { get; set; }
        public static string UserRole { get; set; }

        public  static SystemUser SystemUser { get; set; }
    }
}
