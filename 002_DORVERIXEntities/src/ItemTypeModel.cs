/*
 * Holds one item type record for moving between local storage and JSON, and every setter hands its
 * value to SetProperty of BaseModel. Newtonsoft attributes shape the JSON: IsNew is left out, and
 * the two author fields use the keys CreatedById and ModifiedById instead of their property names.
 */
using System;
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Item type master row (table ItemType); Id is the local key, ItemTypeID the server id.
    /// </summary>
    public class ItemTypeModel : BaseModel
    {
        private int _id;
        private int _itemTypeID;
        private string _name;
        private int _categoryTypeId;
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
        public int ItemTypeID
        {
            get { return _itemTypeID; }
            set { SetProperty(ref _itemTypeID, value); }
        }
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }
        public int CategoryTypeId
        {
            get { return _categoryTypeId; }
            set { SetProperty(ref _categoryTypeId, value); }
        }
        /// <summary>
        /// JsonIgnore keeps IsNew out of both serialization and deserialization, so no payload ever
        /// sets it and it stays false unless code assigns it.
        /// </summary>
        [JsonIgnore]
        public bool IsNew
        {
            get { return _isNew; }
            set { SetProperty(ref _isNew, value); }
        }
        /// <summary>
        /// JsonProperty renames the key in both directions, so the JSON key is CreatedById, not
        /// CreatedBy; ModifiedBy below follows the same rule with ModifiedById.
        /// </summary>
        [JsonProperty("CreatedById")]
        public string CreatedBy
        {
            get { return _createdBy; }
            set { SetProperty(ref _createdBy, value); }
        }
        [JsonProperty("ModifiedById")]
        public string ModifiedBy
        {
            get { return _modifiedBy; }
            set { SetProperty(ref _modifiedBy, value); }
        }
        /// <summary>
        /// DateTime cannot be null, so a record whose JSON has no CreatedOn keeps
        /// DateTime.MinValue.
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
