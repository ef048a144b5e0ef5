/*
 * Records one inspector's IRATA hours, split into rope and other hours for OS and OF plus training
 * hours, with derived totals for display. The hours setters and Details set IsModified only when
 * SetProperty reports a change. Each hours setter then raises a TotalHrs notification so bound
 * totals refresh. Ids, audit fields and sync markers are written without touching IsModified.
 */
using Newtonsoft.Json;
using System;

namespace DORVERIX.Entities
{
    public class IRATAHoursModel : BaseModel
    {
        #region Private member variables

        int _localIrataExpId;
        int _irataExpId;
        int _inspectorId;
        string _inspectorName;

        /// <summary>
        /// Nullable so an empty entry stays distinct from zero; the totals treat null as 0.
        /// </summary>
        decimal? _osRopeHrs;
        decimal? _osOtherHrs;
        decimal? _ofRopeHrs;
        decimal? _ofOtherHrs;
        decimal? _trainingHrs;
        string _details;

        /// <summary>
        /// Audit and sync fields, whose setters never mark the record modified.
        /// </summary>
        DateTime _createdOn;
        DateTime? _modifiedOn;
        string _createdBy;
        string _modifiedBy;
        int _isUpdated;
        int _isDeleted;
        string _syncId;
        bool _isModified;
        #endregion

        #region Public properties
        /// <summary>
        /// Local key kept out of JSON, so a deserialized record holds 0 here.
        /// </summary>
        [JsonIgnore]
        public int LocalIRATAExpId
        {
            get { return _localIrataExpId; }
            set { SetProperty(ref _localIrataExpId, value); }
        }
        public int IRATAExpId
        {
            get { return _irataExpId; }
            set { SetProperty(ref _irataExpId, value); }
        }

        public int InspectorId
        {
            get { return _inspectorId; }
            set { SetProperty(ref _inspectorId, value); }
        }

        public string InspectorName
        {
            get { return _inspectorName; }
            set { SetProperty(ref _inspectorName, value); }
        }

        public decimal? OS_RopeHrs
        {
            get { return _osRopeHrs; }
            // IsModified is set only when SetProperty returns true, but RaisePropertyChanged for
            // TotalHrs sits after the if and runs on every assignment, changed or not.
            set { if (SetProperty(ref _osRopeHrs, value)) IsModified = true; RaisePropertyChanged(nameof(TotalHrs)); }
        }

        public decimal? OS_OtherHrs
        {
            get { return _osOtherHrs; }
            set { if (SetProperty(ref _osOtherHrs, value)) IsModified = true; RaisePropertyChanged(nameof(TotalHrs)); }
        }

        public decimal? OF_RopeHrs
        {
            get { return _ofRopeHrs; }
            set { if (SetProperty(ref _ofRopeHrs, value)) IsModified = true; RaisePropertyChanged(nameof(TotalHrs)); }
        }

        public decimal? OF_OtherHrs
        {
            get { return _ofOtherHrs; }
            set { if (SetProperty(ref _ofOtherHrs, value)) IsModified = true; RaisePropertyChanged(nameof(TotalHrs)); }
        }

        public decimal? TrainingHrs
        {
            get { return _trainingHrs; }
            set { if (SetProperty(ref _trainingHrs, value)) IsModified = true; RaisePropertyChanged(nameof(TotalHrs)); }
        }

        public string Details
        {
            get { return _details; }
            // The same change-gated modified flag, with no total to refresh because Details is
            // text.
            set { if (SetProperty(ref _details, value)) IsModified = true; }
        }

        public DateTime CreatedOn
        {
            get { return _createdOn; }
            set { SetProperty(ref _createdOn, value); }
        }

        public DateTime? ModifiedOn
        {
            get { return _modifiedOn; }
            set { SetProperty(ref _modifiedOn, value); }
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

        public int IsUpdated
        {
            get { return _isUpdated; }
            set { SetProperty(ref _isUpdated, value); }
        }

        public int IsDeleted
        {
            get { return _isDeleted; }
            set { SetProperty(ref _isDeleted, value); }
        }

        public string SyncId
        {
            get { return _syncId; }
            set { SetProperty(ref _syncId, value); }
        }



        //UI Only ===============================================
        public decimal TotalRopeHrs => (OS_RopeHrs ?? 0) + (OF_RopeHrs ?? 0);
        /// <summary>
        /// Null counts as 0 in each sum, so a record with no hours reads 0 rather than null. For
        /// example, OS_OtherHrs 1 and OF_OtherHrs null give TotalOtherHrs 1.
        /// </summary>
        public decimal TotalOtherHrs => (OS_OtherHrs ?? 0) + (OF_OtherHrs ?? 0);
        /// <summary>
        /// Adds all five hour fields. For example, OS_RopeHrs 2.5, OF_RopeHrs null, OS_OtherHrs 1,
        /// OF_OtherHrs 0.5 and TrainingHrs 3 give 2.5 + 0 + 1 + 0.5 + 3 = 7.0. These computed
        /// members have no JsonIgnore, so Json.NET writes them when serializing.
        /// </summary>
        public decimal TotalHrs => (OS_RopeHrs ?? 0) + (OF_RopeHrs ?? 0) + (OS_OtherHrs ?? 0) + (OF_OtherHrs ?? 0) + (TrainingHrs ?? 0);
        //===========================================================================

        [JsonIgnore]
        public bool IsModified
        {
            // Never cleared in this class; once any hours or Details value changes, it stays true
            // until other code resets it.
            get { return _isModified; }
            set { SetProperty(ref _isModified, value); }
        }
        #endregion
    }
}
