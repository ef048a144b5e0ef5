/*
 * Holds one crane lifting media entry tied to an item, as a bindable model whose setters only pass
 * values to the inherited SetProperty and add no further logic. Json.NET leaves out Id,
 * ItemMasterId and IsMediaType, so only the media details, identifiers, installation date and
 * audit fields travel in JSON. Member names double as JSON keys because nothing here renames them.
 */
using Newtonsoft.Json;
using System;

namespace DORVERIX.Entities
{
    public class CraneLiftingMediaModel : BaseModel
    {
        #region Private member variables Local 

        /// <summary>
        /// Id and ItemMasterId have JsonIgnore on their properties, so deserialization leaves both
        /// at 0 unless code assigns them.
        /// </summary>
        int _id;
        int _itemMasterId;
        int _mediaId;
        int _itemId;
        string _media;
        string _mediaType;
        string _description;
        string _idNumber;
        string _mblSwl;
        string _manufacturerDom;
        string _ecDeclarationOfConformity;
        /// <summary>
        /// The installation date is the only nullable date; the non-nullable audit dates read as
        /// DateTime.MinValue until they are assigned.
        /// </summary>
        DateTime? _dateOfInstallation;
        string _createdBy;
        string _modifiedBy;
        DateTime _createdOn;
        DateTime _modifiedOn;
        /// <summary>
        /// Client-side flag excluded from JSON.
        /// </summary>
        bool _isMediaType;
        #endregion

        #region Public properties 
        [JsonIgnore]
        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        [JsonIgnore]
        public int ItemMasterId
        {
            get { return _itemMasterId; }
            set { SetProperty(ref _itemMasterId, value); }
        }
        public int MediaId //CraneLifting Type that is according to ContainerEquipment Type
        {
            get { return _mediaId; }
            set { SetProperty(ref _mediaId, value); }
        }
        public int ItemId
        {
            get { return _itemId; }
            set { SetProperty(ref _itemId, value); }
        }
        public string Media //CraneLifting Name
        {
            get { return _media; }
            set { SetProperty(ref _media, value); }
        }
        public string MediaType //CraneLifting Type
        {
            get { return _mediaType; }
            set { SetProperty(ref _mediaType, value); }
        }

        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }
        public string IDNumber
        {
            get { return _idNumber; }
            set { SetProperty(ref _idNumber, value); }
        }
        /// <summary>
        /// The underscore is part of the serialized key, since no JsonProperty renames it; the same
        /// holds for Manufacturer_DOM.
        /// </summary>
        public string MBL_SWL
        {
            get { return _mblSwl; }
            set { SetProperty(ref _mblSwl, value); }
        }
        public string Manufacturer_DOM
        {
            get { return _manufacturerDom; }
            set { SetProperty(ref _manufacturerDom, value); }
        }
        /// <summary>
        /// Stored as free text, so any reference format is up to the caller.
        /// </summary>
        public string ECDeclarationOfConformity
        {
            get { return _ecDeclarationOfConformity; }
            set { SetProperty(ref _ecDeclarationOfConformity, value); }
        }
        /// <summary>
        /// Nullable, so an unknown installation date stays null instead of taking a default date.
        /// </summary>
        public DateTime? DateOfInstallation
        {
            get { return _dateOfInstallation; }
            set { SetProperty(ref _dateOfInstallation, value); }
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
        /// Both audit dates are non-nullable, so a JSON payload without them deserializes to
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
        /// <summary>
        /// Ignored by Json.NET in both directions, so a deserialized instance starts with false.
        /// </summary>
        [JsonIgnore]
        public bool IsMediaType
        {
            get { return _isMediaType; }
            set { SetProperty(ref _isMediaType, value); }
        }
        #endregion

    }
}
