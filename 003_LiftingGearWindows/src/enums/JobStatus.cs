/*
 * Three job statuses with values "1" to "3". A string converts implicitly through FromValue, so
 * "2" becomes Previous and an unknown string throws.
 */
namespace LiftingGear_Windows.enums
{
   public class JobStatus : Enumeration
    {
        /// <summary>
        /// Satisfies the new() constraint that GetAll and FromValue place on T.
        /// </summary>
        public JobStatus()
        {

        }
        public static JobStatus Current = new JobStatus("1", "Current");
        public static JobStatus Previous = new JobStatus("2", "Previous");
        public static JobStatus Archive = new JobStatus("3", "Archive");
        public JobStatus(string value, string name)
        : base(value, name)
        {
        }
        public static implicit operator JobStatus(string value) => FromValue<JobStatus>(value);
    }
}
