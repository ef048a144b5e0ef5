/*
 * Holds one item-to-test link record as a bindable entity derived from BaseModel, with every
 * property stored in a private field and written through SetProperty. The ItemId, TestId,
 * LocalItemId and UserId setters raise IsModified when SetProperty returns true, so the flag
 * records edits to the link itself. The audit, sync and status fields change without touching the
 * flag. LocalTestId and IsModified carry JsonIgnore, so Newtonsoft.Json leaves them out of
 * serialized output and does not fill them when reading.
 */
using Newtonsoft.Json;
using System;

namespace DORVERIX.Entities
{
    public class ItemTestsModel : BaseModel
    {
        /// <summary>
        /// Backing fields; each is read and written only through its matching property, so
        /// SetProperty sees every assignment.
        /// </summary>
        private int _localTestId;
        private int _itemTestId;
        private int _itemId;
        private int _testId;
        private string _localItemId;
        private DateTime _createdOn;
        private DateTime _modifiedOn;
        private string _createdBy;
        private string _modifiedBy;
        private string _userId;
        private string _syncId;
        /// <summary>
        /// IsUpdated and IsDeleted are stored as int, not bool, and no setter here limits their
        /// values.
        /// </summary>
        private int _isUpdated;
        private int _isDeleted;

        /// <summary>
        /// Dirty flag for this instance; nothing in this class sets it back to false, so once an
        /// edit raises it, it stays true unless other code assigns false.
        /// </summary>
        private bool _isModified;


        /// <summary>
        /// Excluded from JSON by the attribute, so a round trip through Newtonsoft.Json leaves it
        /// at the int default 0.
        /// </summary>
        [JsonIgnore]
        public int LocalTestId
        {
            get { return _localTestId; }
            set { SetProperty(ref _localTestId, value); }
        }

        public int ItemTestId
        {
            get
            {
                return _itemTestId;
            }
            set
            {
                SetProperty(ref _itemTestId, value);
            }
        }

        public int ItemId
        {
            get
            {
                return _itemId;
            }
            set
            {
                // Only a reported change (SetProperty returning true) marks the record modified;
                // assigning the same value again leaves IsModified as it was.
                if (SetProperty(ref _itemId, value))
                    IsModified = true;
            }
        }

        public int TestId
        {
            get
            {
                return _testId;
            }
            set
            {
                if (SetProperty(ref _testId, value))
                    IsModified = true;
            }
        }

        public string LocalItemId
        {
            get
            {
                return _localItemId;
            }
            set
            {
                if (SetProperty(ref _localItemId, value))
                    IsModified = true;
            }
        }

        /// <summary>
        /// Audit timestamps and user fields do not touch IsModified, so stamping them while saving
        /// does not mark the record dirty.
        /// </summary>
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
                // UserId counts as an edit, unlike CreatedBy and ModifiedBy.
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
        /// Not serialized; Newtonsoft.Json fills properties through these setters, so deserializing
        /// a non-default ItemId, TestId, LocalItemId or UserId that SetProperty reports as a change
        /// can itself leave this flag true.
        /// </summary>
        [JsonIgnore]
        public bool IsModified
        {
            get { return _isModified; }
            set { SetProperty(ref _isModified, value); }
        }
    }
}
