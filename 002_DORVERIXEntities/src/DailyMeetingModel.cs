/*
 * Holds one daily meeting report, with its pictures and work scope rows, as a bindable entity. It
 * also serializes with Newtonsoft.Json and validates itself for WPF forms through IDataErrorInfo.
 * Validation has two steps: Validate computes IsValidForm from ProjectName and MeetingDate and,
 * when asked, turns on error display and raises change notices for those two properties. The
 * indexer then reports text for whichever of them is still empty. Values used only on screen, such
 * as Inspectors, ThumbnailPicture and IsValidForm, carry JsonIgnore so they never reach the
 * serialized form.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using LiftingGear_Windows.Classes;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Daily meeting report (table DailyMeeting) with its pictures and work scope rows.
    /// </summary>
    public class DailyMeetingModel : BaseModel, IDataErrorInfo
    {
        /// <summary>
        /// LocalDailyMeetingId is a local key left out of JSON, while DailyMeetingId is serialized;
        /// nothing here keeps the two in step.
        /// </summary>
        private int _localDailyMeetingId;
        private int _dailyMeetingId;
        private int _jobId;
        /// <summary>
        /// Both dates are nullable; validation requires MeetingDate but not PrjStartDate.
        /// </summary>
        private DateTime? _meetingDate;
        private DateTime? _prjStartDate;
        private string _projectName;
        private string _activity;
        private string _workScope;
        private string _weather;
        private string _conReport;
        private string _addWork;
        private string _delays;
        /// <summary>
        /// Percentages, day counts and estimates are text, so nothing here checks or computes them.
        /// </summary>
        private string _pctWorkscope;
        private string _alloctDays;
        private string _onSiteDays;
        private string _estTime;
        private string _toolbox;
        private string _timeKeep;
        private string _performSwp;
        /// <summary>
        /// Weather readings come in pairs; the _M and _A fields are separate, and no code links one
        /// to the other.
        /// </summary>
        private string _windStrength_M;
        private string _windStrength_A;
        private string _temperature_M;
        private string _temperature_A;
        private string _relHumidity_M;
        private string _relHumidity_A;
        private string _cloudCover_M;
        private string _cloudCover_A;
        private string _precipitataion_M;
        private string _precipitataion_A;
        private string _description;
        /// <summary>
        /// Pictures are kept twice, as an ObservableCollection and as a List; neither is
        /// JsonIgnore, so both serialize, and nothing here copies one into the other.
        /// </summary>
        private ObservableCollection<DailyMeetingPicturesModel> _dailyMeetingPictures;
        private List<DailyMeetingPicturesModel> _dailyMeetingPicturesList;
        /// <summary>
        /// DailyWorkScope and both picture collections start null, unlike _inspectors below, so
        /// callers must assign them before adding rows.
        /// </summary>
        private List<WorkScopeModel> _dailyWorkScope;
        /// <summary>
        /// CreatedBy and ModifiedBy keep their own names in JSON, unlike ClientModel, where they
        /// map to CreatedById and ModifiedById.
        /// </summary>
        private string _createdBy;
        private string _modifiedBy;
        private DateTime _createdOn;
        private DateTime _modifiedOn;

        [JsonIgnore]
        public int LocalDailyMeetingId
        {
            get { return _localDailyMeetingId; }
            set { SetProperty(ref _localDailyMeetingId, value); }
        }
        public int DailyMeetingId
        {
            get { return _dailyMeetingId; }
            set { SetProperty(ref _dailyMeetingId, value); }
        }
        public int JobId
        {
            get { return _jobId; }
            set { SetProperty(ref _jobId, value); }
        }
        public DateTime? MeetingDate
        {
            get { return _meetingDate; }
            set { SetProperty(ref _meetingDate, value); }
        }
        public DateTime? PrjStartDate
        {
            get { return _prjStartDate; }
            set { SetProperty(ref _prjStartDate, value); }
        }
        public string ProjectName
        {
            get { return _projectName; }
            set { SetProperty(ref _projectName, value); }
        }
        public string Activity
        {
            get { return _activity; }
            set { SetProperty(ref _activity, value); }
        }
        public string WorkScope
        {
            get { return _workScope; }
            set { SetProperty(ref _workScope, value); }
        }
        public string Weather
        {
            get { return _weather; }
            set { SetProperty(ref _weather, value); }
        }
        public string ConReport
        {
            get { return _conReport; }
            set { SetProperty(ref _conReport, value); }
        }
        public string AddWork
        {
            get { return _addWork; }
            set { SetProperty(ref _addWork, value); }
        }
        public string Delays
        {
            get { return _delays; }
            set { SetProperty(ref _delays, value); }
        }
        public string PctWorkscope
        {
            get { return _pctWorkscope; }
            set { SetProperty(ref _pctWorkscope, value); }
        }
        public string AlloctDays
        {
            get { return _alloctDays; }
            set { SetProperty(ref _alloctDays, value); }
        }
        public string OnSiteDays
        {
            get { return _onSiteDays; }
            set { SetProperty(ref _onSiteDays, value); }
        }
        public string EstTime
        {
            get { return _estTime; }
            set { SetProperty(ref _estTime, value); }
        }
        public string Toolbox
        {
            get { return _toolbox; }
            set { SetProperty(ref _toolbox, value); }
        }
        public string TimeKeep
        {
            get { return _timeKeep; }
            set { SetProperty(ref _timeKeep, value); }
        }
        public string PerformSwp
        {
            get { return _performSwp; }
            set { SetProperty(ref _performSwp, value); }
        }
        public string WindStrength_M
        {
            get { return _windStrength_M; }
            set { SetProperty(ref _windStrength_M, value); }
        }
        public string WindStrength_A
        {
            get { return _windStrength_A; }
            set { SetProperty(ref _windStrength_A, value); }
        }
        public string Temperature_M
        {
            get { return _temperature_M; }
            set { SetProperty(ref _temperature_M, value); }
        }
        public string Temperature_A
        {
            get { return _temperature_A; }
            set { SetProperty(ref _temperature_A, value); }
        }
        public string RelHumidity_M
        {
            get { return _relHumidity_M; }
            set { SetProperty(ref _relHumidity_M, value); }
        }
        public string RelHumidity_A
        {
            get { return _relHumidity_A; }
            set { SetProperty(ref _relHumidity_A, value); }
        }
        public string CloudCover_M
        {
            get { return _cloudCover_M; }
            set { SetProperty(ref _cloudCover_M, value); }
        }
        public string CloudCover_A
        {
            get { return _cloudCover_A; }
            set { SetProperty(ref _cloudCover_A, value); }
        }
        public string Precipitataion_M
        {
            get { return _precipitataion_M; }
            set { SetProperty(ref _precipitataion_M, value); }
        }
        public string Precipitataion_A
        {
            get { return _precipitataion_A; }
            set { SetProperty(ref _precipitataion_A, value); }
        }
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }
        public ObservableCollection<DailyMeetingPicturesModel> DailyMeetingPictures
        {
            get { return _dailyMeetingPictures; }
            set { SetProperty(ref _dailyMeetingPictures, value); }
        }
        public List<DailyMeetingPicturesModel> DailyMeetingPicturesList
        {
            get { return _dailyMeetingPicturesList; }
            set { SetProperty(ref _dailyMeetingPicturesList, value); }
        }
        public List<WorkScopeModel> DailyWorkScope
        {
            get { return _dailyWorkScope; }
            set { SetProperty(ref _dailyWorkScope, value); }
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

        /// <summary>
        /// Starts as an empty list, so reading Inspectors never gives null unless a caller sets it
        /// to null.
        /// </summary>
        private List<InspectorInfo> _inspectors = new List<InspectorInfo>();
        private object _thumbnailPicture;

        /// <summary>
        /// Team members with their IRATA hour totals, gathered for the meeting's report.
        /// </summary>
        [JsonIgnore]
        public List<InspectorInfo> Inspectors
        {
            get { return _inspectors; }
            set { SetProperty(ref _inspectors, value); }
        }

        /// <summary>
        /// Thumbnail of the first picture (a BitmapImage), shown in the list. Typed object so the
        /// local database layer, which reads every property type of a row, needs no WPF type.
        /// </summary>
        [JsonIgnore]
        public object ThumbnailPicture
        {
            get { return _thumbnailPicture; }
            set { SetProperty(ref _thumbnailPicture, value); }
        }

        /// <summary>
        /// False until Validate(true) runs; any later Validate() or Validate(false) sets it back to
        /// false and hides the indexer errors again.
        /// </summary>
        private bool _showErrors;

        /// <summary>
        /// Result of the last Validate call; not kept in step with later edits.
        /// </summary>
        [JsonIgnore]
        public bool IsValidForm { get; set; }

        /// <summary>
        /// Error text for a bound field; ProjectName and MeetingDate are required. Nothing is
        /// reported until Validate(true) has run, so a new form shows no errors.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (!_showErrors) return null;
                // Whitespace counts as empty: a ProjectName of three spaces returns the message,
                // while a MeetingDate set to any date returns null for its column.
                if (columnName == nameof(ProjectName) && string.IsNullOrWhiteSpace(ProjectName)) return "This field is required.";
                if (columnName == nameof(MeetingDate) && MeetingDate == null) return "This field is required.";
                // Any other column name, including an unknown one, gives null, meaning no error.
                return null;
            }
        }

        /// <summary>
        /// Always null, so the object never reports a form-wide error; only the per-column indexer
        /// does.
        /// </summary>
        [JsonIgnore]
        public string Error { get { return null; } }

        /// <summary>
        /// Checks the required fields and stores the outcome in IsValidForm; with showErrors the
        /// bound controls are told to ask the indexer again.
        /// </summary>
        public bool Validate(bool showErrors = false)
        {
            // Stored before the check so that the notices raised below see the new display mode
            // when bindings call the indexer.
            _showErrors = showErrors;
            // Trace: ProjectName Hull with MeetingDate null gives false; ProjectName Hull with any
            // date gives true; a whitespace-only ProjectName gives false whatever the date.
            // IsValidForm is recomputed only here.
            IsValidForm = !string.IsNullOrWhiteSpace(ProjectName) && MeetingDate != null;
            // Without showErrors no notice is raised, so bindings are not prompted to re-read the
            // indexer even though _showErrors has just changed.
            if (showErrors)
            {
                OnPropertyChanged(nameof(ProjectName));
                OnPropertyChanged(nameof(MeetingDate));
            }
            return IsValidForm;
        }
    }
}
