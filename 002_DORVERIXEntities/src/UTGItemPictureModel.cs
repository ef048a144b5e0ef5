/*
 * Describes one picture attached to a UTG inspection, shaped both for local use and for JSON
 * exchanged through Newtonsoft.Json. Most properties store through the inherited SetProperty. The
 * local Id, the item master link, the inspection sync id, the raw image bytes and the sync status
 * are JsonIgnore, while image data can travel as the ImageBase64 string.
 */
using Newtonsoft.Json;
using System;

namespace DORVERIX.Entities
{
    public class UTGItemPictureModel : BaseModel
    {
        /// <summary>
        /// Id is kept out of JSON, and ServerRowId takes over the JSON key Id. Deserializing {"Id":
        /// 42} sets ServerRowId to 42 and leaves Id at 0 on a new instance. Serializing writes
        /// ServerRowId under Id.
        /// </summary>
        private int _id;
        [JsonIgnore]
        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        /// <summary>
        /// This is an auto-property, so unlike the other members it does not go through SetProperty
        /// when assigned.
        /// </summary>
        [JsonProperty("Id")]
        public int ServerRowId { get; set; }
        

        private int _pictureId;
        public int PictureId
        {
            get { return _pictureId; }
            set { SetProperty(ref _pictureId, value); }
        }

        private string _picturePath;
        public string PicturePath
        {
            get { return _picturePath; }
            set { SetProperty(ref _picturePath, value); }
        }

        private string _picture;
        public string Picture
        {
            get { return _picture; }
            set { SetProperty(ref _picture, value); }
        }

        private int _uTGInspectionId;
        public int UTGInspectionId
        {
            get { return _uTGInspectionId; }
            set { SetProperty(ref _uTGInspectionId, value); }
        }

        /// <summary>
        /// UTGItemMasterId stays local. Only UTGInspectionId above is sent as the link to the
        /// inspection.
        /// </summary>
        private int _uTGItemMasterId;
        [JsonIgnore]
        public int UTGItemMasterId
        {
            get { return _uTGItemMasterId; }
            set { SetProperty(ref _uTGItemMasterId, value); }
        }

        /// <summary>
        /// InspectionSyncId is JsonIgnore, so any sync-id matching against the parent inspection
        /// has to be done by local code before or after the exchange.
        /// </summary>
        private string _inspectionSyncId;
        [JsonIgnore]
        public string InspectionSyncId
        {
            get { return _inspectionSyncId; }
            set { SetProperty(ref _inspectionSyncId, value); }
        }
        private string _thumbnailPath;
        public string ThumbnailPath
        {
            get { return _thumbnailPath; }
            set { SetProperty(ref _thumbnailPath, value); }
        }

        /// <summary>
        /// OldItemId and OldPictureId are plain ints that serialize as-is and read 0 when unset.
        /// </summary>
        private int _oldItemId;
        public int OldItemId
        {
            get { return _oldItemId; }
            set { SetProperty(ref _oldItemId, value); }
        }

        private int _oldPictureId;
        public int OldPictureId
        {
            get { return _oldPictureId; }
            set { SetProperty(ref _oldPictureId, value); }
        }

        private string _comments;
        public string Comments
        {
            get { return _comments; }
            set { SetProperty(ref _comments, value); }
        }

        private bool _isSketch;
        public bool IsSketch
        {
            get { return _isSketch; }
            set { SetProperty(ref _isSketch, value); }
        }

        private DateTime _createdOn;
        public DateTime CreatedOn
        {
            get { return _createdOn; }
            set { SetProperty(ref _createdOn, value); }
        }

        private DateTime _modifiedOn;
        public DateTime ModifiedOn
        {
            get { return _modifiedOn; }
            set { SetProperty(ref _modifiedOn, value); }
        }

        private string _createdById;
        public string CreatedById
        {
            get { return _createdById; }
            set { SetProperty(ref _createdById, value); }
        }

        private string _modifiedById;
        public string ModifiedById
        {
            get { return _modifiedById; }
            set { SetProperty(ref _modifiedById, value); }
        }

        private string _createdByName;
        public string CreatedByName
        {
            get { return _createdByName; }
            set { SetProperty(ref _createdByName, value); }
        }

        private string _modifiedByName;
        public string ModifiedByName
        {
            get { return _modifiedByName; }
            set { SetProperty(ref _modifiedByName, value); }
        }

        /// <summary>
        /// The raw bytes are kept out of JSON, and ImageBase64 below is the serialized form of
        /// image data. This class does no conversion between the two, so a caller that needs both
        /// must fill both.
        /// </summary>
        private byte[] _itemImageBinary;

        [JsonIgnore]
        public byte[] ItemImageBinary
        {
            get { return _itemImageBinary; }
            set { SetProperty(ref _itemImageBinary, value); }
        }

        private string _imageBase64;
        public string ImageBase64
        {
            get { return _imageBase64; }
            set { SetProperty(ref _imageBase64, value); }
        }

        /// <summary>
        /// Sync status stays local, and no allowed values are defined here.
        /// </summary>
        private string _syncStatus;

        [JsonIgnore]
        public string SyncStatus
        {
            get { return _syncStatus; }
            set { SetProperty(ref _syncStatus, value); }
        }


    }
}
