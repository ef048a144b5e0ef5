/*
 * Stores procedure text for one item type, linked by ItemtypeId, with a local Id and a server
 * SopId. ItemTypeModel maps CreatedBy to the JSON key CreatedById, but this model names its
 * properties CreatedById and ModifiedById directly. Setters route through SetProperty of
 * BaseModel.
 */
using System;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Standard operating procedure text for an item type (table SOP).
    /// </summary>
    public class SOPModel : BaseModel
    {
        private int _id;
        private int _sopId;
        private int _itemtypeId;
        private string _sOP;
        private string _createdById;
        private string _modifiedById;
        private DateTime _createdOn;
        private DateTime _modifiedOn;

        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        public int SopId
        {
            get { return _sopId; }
            set { SetProperty(ref _sopId, value); }
        }
        /// <summary>
        /// ItemtypeId is the int key of an item type; when unset it reads 0, and nothing here
        /// checks that the item type exists.
        /// </summary>
        public int ItemtypeId
        {
            get { return _itemtypeId; }
            set { SetProperty(ref _itemtypeId, value); }
        }
        /// <summary>
        /// SOP holds the full procedure text with no length limit or format rule in this class.
        /// </summary>
        public string SOP
        {
            get { return _sOP; }
            set { SetProperty(ref _sOP, value); }
        }
        public string CreatedById
        {
            get { return _createdById; }
            set { SetProperty(ref _createdById, value); }
        }
        public string ModifiedById
        {
            get { return _modifiedById; }
            set { SetProperty(ref _modifiedById, value); }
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
