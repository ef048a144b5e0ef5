/*
 * Holds one picture of a corrective action as a bindable entity. The image can be held two ways:
 * ImageBase64 is text that goes into JSON, while CarImageBinary holds raw bytes that JsonIgnore
 * keeps out of it. LocalCarId is also kept out, so CarID is the only action link serialized.
 */
using System;
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Picture of a corrective action (table Corrective_Actions_Pictures).
    /// </summary>
    public class CorrectiveActionsPicturesModel : BaseModel
    {
        private int _id;
        /// <summary>
        /// CarPicID and Id are separate fields, and CarID links the picture to its action; none of
        /// them is filled in from another here.
        /// </summary>
        private int _carPicID;
        private int _carID;
        private int _localCarId;
        private int _itemId;
        private string _pictureName;
        private string _picturePath;
        private string _thumbnailPath;
        private string _imageBase64;
        private byte[] _carImageBinary;
        private string _createdBy;
        private string _modifiedBy;
        private DateTime _createdOn;
        private DateTime _modifiedOn;

        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        public int CarPicID
        {
            get { return _carPicID; }
            set { SetProperty(ref _carPicID, value); }
        }
        public int CarID
        {
            get { return _carID; }
            set { SetProperty(ref _carID, value); }
        }
        [JsonIgnore]
        public int LocalCarId
        {
            get { return _localCarId; }
            set { SetProperty(ref _localCarId, value); }
        }
        public int ItemId
        {
            get { return _itemId; }
            set { SetProperty(ref _itemId, value); }
        }
        public string PictureName
        {
            get { return _pictureName; }
            set { SetProperty(ref _pictureName, value); }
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
        public string ImageBase64
        {
            get { return _imageBase64; }
            set { SetProperty(ref _imageBase64, value); }
        }
        /// <summary>
        /// Raw bytes stay on the object only; if the image must reach JSON, ImageBase64 has to be
        /// filled as well, since nothing here converts between the two.
        /// </summary>
        [JsonIgnore]
        public byte[] CarImageBinary
        {
            get { return _carImageBinary; }
            set { SetProperty(ref _carImageBinary, value); }
        }
        /// <summary>
        /// Unlike CorrectiveActionsModel, these audit fields carry no JsonProperty, so they
        /// serialize under their own names CreatedBy and ModifiedBy.
        /// </summary>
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
        /// Timestamps are plain DateTime and read DateTime.MinValue until set.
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
