/*
 * Holds one Section row as a bindable object: a local key, the section it refers to, the item type
 * it belongs to, and who created and last changed it and when. Every setter hands its new value to
 * SetProperty from BaseModel rather than writing the field directly, so all changes pass one
 * shared path.
 */
using System;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Checklist section of an item type (table Section).
    /// </summary>
    public class SectionModel : BaseModel
    {
        private int _id;
        private int _sectionId;
        private int _itemTypeId;
        private string _createdBy;
        private string _modifiedBy;
        private DateTime _createdOn;
        private DateTime _modifiedOn;

        /// <summary>
        /// Id and SectionId are separate keys with nothing here tying one to the other, so both
        /// must be set explicitly.
        /// </summary>
        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        public int SectionId
        {
            get { return _sectionId; }
            set { SetProperty(ref _sectionId, value); }
        }
        public int ItemTypeId
        {
            get { return _itemTypeId; }
            set { SetProperty(ref _itemTypeId, value); }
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
