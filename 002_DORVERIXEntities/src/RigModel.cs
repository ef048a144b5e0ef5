/*
 * Describes one rig by RigID and name and ties it to a client through ClientID, with every setter
 * going through SetProperty of BaseModel.
 */
using System;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Rig row (table Rigs, key RigID) of a client.
    /// </summary>
    public class RigModel : BaseModel
    {
        private int _rigID;
        private string _rigName;
        private int _clientID;
        private string _createdBy;
        private string _modifiedBy;
        private DateTime _createdOn;
        private DateTime _modifiedOn;

        /// <summary>
        /// JobModel.RigID and LocationModel.RigId carry an int of the same name; nothing in this
        /// class links them, and RigID reads 0 until assigned.
        /// </summary>
        public int RigID
        {
            get { return _rigID; }
            set { SetProperty(ref _rigID, value); }
        }
        public string RigName
        {
            get { return _rigName; }
            set { SetProperty(ref _rigName, value); }
        }
        public int ClientID
        {
            get { return _clientID; }
            set { SetProperty(ref _clientID, value); }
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
        /// These DateTime fields default to DateTime.MinValue when never assigned.
        /// </summary>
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
