/*
 * Holds one picture of an inspection entry as a bindable model in which each setter only stores
 * its value through SetProperty, with no computed members. The image can be carried as a file
 * path, a thumbnail path, a Picture string, an ImageBase64 string, or raw bytes that never go into
 * JSON. Ids are plain ints and the sketch flag is a plain bool, so none of them can be null.
 */
using Newtonsoft.Json;
using System;

namespace DORVERIX.Entities
{
    public class UTMInspPicturesModel : BaseModel
    {
        /// <summary>
        /// Non-nullable ids read 0 when never set or when missing from the incoming JSON.
        /// </summary>
        private int _id;
        private int _uTMId;
        private int _pictureid;
        private string _picturepath;
        private string _picture;
        private int _uTMInspectId;
        private DateTime _createdon;
        private DateTime _modifiedon;
        private string _createdby;
        private string _modifiedby;
        private string _thumbnailpath;
        /// <summary>
        /// Raw image bytes stay local; JsonIgnore leaves JSON to carry the image only as strings.
        /// </summary>
        private byte[] _itemimagebinary;
        private string _imagebase64;
        private string _comments;
        /// <summary>
        /// A plain bool, unlike the nullable int flag with a bool wrapper in UTMFilesModel, so "not
        /// set" reads as false.
        /// </summary>
        private bool _isSketch;

        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        public int UTMId
        {
            get { return _uTMId; }
            set { SetProperty(ref _uTMId, value); }
        }
        public int PictureId
        {
            get { return _pictureid; }
            set { SetProperty(ref _pictureid, value); }
        }
        public string PicturePath
        {
            get { return _picturepath; }
            set { SetProperty(ref _picturepath, value); }
        }
        public string Picture
        {
            get { return _picture; }
            set { SetProperty(ref _picture, value); }
        }
        public int UTMInspectId
        {
            get { return _uTMInspectId; }
            set { SetProperty(ref _uTMInspectId, value); }
        }

       
        public DateTime CreatedOn
        {
            get { return _createdon; }
            set { SetProperty(ref _createdon, value); }
        }

        public DateTime ModifiedOn
        {
            get { return _modifiedon; }
            set { SetProperty(ref _modifiedon, value); }
        }

        /// <summary>
        /// Sent in JSON as "CreatedById", and ModifiedBy as "ModifiedById", matching UTMFilesModel.
        /// </summary>
        [JsonProperty("CreatedById")]
        public string CreatedBy
        {
            get { return _createdby; }
            set { SetProperty(ref _createdby, value); }
        }

        [JsonProperty("ModifiedById")]
        public string ModifiedBy
        {
            get { return _modifiedby; }
            set { SetProperty(ref _modifiedby, value); }
        }

        public string ThumbnailPath
        {
            get { return _thumbnailpath; }
            set { SetProperty(ref _thumbnailpath, value); }
        }

        [JsonIgnore]
        public byte[] ItemImageBinary
        {
            get { return _itemimagebinary; }
            set { SetProperty(ref _itemimagebinary, value); }
        }

        /// <summary>
        /// Kept apart from Picture; nothing here copies one into the other.
        /// </summary>
        public string ImageBase64
        {
            get { return _imagebase64; }
            set { SetProperty(ref _imagebase64, value); }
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
    }
}
