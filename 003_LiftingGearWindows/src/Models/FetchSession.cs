/*
 * Records how far a paged, step-by-step data fetch for one client, rig and job has got, so that
 * FetchStepHelper can pick the step to resume at.
 */
namespace LiftingGear_Windows.Models
{
    public class FetchSession
    {
        public int Id { get; set; }
        public int ClientId { get; set; }
        public int RigId { get; set; }
        public int JobNo { get; set; }
        public string Status { get; set; }          // InProgress, Completed, Failed, Cancelled
        public string CurrentStage { get; set; }     // Starting, Fetching, Saving, Completed
        public int CurrentPage { get; set; }
        public int TotalPages { get; set; }
        public int LastSuccessfulPage { get; set; }
        public string StartedOn { get; set; }
        public string UpdatedOn { get; set; }
        public string CompletedOn { get; set; }
        public string ErrorMessage { get; set; }
        public int IsResumeSupported { get; set; }
        /// <summary>
        /// FetchStepHelper.GetResumeStepIndex compares this with LastCompletedStepIndex to choose
        /// where to restart.
        /// </summary>
        public int CurrentStepIndex { get; set; }
        public int LastCompletedStepIndex { get; set; }

        /// <summary>
        /// The Status comparison is exact and case-sensitive; Completed, null or any other value
        /// makes this false.
        /// </summary>
        public bool IsIncomplete
        {
            get { return Status == "InProgress" || Status == "Failed" || Status == "Cancelled"; }
        }
    }
}
