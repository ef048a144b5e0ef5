/*
 * Plain snapshot of a sync session's progress: status, stage, step indexes, record counts and
 * error text. Its timestamps are kept as strings rather than DateTime.
 */
namespace LiftingGear_Windows.Models
{
    public class SyncSession
    {
        public int Id { get; set; }
        public string Status { get; set; }
        public string CurrentStage { get; set; }
        public int CurrentStepIndex { get; set; }
        public int LastCompletedStepIndex { get; set; }
        public int TotalRecords { get; set; }
        public int ProcessedRecords { get; set; }
        public string StartedOn { get; set; }
        public string UpdatedOn { get; set; }
        public string CompletedOn { get; set; }
        public string ErrorMessage { get; set; }
    }
}
