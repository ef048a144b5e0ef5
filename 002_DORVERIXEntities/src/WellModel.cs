/*
 * Holds one well's record as mutable properties: identifiers for the well, its rig and its client,
 * a well number, and who created or last modified it and when. Each property keeps its value in a
 * private backing field, and its setter passes that field by reference to SetProperty from
 * BaseModel, so every assignment goes through the same base-class path.
 */
using System;

namespace DORVERIX.Entities
{
    public class WellModel: BaseModel
    {
        private int _wellid;
        public int WellId
        {
            get { return _wellid; }
            set
            {
                // Passing the field by ref lets SetProperty read and assign it in place; writing
                // _wellid directly would bypass BaseModel.
                SetProperty(ref _wellid, value);
            }
        }
        private string _wellnumber;
        public string WellNUmber
        {
            get { return _wellnumber; }
            set
            {
                SetProperty(ref _wellnumber, value);
            }
        }
        private int _rigid;
        public int RigId
        {
            get { return _rigid; }
            set
            {
                SetProperty(ref _rigid, value);
            }
        }
        private int _clientid;
        public int ClientID
        {
            get { return _clientid; }
            set
            {
                SetProperty(ref _clientid, value);
            }
        }
        /// <summary>
        /// DateTime fields start at DateTime.MinValue, so a new instance reports that value for
        /// CreatedOn and ModifiedOn until they are set.
        /// </summary>
        private DateTime _createdon;
        public DateTime CreatedOn
        {
            get { return _createdon; }
            set
            {
                SetProperty(ref _createdon, value);
            }
        }
        private DateTime _modifiedon;
        public DateTime ModifiedOn
        {
            get { return _modifiedon; }
            set
            {
                SetProperty(ref _modifiedon, value);
            }
        }

        private string _createdby;
        public string CreatedBy
        {
            get { return _createdby; }
            set
            {
                SetProperty(ref _createdby, value);
            }
        }
        private string _modifiedby;
        public string ModifiedBy
        {
            get { return _modifiedby; }
            set
            {
                SetProperty(ref _modifiedby, value);
            }
        }
        /// <summary>
        /// Id is stored apart from WellId, and no setter copies one into the other.
        /// </summary>
        private int _id;
        public int Id
        {
            get { return _id; }
            set
            {
                SetProperty(ref _id, value);
            }
        }
    }
}
