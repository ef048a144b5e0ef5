/*
 * Holds one SuspectArea lookup row as a bindable object: a name with its local and external
 * numbers and DateTime audit fields. Every setter routes through SetProperty from BaseModel.
 * Unlike the standard and structure models, this class carries no IsNew flag and no [JsonIgnore]
 * marks, so every property, Id included, is serialized.
 */
using System;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Suspect area lookup row (table SuspectArea); Id is the local key, SusAreaId the server id.
    /// </summary>
    public class SuspectAreaModel : BaseModel
    {
        private int _id;
        private int _susAreaId;
        private string _susAreaName;
        private string _createdBy;
        private string _modifiedBy;
        private DateTime _createdOn;
        private DateTime _modifiedOn;

        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        public int SusAreaId
        {
            get { return _susAreaId; }
            set { SetProperty(ref _susAreaId, value); }
        }
        /// <summary>
        /// SusAreaName may be null; nothing here requires a value or trims it.
        /// </summary>
        public string SusAreaName
        {
            get { return _susAreaName; }
            set { SetProperty(ref _susAreaName, value); }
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
