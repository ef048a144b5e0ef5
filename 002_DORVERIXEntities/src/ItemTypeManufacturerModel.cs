/*
 * Links an item type to a manufacturer. Each side is held twice: once as a serialized id and once
 * as a device-side id that Json.NET skips, so only the server ids travel in JSON. Setters go
 * through BaseModel.SetProperty, and the audit dates are non-nullable.
 */
using System;
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Link between an item type and a manufacturer (table Item_Type_Manufacturer).
    /// </summary>
    public class ItemTypeManufacturerModel : BaseModel
    {
        private int _id;
        /// <summary>
        /// Link row id as serialized; Id is the local key and is serialized too.
        /// </summary>
        private int _itemTypeManufactureId;
        private int _itemTypeId;
        /// <summary>
        /// Device-side item type id under [JsonIgnore]; ItemTypeId above is the value sent.
        /// </summary>
        private int _localItemTypeId;
        private int _manufacturerId;
        /// <summary>
        /// Device-side manufacturer id under [JsonIgnore]; ManufacturerId is the serialized
        /// counterpart and is non-nullable here, unlike the nullable ManufacturerId of the item
        /// model.
        /// </summary>
        private int _localManId;
        private string _createdBy;
        private string _modifiedBy;
        /// <summary>
        /// Unset audit dates are DateTime.MinValue, not null.
        /// </summary>
        private DateTime _createdOn;
        private DateTime _modifiedOn;

        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        public int ItemTypeManufactureId
        {
            get { return _itemTypeManufactureId; }
            set { SetProperty(ref _itemTypeManufactureId, value); }
        }
        public int ItemTypeId
        {
            get { return _itemTypeId; }
            set { SetProperty(ref _itemTypeId, value); }
        }
        [JsonIgnore]
        public int LocalItemTypeId
        {
            get { return _localItemTypeId; }
            set { SetProperty(ref _localItemTypeId, value); }
        }
        public int ManufacturerId
        {
            get { return _manufacturerId; }
            set { SetProperty(ref _manufacturerId, value); }
        }
        [JsonIgnore]
        public int LocalManId
        {
            get { return _localManId; }
            set { SetProperty(ref _localManId, value); }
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
