/*
 * Holds one corrective action status lookup entry as a bindable entity: an Id with its display
 * Name plus audit fields.
 */
using System;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Corrective action status lookup row (table CorrectiveActionStatus).
    /// </summary>
    public class CorrectiveActionStatusModel : BaseModel
    {
        private int _id;
        private string _name;
        /// <summary>
        /// Unlike ClientModel and CorrectiveActionsModel, these audit user fields have no JSON
        /// renaming, so they serialize as CreatedBy and ModifiedBy.
        /// </summary>
        private string _createdBy;
        private string _modifiedBy;
        /// <summary>
        /// Timestamps are plain DateTime and read DateTime.MinValue when unset.
        /// </summary>
        private DateTime _createdOn;
        private DateTime _modifiedOn;

        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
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
