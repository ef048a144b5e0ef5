/*
 * Holds one daily-meeting picture record as a bindable model whose every setter goes through
 * BaseModel.SetProperty. Json.NET carries the server-side ids, paths, comment, Base64 image and
 * audit fields, while the local keys and the raw image bytes are kept out of any JSON.
 */
using System;
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Picture of a daily meeting (table Daily_Meeting_Pictures).
    /// </summary>
    public class DailyMeetingPicturesModel : BaseModel
    {
        /// <summary>
        /// Local key of this picture row; its [JsonIgnore] means Json.NET neither writes it nor
        /// fills it from incoming JSON.
        /// </summary>
        private int _localDMPId;
        private int _pictureId;
        private int _dailyMeetingId;
        /// <summary>
        /// Local counterpart of DailyMeetingId, also excluded from JSON, so linking a picture to
        /// its meeting on the device relies on this value and not on the serialized one.
        /// </summary>
        private int _localDailyMeetingId;
        private string _picturePath;
        private string _thumbnailPath;
        private string _comments;
        /// <summary>
        /// Text form of the image; it is the only image field that Json.NET serializes.
        /// </summary>
        private string _imageBase64;
        /// <summary>
        /// Raw image bytes, excluded from JSON. Nothing in this class converts between this array
        /// and ImageBase64, so code that fills one must fill the other itself if both are needed.
        /// </summary>
        private byte[] _itemImageBinary;
        /// <summary>
        /// Nullable, so an unset timestamp stays null rather than defaulting to DateTime.MinValue
        /// as the non-nullable audit dates of the item models do.
        /// </summary>
        private DateTime? _createdOn;
        private DateTime? _modifiedOn;
        private string _createdBy;
        private string _modifiedBy;

        /// <summary>
        /// With [JsonIgnore], a round trip through JSON returns this property as 0.
        /// </summary>
        [JsonIgnore]
        public int LocalDMPId
        {
            get { return _localDMPId; }
            set { SetProperty(ref _localDMPId, value); }
        }
        public int PictureId
        {
            get { return _pictureId; }
            set { SetProperty(ref _pictureId, value); }
        }
        public int DailyMeetingId
        {
            get { return _dailyMeetingId; }
            set { SetProperty(ref _dailyMeetingId, value); }
        }
        [JsonIgnore]
        public int LocalDailyMeetingId
        {
            get { return _localDailyMeetingId; }
            set { SetProperty(ref _localDailyMeetingId, value); }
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
        public DateTime? CreatedOn
        {
            get { return _createdOn; }
            set { SetProperty(ref _createdOn, value); }
        }
        public DateTime? ModifiedOn
        {
            get { return _modifiedOn; }
            set { SetProperty(ref _modifiedOn, value); }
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
    }
}
