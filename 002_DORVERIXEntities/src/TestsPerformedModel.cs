/*
 * Represents a test entry as a BaseModel-derived bindable entity whose properties each wrap a
 * private field and write through SetProperty. Only TestName and UserId raise IsModified, and only
 * when SetProperty returns true. The identifiers, SubCategoryId, audit and status fields change
 * without marking the record. LocalTestId and IsModified are marked JsonIgnore and never appear in
 * Newtonsoft.Json output.
 */
using Newtonsoft.Json;
using System;

namespace DORVERIX.Entities
{
    public class TestsPerformedModel:BaseModel
    {
        private int _localTestId;
        private int _testId;
        private string _testName;        
        private DateTime _createdOn;
        private DateTime _modifiedOn;
        private string _createdBy;
        private string _modifiedBy;
        private string _userId;
        private string _syncId;
        /// <summary>
        /// Both flags are int fields with no range checks here.
        /// </summary>
        private int _isUpdated;
        private int _isDeleted;

        /// <summary>
        /// Set true by TestName or UserId edits and not cleared anywhere in this class.
        /// </summary>
        private bool _isModified;


        /// <summary>
        /// Ignored by JSON, so after deserialization it keeps the int default 0 until other code
        /// assigns it.
        /// </summary>
        [JsonIgnore]
        public int LocalTestId
        {
            get { return _localTestId; }
            set { SetProperty(ref _localTestId, value); }
        }

        public int TestId
        {
            get
            {
                return _testId;
            }
            set
            {
                SetProperty(ref _testId, value);
            }
        }

        /// <summary>
        /// Backing field sits beside its property rather than with the others; like TestId, it
        /// changes without raising IsModified.
        /// </summary>
        private int _subCategoryId;
        public int SubCategoryId
        {
            get { return _subCategoryId; }
            set { SetProperty(ref _subCategoryId, value); }
        }

        public string TestName
        {
            get
            {
                return _testName;
            }
            set
            {
                // Assigning an equal name is not an edit: IsModified is raised only when
                // SetProperty returns true.
                if (SetProperty(ref _testName, value))
                    IsModified = true;
            }
        }

        public DateTime CreatedOn
        {
            get
            {
                return _createdOn;
            }
            set
            {
                SetProperty(ref _createdOn, value);
            }
        }

        public DateTime ModifiedOn
        {
            get
            {
                return _modifiedOn;
            }
            set
            {
                SetProperty(ref _modifiedOn, value);
            }
        }

        public string CreatedBy
        {
            get
            {
                return _createdBy;
            }
            set
            {
                SetProperty(ref _createdBy, value);
            }
        }

        public string ModifiedBy
        {
            get
            {
                return _modifiedBy;
            }
            set
            {
                SetProperty(ref _modifiedBy, value);
            }
        }

        public string UserId
        {
            get
            {
                return _userId;
            }
            set
            {
                if (SetProperty(ref _userId, value))
                    IsModified = true;
            }
        }

        public string SyncId
        {
            get
            {
                return _syncId;
            }
            set
            {
                SetProperty(ref _syncId, value);
            }
        }

        public int IsUpdated
        {
            get
            {
                return _isUpdated;
            }
            set
            {
                SetProperty(ref _isUpdated, value);
            }
        }

        public int IsDeleted
        {
            get
            {
                return _isDeleted;
            }
            set
            {
                SetProperty(ref _isDeleted, value);
            }
        }

        /// <summary>
        /// Kept out of JSON; because deserialization goes through the setters, a payload whose
        /// TestName or UserId SetProperty counts as a change leaves this true.
        /// </summary>
        [JsonIgnore]
        public bool IsModified
        {
            get { return _isModified; }
            set { SetProperty(ref _isModified, value); }
        }
    }
}
