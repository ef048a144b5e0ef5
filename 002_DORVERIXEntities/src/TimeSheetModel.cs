/*
 * Holds one time-sheet entry for a job as a BaseModel-derived bindable entity, plus a Validate
 * method that checks required fields. Every data property wraps a private field and writes through
 * SetProperty. Unlike the other entity models, none of them tracks an IsModified flag. Date,
 * FromTime and ToTime are kept as strings, so Validate only checks that they are present, not that
 * they parse or that ToTime follows FromTime. CreatedBy and ModifiedBy are mapped to CreatedById
 * and ModifiedById in JSON.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DORVERIX.Entities
{
    public class TimeSheetModel : BaseModel
    {
        private int _localId;
        private int _timeSheetId;
        private string _date;
        private string _fromTime;
        private string _toTime;
        private string _activity;
        private string _comments;
        private string _clientRepresentativeSignature;
        private string _inspectorSignature;
        /// <summary>
        /// Nullable so an unselected inspector can be told apart from a chosen one; Validate treats
        /// both null and 0 as missing.
        /// </summary>
        private int? _inspectorId;
        private string _inspectorName;
        private string _shift;        
        private string _createdBy;
        private string _modifiedBy;
        private int _jobId;
        private DateTime _modifiedOn;
        private DateTime _createdOn;
        private string _syncId;
        private string _syncStatus;
        private int _isDeleted;
        private int _isUpdated;

        /// <summary>
        /// Result of the last Validate call; it is a plain auto-property that does not go through
        /// SetProperty, and JsonIgnore keeps it out of JSON.
        /// </summary>
        [JsonIgnore]
        public bool IsValidForm { get; set; }

        public int LocalId
        {
            get { return _localId; }
            set { SetProperty(ref _localId, value); }
        }

        public int TimeSheetId
        {
            get { return _timeSheetId; }
            set { SetProperty(ref _timeSheetId, value); }
        }
        public string Date
        {
            get { return _date; }
            set { SetProperty(ref _date, value); }
        }
        public string FromTime
        {
            get { return _fromTime; }
            set { SetProperty(ref _fromTime, value); }
        }
        public string ToTime
        {
            get { return _toTime; }
            set { SetProperty(ref _toTime, value); }
        }
        public string Activity
        {
            get { return _activity; }
            set { SetProperty(ref _activity, value); }
        }
        public string Comments
        {
            get { return _comments; }
            set { SetProperty(ref _comments, value); }
        }
        public string ClientRepresentativeSignature
        {
            get { return _clientRepresentativeSignature; }
            set { SetProperty(ref _clientRepresentativeSignature, value); }
        }
        public string InspectorSignature
        {
            get { return _inspectorSignature; }
            set { SetProperty(ref _inspectorSignature, value); }
        }
        public int? InspectorId
        {
            get { return _inspectorId; }
            set { SetProperty(ref _inspectorId, value); }
        }
        public string InspectorName 
        {
            get { return _inspectorName; }
            set { SetProperty(ref _inspectorName, value); }
        }
        public string Shift
        {
            get { return _shift; }
            set { SetProperty(ref _shift, value); }
        }

        /// <summary>
        /// Newtonsoft.Json reads and writes this property under the name CreatedById rather than
        /// CreatedBy.
        /// </summary>
        [JsonProperty("CreatedById")]
        public string CreatedBy
        {
            get { return _createdBy; }
            set { SetProperty(ref _createdBy, value); }
        }

        /// <summary>
        /// Serialized under the name ModifiedById, matching the renaming of CreatedBy.
        /// </summary>
        [JsonProperty("ModifiedById")]
        public string ModifiedBy
        {
            get { return _modifiedBy; }
            set { SetProperty(ref _modifiedBy, value); }
        }

        public int JobId
        {
            get { return _jobId; }
            set { SetProperty(ref _jobId, value); }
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

        public string SyncId
        {
            get { return _syncId; }
            set { SetProperty(ref _syncId, value); }
        }

        public string SyncStatus
        {
            get { return _syncStatus; }
            set { SetProperty(ref _syncStatus, value); }
        }

        public int IsDeleted
        {
            get { return _isDeleted; }
            set { SetProperty(ref _isDeleted, value); }
        }

        public int IsUpdated
        {
            get { return _isUpdated; }
            set { SetProperty(ref _isUpdated, value); }
        }

        /// <summary>
        /// Runs every check rather than stopping at the first failure, then stores the outcome in
        /// IsValidForm and returns it. Example: Date set, InspectorId 0, Shift "Day", FromTime and
        /// ToTime blank adds three entries, so the count is 3 and the result is false.
        /// </summary>
        public bool Validate(bool setErrors = false)
        {
            var errors = new List<string>();

            // IsNullOrWhiteSpace means a value of only spaces counts as missing, the same as null
            // or empty.
            if (string.IsNullOrWhiteSpace(Date))
            {
                errors.Add("Date is required.");
            }

            // HasValue is tested first, so .Value is never read on null; 0 is treated as no
            // selection.
            if (!InspectorId.HasValue || InspectorId.Value == 0)
                errors.Add("Inspector is required.");

            if (string.IsNullOrWhiteSpace(Shift))
            {
                errors.Add("Shift is required.");
            }

            // Times are required, but their format and order are not checked.
            if (string.IsNullOrWhiteSpace(FromTime))
            {
                errors.Add("From Date is required.");
            }

            if (string.IsNullOrWhiteSpace(ToTime))
            {
                errors.Add("To Date is required.");
            }

            // Valid only when no check added an entry; the flag is overwritten on each call, so it
            // matches the current field values only right after Validate runs.
            IsValidForm = errors.Count == 0;

            return IsValidForm;
        }
    }
}
