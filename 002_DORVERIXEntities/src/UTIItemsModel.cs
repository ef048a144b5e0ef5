/*
 * Represents one UTI item record, holding a name and an active state, as a BaseModel-derived
 * bindable entity. Each property wraps a private field that is set through SetProperty. ItemName
 * and IsActive are the only properties that raise IsModified, and they do so only when SetProperty
 * returns true. LocalUTIItemId and IsModified are JsonIgnore, so Newtonsoft.Json neither writes
 * nor reads them, while UTIItemId is the serialized identifier.
 */
using Newtonsoft.Json;
using System;

namespace DORVERIX.Entities
{
    public class UTIItemsModel : BaseModel
    {
        private int _localUTIItemId;
        private int _utiItemId;
        private string _itemName;
        /// <summary>
        /// Bool default is false, so a new item, or one deserialized without IsActive, is inactive.
        /// </summary>
        private bool _isActive;
        private DateTime _createdOn;
        private DateTime _modifiedOn;
        private string _createdBy;
        private string _modifiedBy;        
        private string _syncId;
        private int _isUpdated;
        private int _isDeleted;

        /// <summary>
        /// Dirty flag raised by ItemName or IsActive changes; no code in this class resets it.
        /// </summary>
        private bool _isModified;


        /// <summary>
        /// Not in JSON, so it stays 0 after deserialization until assigned.
        /// </summary>
        [JsonIgnore]
        public int LocalUTIItemId
        {
            get { return _localUTIItemId; }
            set { SetProperty(ref _localUTIItemId, value); }
        }

        public int UTIItemId
        {
            get
            {
                return _utiItemId;
            }
            set
            {
                SetProperty(ref _utiItemId, value);
            }
        }

        public string ItemName
        {
            get
            {
                return _itemName;
            }
            set
            {
                if (SetProperty(ref _itemName, value))
                    IsModified = true;
            }
        }

        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                // Toggling IsActive counts as an edit, so activating or deactivating an item marks
                // it modified.
                if (SetProperty(ref _isActive, value))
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
        /// Excluded from JSON; deserializing a non-default ItemName or an IsActive of true goes
        /// through the setters and can raise it.
        /// </summary>
        [JsonIgnore]
        public bool IsModified
        {
            get { return _isModified; }
            set { SetProperty(ref _isModified, value); }
        }
    }
}
