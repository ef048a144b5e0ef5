/*
 * Records which internal rig location belongs to a job, keyed locally by LocalJobLocationId and
 * remotely by JobLocationId. LocalJobLocationId is the only member kept out of JSON, so the server
 * never sees or sets it. All four audit fields, including CreatedOn and ModifiedOn, are strings,
 * unlike the models that use DateTime.
 */
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Rig location attached to a job (table JobLocation); dates are kept as text.
    /// </summary>
    public class JobLocationModel : BaseModel
    {
        private int _localJobLocationId;
        private int _jobLocationId;
        private int _jobNo;
        private int _internalRigLocationId;
        private string _userId;
        private string _createdBy;
        private string _modifiedBy;
        private string _createdOn;
        private string _modifiedOn;

        /// <summary>
        /// Excluded from JSON both ways, so an instance built from a server payload reads 0 here
        /// until code sets it.
        /// </summary>
        [JsonIgnore]
        public int LocalJobLocationId
        {
            get { return _localJobLocationId; }
            set { SetProperty(ref _localJobLocationId, value); }
        }
        public int JobLocationId
        {
            get { return _jobLocationId; }
            set { SetProperty(ref _jobLocationId, value); }
        }
        public int JobNo
        {
            get { return _jobNo; }
            set { SetProperty(ref _jobNo, value); }
        }
        public int InternalRigLocationId
        {
            get { return _internalRigLocationId; }
            set { SetProperty(ref _internalRigLocationId, value); }
        }
        public string UserId
        {
            get { return _userId; }
            set { SetProperty(ref _userId, value); }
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
        /// <summary>
        /// Text dates are stored exactly as given; any parsing or formatting is left to the caller.
        /// </summary>
        public string CreatedOn
        {
            get { return _createdOn; }
            set { SetProperty(ref _createdOn, value); }
        }
        public string ModifiedOn
        {
            get { return _modifiedOn; }
            set { SetProperty(ref _modifiedOn, value); }
        }
    }
}
