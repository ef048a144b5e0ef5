/*
 * Carries one row of pipe specification data with a local Id and a server PipeDetailId. Every
 * dimension and grade value, including the outer diameters, weight and wall thickness, is held as
 * a string, so no unit conversion or numeric check happens here. The class carries no JSON
 * attributes, and every setter goes through SetProperty of BaseModel.
 */
using System;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Pipe detail lookup row (table PipeDetail); Id is the local key, PipeDetailId the server id.
    /// </summary>
    public class PipeDetailModel : BaseModel
    {
        private int _id;
        private int _pipeDetailId;
        private string _pipeOD;
        private string _grade;
        private string _range;
        private string _weightlbOrft;
        private string _nomWallThickness;
        private string _threadConnections;
        private string _toolJointOD;
        private string _createdBy;
        private string _modifiedBy;
        private DateTime _createdOn;
        private DateTime _modifiedOn;

        /// <summary>
        /// Id and PipeDetailId are independent ints, each 0 until assigned.
        /// </summary>
        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        public int PipeDetailId
        {
            get { return _pipeDetailId; }
            set { SetProperty(ref _pipeDetailId, value); }
        }
        /// <summary>
        /// Measurement values are text; they are stored exactly as supplied and never parsed in
        /// this class.
        /// </summary>
        public string PipeOD
        {
            get { return _pipeOD; }
            set { SetProperty(ref _pipeOD, value); }
        }
        public string Grade
        {
            get { return _grade; }
            set { SetProperty(ref _grade, value); }
        }
        public string Range
        {
            get { return _range; }
            set { SetProperty(ref _range, value); }
        }
        public string WeightlbOrft
        {
            get { return _weightlbOrft; }
            set { SetProperty(ref _weightlbOrft, value); }
        }
        public string NomWallThickness
        {
            get { return _nomWallThickness; }
            set { SetProperty(ref _nomWallThickness, value); }
        }
        public string ThreadConnections
        {
            get { return _threadConnections; }
            set { SetProperty(ref _threadConnections, value); }
        }
        public string ToolJointOD
        {
            get { return _toolJointOD; }
            set { SetProperty(ref _toolJointOD, value); }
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
        /// DateTime cannot be null, so unset dates read DateTime.MinValue.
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
