/*
 * Holds one picture record tied to a UTM inspection: keys, path strings, audit fields, an optional
 * image payload and a sketch flag. Every property keeps a private field and sends writes through
 * the inherited SetProperty, so that method's behaviour applies the same way to all of them.
 * Newtonsoft.Json attributes rename two audit fields and leave the raw image bytes out of JSON.
 */
using System;
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Model class for UTMInspPictures
    /// </summary>
    public class UTMInspPicturesModel : BaseModel
    {
        #region Properties     
        /// <summary>
        /// Id, UTMId, PictureId and UTMInspectId are plain ints with no checks, so an unset key
        /// reads as 0.
        /// </summary>
        private int _id;
        public int Id
        {
            get { return _id; }
            set { this.SetProperty(ref _id, value); }
        }
        private int _uTMId;
        public int UTMId
        {
            get { return _uTMId; }
            set { this.SetProperty(ref _uTMId, value); }
        }
        private int _pictureid;
        public int PictureId
        {
            get { return _pictureid; }
            set { this.SetProperty(ref _pictureid, value); }
        }
        private string _picturepath;
        public string PicturePath
        {
            get { return _picturepath; }
            set { this.SetProperty(ref _picturepath, value); }
        }
        private string _picture;
        public string Picture
        {
            get { return _picture; }
            set { this.SetProperty(ref _picture, value); }
        }
        private int _uTMInspectId;
        public int UTMInspectId
        {
            get { return _uTMInspectId; }
            set { this.SetProperty(ref _uTMInspectId, value); }
        }


        private DateTime _createdon;
        /// <summary>
        /// Gets or sets the CreatedOn
        /// </summary>
        public DateTime CreatedOn
        {
            get { return _createdon; }
            set { this.SetProperty(ref _createdon, value); }
        }

        private DateTime _modifiedon;
        /// <summary>
        /// Gets or sets the ModifiedOn
        /// </summary>
        public DateTime ModifiedOn
        {
            get { return _modifiedon; }
            set { this.SetProperty(ref _modifiedon, value); }
        }

        /// <summary>
        /// Newtonsoft reads and writes this value under the JSON key CreatedById, not under the C#
        /// property name.
        /// </summary>
        private string _createdby;
        /// <summary>
        /// Gets or sets the CreatedBy
        /// </summary>
        [JsonProperty("CreatedById")]
        public string CreatedBy
        {
            get { return _createdby; }
            set { this.SetProperty(ref _createdby, value); }
        }

        /// <summary>
        /// Renamed the same way as CreatedBy, to the key ModifiedById.
        /// </summary>
        private string _modifiedby;
        /// <summary>
        /// Gets or sets the ModifiedBy
        /// </summary>
        [JsonProperty("ModifiedById")]
        public string ModifiedBy
        {
            get { return _modifiedby; }
            set { this.SetProperty(ref _modifiedby, value); }
        }
        #endregion
        private string _thumbnailpath;
        public string ThumbnailPath
        {
            get { return _thumbnailpath; }
            set { this.SetProperty(ref _thumbnailpath, value); }
        }
        private byte[] _itemimagebinary;
        /// <summary>
        /// Newtonsoft skips this byte array when serializing, so it never appears in JSON.
        /// ImageBase64 is the string property that is serialized, though nothing here keeps the two
        /// in step.
        /// </summary>
        [JsonIgnore]
        public byte[] ItemImageBinary
        {
            get { return _itemimagebinary; }
            set { this.SetProperty(ref _itemimagebinary, value); }
        }
        private string _imagebase64;
        public string ImageBase64
        {
            get { return _imagebase64; }
            set { this.SetProperty(ref _imagebase64, value); }
        }
        private string _comments;
        public string Comments
        {
            get { return _comments; }
            set { this.SetProperty(ref _comments, value); }
        }
        /// <summary>
        /// Defaults to false, so a picture counts as a sketch only when a caller sets it.
        /// </summary>
        private bool _isSketch;
        public bool IsSketch
        {
            get { return _isSketch; }
            set { this.SetProperty(ref _isSketch, value); }
        }
    }
}
