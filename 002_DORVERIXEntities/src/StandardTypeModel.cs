/*
 * Carries one StandardType row: a number and a display name, with creation and change audit fields
 * in DateTime form. Every setter goes through SetProperty from BaseModel. Only IsNew is marked
 * [JsonIgnore], so it is the one property that Newtonsoft.Json leaves out of serialized output and
 * never fills when reading JSON.
 */
using System;
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Standard type (table StandardType); Id is the local key, StandardID the server id.
    /// </summary>
    public class StandardTypeModel : BaseModel
    {
        private int _id;
        private int _standardID;
        private string _standardName;
        private bool _isNew;
        private string _createdBy;
        private string _modifiedBy;
        private DateTime _createdOn;
        private DateTime _modifiedOn;

        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        /// <summary>
        /// StandardID sits beside Id with no rule linking them, so a row can carry one without the
        /// other.
        /// </summary>
        public int StandardID
        {
            get { return _standardID; }
            set { SetProperty(ref _standardID, value); }
        }
        public string StandardName
        {
            get { return _standardName; }
            set { SetProperty(ref _standardName, value); }
        }
        /// <summary>
        /// A freshly deserialized instance always reads false here until code sets it.
        /// </summary>
        [JsonIgnore]
        public bool IsNew
        {
            get { return _isNew; }
            set { SetProperty(ref _isNew, value); }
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
