/*
 * Models one piece of container lifting equipment with paired local and non-local ids, audit
 * fields, sync markers and a modified flag. Edits to the descriptive fields and the two
 * examination dates pass through MarkDirty, which can raise IsModified. Ids, audit fields and sync
 * markers go only through SetProperty, so writing them never marks the record dirty. The class
 * raises its own PropertyChanged event through OnPropertyChanged, and MarkDirty uses that event
 * when it first sets IsModified.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace DORVERIX.Entities
{
    /// <summary>
    /// Container lifting equipment record that tracks whether it has been edited. Its editable
    /// setters call MarkDirty before SetProperty, so IsModified depends on the value still held.
    /// </summary>
    public class ContainerEquipmentModel : BaseModel
    {
        /// <summary>
        /// Raised by OnPropertyChanged; handlers attached here are notified of IsModified when
        /// MarkDirty first sets it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region Private member variables Local 
        /// <summary>
        /// Each id comes in a Local and a non-local form, for the record and for its item; only the
        /// local container id is kept out of JSON.
        /// </summary>
        int _localContainerEquipmentId;
        int _containerEquipmentId;
        int _localItemId;
        int _itemId;
        string _type;
        string _equipmentName;
        string _manufacturerName;
        string _description;
        string _serialNumber;
        string _swl;
        string _coCNumber;
        string _conformsTo;
        DateTime? _inService;
        DateTime? _previousExamination;
        DateTime _createdOn;
        DateTime? _modifiedOn;
        string _createdBy;
        string _modifiedBy;
        /// <summary>
        /// Sync markers held as ints rather than bools; this class gives them no meaning beyond
        /// storing them.
        /// </summary>
        int _isUpdated;
        int _isDeleted;
        string _syncId;
        bool _isModified;
        #endregion

        #region Public properties
        /// <summary>
        /// Not serialized, so incoming JSON never sets it and the value stays 0 unless code assigns
        /// it.
        /// </summary>
        [JsonIgnore]
        public int LocalContainerEquipmentId
        {
            get { return _localContainerEquipmentId; }
            set { SetProperty(ref _localContainerEquipmentId, value); }
        }
        public int ContainerEquipmentId
        {
            get { return _containerEquipmentId; }
            set { SetProperty(ref _containerEquipmentId, value); }
        }
        public int LocalItemId
        {
            get { return _localItemId; }
            set { SetProperty(ref _localItemId, value); }
        }
        public int ItemId
        {
            get { return _itemId; }
            set { SetProperty(ref _itemId, value); }
        }
        public string Type
        {
            get { return _type; }
            set {
                 // With Type currently null, assigning "Crane" leaves IsModified untouched. Once
                 // the field holds "Crane", any further assignment, even of "Crane" again, sets
                 // IsModified true.
                 MarkDirty(_type, value);
                SetProperty(ref _type, value); }
        }

        public string EquipmentName
        {
            get { return _equipmentName; }
            set {
                MarkDirty(_equipmentName, value);
                SetProperty(ref _equipmentName, value); }
        }

        public string ManufacturerName
        {
            get { return _manufacturerName; }
            set { 
                MarkDirty(_manufacturerName, value);
                SetProperty(ref _manufacturerName, value); }
        }

        public string Description
        {
            get { return _description; }
            set { 
                MarkDirty(_description, value);
                SetProperty(ref _description, value); }
        }

        public string SerialNumber
        {
            get { return _serialNumber; }
            set { 
                MarkDirty(_serialNumber, value);
                SetProperty(ref _serialNumber, value); }
        }

        public string SWL
        {
            get { return _swl; }
            set { 
                MarkDirty(_swl, value);
                SetProperty(ref _swl, value); }
        }

        public string CoCNumber
        {
            get { return _coCNumber; }
            set { 
                MarkDirty(_coCNumber, value);
                SetProperty(ref _coCNumber, value); }
        }

        public string ConformsTo
        {
            get { return _conformsTo; }
            set { 
                MarkDirty(_conformsTo, value);
                SetProperty(ref _conformsTo, value); }
        }

        /// <summary>
        /// For DateTime? the default is null, so setting a first date does not mark the record
        /// dirty, while changing or clearing an existing date does.
        /// </summary>
        public DateTime? InService
        {
            get { return _inService; }
            set {
                MarkDirty(_inService, value);
                SetProperty(ref _inService, value); }
        }

        public DateTime? PreviousExamination
        {
            get { return _previousExamination; }
            set {
                MarkDirty(_previousExamination, value);
                SetProperty(ref _previousExamination, value); 
            }
        }

        /// <summary>
        /// Audit fields bypass MarkDirty, so stamping them after a save does not set IsModified.
        /// </summary>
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

        /// <summary>
        /// Excluded from JSON, and nothing in this class sets it back to false, so clearing it
        /// after a save falls to the caller.
        /// </summary>
        [JsonIgnore]
        public bool IsModified
        {
            get { return _isModified; }
            set { SetProperty(ref _isModified, value); }
        }

        #endregion

        /// <summary>
        /// CallerMemberName fills in the calling property's name when no argument is passed; it is
        /// virtual, so subclasses can change how the event is raised.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Only CurrentValue is tested and NewValue is never compared, so the outcome depends
        /// solely on whether the field held a non-default value before the write.
        /// </summary>
        private void MarkDirty<T>(T CurrentValue, T NewValue)
        {
            if (!EqualityComparer<T>.Default.Equals(CurrentValue, default(T)))
            {
                // This guard limits the extra notification to the change from false to true; later
                // edits leave both the flag and the event alone.
                if (!IsModified)
                {
                    // The IsModified setter runs SetProperty, and then OnPropertyChanged raises
                    // this class's own event for the same property name.
                    IsModified = true;
                    OnPropertyChanged(nameof(IsModified));
                }
            }

        }
    }
}
