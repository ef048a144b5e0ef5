/*
 * Holds one picture or sketch attached to an inspected item, as a bindable model whose setters all
 * go through BaseModel.SetProperty. The serialized server-side id links the picture to its item,
 * while a separate device-side item key and the raw image bytes are kept out of JSON. The picture
 * content can therefore travel in JSON only through the Base64 string.
 */
using System;
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Picture or sketch of an inspected item (table Inspection_Item_Pictures).
    /// </summary>
    public class InspectionItemPicturesModel : BaseModel
    {
        /// <summary>
        /// Local row key; it is serialized, unlike the device-side item link below.
        /// </summary>
        private int _id;
        private int _pictureId;
        /// <summary>
        /// Item id that is written to JSON; ItemMasterId holds the local link and is not.
        /// </summary>
        private int _itemId;
        /// <summary>
        /// Device-side item key. Because of [JsonIgnore], an item picture rebuilt from JSON has 0
        /// here until local code assigns it.
        /// </summary>
        private int _itemMasterId;
        /// <summary>
        /// Picture and PicturePath are separate strings; nothing in this class keeps them
        /// consistent with each other.
        /// </summary>
        private string _picture;
        private string _picturePath;
        private string _thumbnailPath;
        private string _comments;
        /// <summary>
        /// IsSketch and IsGraphic are independent flags. Both may be true or both false, since no
        /// code here makes them exclusive.
        /// </summary>
        private bool _isSketch;
        private bool _isGraphic;
        /// <summary>
        /// Base64 text of the image, the only form of the image that Json.NET carries.
        /// </summary>
        private string _imageBase64;
        /// <summary>
        /// Raw bytes, never serialized. Nothing here converts between these bytes and ImageBase64,
        /// so filling one leaves the other untouched.
        /// </summary>
        private byte[] _itemImageBinary;
        private string _createdBy;
        private string _modifiedBy;
        /// <summary>
        /// Non-nullable, so an unset creation date is DateTime.MinValue, not null.
        /// </summary>
        private DateTime _createdOn;
        private DateTime _modifiedOn;

        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        public int PictureId
        {
            get { return _pictureId; }
            set { SetProperty(ref _pictureId, value); }
        }
        public int ItemId
        {
            get { return _itemId; }
            set { SetProperty(ref _itemId, value); }
        }
        [JsonIgnore]
        public int ItemMasterId
        {
            get { return _itemMasterId; }
            set { SetProperty(ref _itemMasterId, value); }
        }
        public string Picture
        {
            get { return _picture; }
            set { SetProperty(ref _picture, value); }
        }
        public string PicturePath
        {
            get { return _picturePath; }
            set { SetProperty(ref _picturePath, value); }
        }
        public string ThumbnailPath
        {
            get { return _thumbnailPath; }
            set { SetProperty(ref _thumbnailPath, value); }
        }
        public string Comments
        {
            get { return _comments; }
            set { SetProperty(ref _comments, value); }
        }
        public bool IsSketch
        {
            get { return _isSketch; }
            set { SetProperty(ref _isSketch, value); }
        }
        public bool IsGraphic
        {
            get { return _isGraphic; }
            set { SetProperty(ref _isGraphic, value); }
        }
        public string ImageBase64
        {
            get { return _imageBase64; }
            set { SetProperty(ref _imageBase64, value); }
        }
        [JsonIgnore]
        public byte[] ItemImageBinary
        {
            get { return _itemImageBinary; }
            set { SetProperty(ref _itemImageBinary, value); }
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
