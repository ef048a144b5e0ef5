/*
 * Holds one pipe inspection tool record with a local Id, a server InspectionToolId, a name and a
 * model. Every setter routes its value through SetProperty of BaseModel, and the audit dates are
 * DateTime rather than text.
 */
using System;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Pipe inspection tool lookup row (table Pipe_Inspection_Tool).
    /// </summary>
    public class PipeInspectionToolModel : BaseModel
    {
        private int _id;
        private int _inspectionToolId;
        private string _name;
        private string _model;
        private string _createdBy;
        private string _modifiedBy;
        private DateTime _createdOn;
        private DateTime _modifiedOn;

        /// <summary>
        /// Id and InspectionToolId are separate ints, both 0 until set; neither is derived from the
        /// other.
        /// </summary>
        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        public int InspectionToolId
        {
            get { return _inspectionToolId; }
            set { SetProperty(ref _inspectionToolId, value); }
        }
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }
        public string Model
        {
            get { return _model; }
            set { SetProperty(ref _model, value); }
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
        /// Unset dates read DateTime.MinValue, since DateTime cannot be null.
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
