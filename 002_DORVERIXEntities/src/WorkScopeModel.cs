/*
 * Holds one work scope row of a daily meeting. The row is linked by server ids (JobNo,
 * DailyMeetingId, WorkScopeId) and by local ids that JsonIgnore keeps out of JSON. Every setter
 * stores its value through the base SetProperty. The scope text and its four figures also set
 * IsModified whenever that call returns true.
 */
using System;
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Work scope row of a job's daily meetings (table DailyWrokScope). Edits to the scope text or
    /// its figures set IsModified.
    /// </summary>
    public class WorkScopeModel : BaseModel
    {
        private int _localWorkScopeId;
        private int _workScopeId;
        private int _jobNo;
        private int _dailyMeetingId;
        /// <summary>
        /// Local twin of _dailyMeetingId, used on the device only.
        /// </summary>
        private int _localDailyMeetingId;
        private string _workScope;
        /// <summary>
        /// Nullable decimals, so a missing figure stays null rather than becoming 0. Nothing here
        /// computes DaysRemaining or PctCompleted from the other day counts.
        /// </summary>
        private decimal? _estDaysOnTask;
        private decimal? _daysOnTask;
        private decimal? _daysRemaining;
        private decimal? _pctCompleted;
        private bool _isModified;
        private string _createdBy;
        private string _modifiedBy;
        private DateTime _createdOn;
        private DateTime _modifiedOn;

        [JsonIgnore]
        public int LocalWorkScopeId
        {
            get { return _localWorkScopeId; }
            set { SetProperty(ref _localWorkScopeId, value); }
        }
        public int WorkScopeId
        {
            get { return _workScopeId; }
            set { SetProperty(ref _workScopeId, value); }
        }
        public int JobNo
        {
            get { return _jobNo; }
            set { SetProperty(ref _jobNo, value); }
        }
        public int DailyMeetingId
        {
            get { return _dailyMeetingId; }
            set { SetProperty(ref _dailyMeetingId, value); }
        }
        [JsonIgnore]
        public int LocalDailyMeetingId
        {
            get { return _localDailyMeetingId; }
            set { SetProperty(ref _localDailyMeetingId, value); }
        }
        public string WorkScope
        {
            get { return _workScope; }
            // IsModified is set only when SetProperty returns true. Assigning a value for which it
            // returns false leaves the flag unchanged.
            set { if (SetProperty(ref _workScope, value)) IsModified = true; }
        }
        public decimal? EstDaysOnTask
        {
            get { return _estDaysOnTask; }
            set { if (SetProperty(ref _estDaysOnTask, value)) IsModified = true; }
        }
        public decimal? DaysOnTask
        {
            get { return _daysOnTask; }
            set { if (SetProperty(ref _daysOnTask, value)) IsModified = true; }
        }
        public decimal? DaysRemaining
        {
            get { return _daysRemaining; }
            set { if (SetProperty(ref _daysRemaining, value)) IsModified = true; }
        }
        public decimal? PctCompleted
        {
            get { return _pctCompleted; }
            set { if (SetProperty(ref _pctCompleted, value)) IsModified = true; }
        }
        /// <summary>
        /// Nothing in this class sets IsModified back to false, so clearing it is up to callers.
        /// JsonIgnore keeps the flag out of JSON.
        /// </summary>
        [JsonIgnore]
        public bool IsModified
        {
            get { return _isModified; }
            set { SetProperty(ref _isModified, value); }
        }
        public string CreatedBy
        {
            get { return _createdBy; }
            set { SetProperty(ref _createdBy, value); }
        }
        public string ModifiedBy
        {
            get { return _modifiedBy; }
            set { SetProperty(ref _modifiedBy, value); }
        }
        public DateTime CreatedOn
        {
            get { return _createdOn; }
            set { SetProperty(ref _createdOn, value); }
        }
        public DateTime ModifiedOn
        {
            get { return _modifiedOn; }
            set { SetProperty(ref _modifiedOn, value); }
        }
    }
}
