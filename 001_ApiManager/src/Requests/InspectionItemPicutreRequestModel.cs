/*
 * Describes one picture attached to an inspection item, carrying its path, thumbnail path and an
 * optional Base64 image payload under fixed camel-case JSON keys. The creator and modifier are
 * serialized as "createdById" and "modifiedById".
 */
using System;
using Newtonsoft.Json;

namespace ApiManager.Requests
{
    public class InspectionItemPicutreRequestModel
    {
        [JsonProperty(PropertyName = "pictureId")]
        public int PictureId { get; set; }
        [JsonProperty(PropertyName = "picturePath")]
        public string PicturePath { get; set; }
        [JsonProperty(PropertyName = "picture")]
        public string Picture { get; set; }
        [JsonProperty(PropertyName = "itemId")]
        public int ItemId { get; set; }
        /// <summary>
        /// Non-nullable, so if the key is missing on deserialization both dates keep
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty(PropertyName = "createdOn")]
        public DateTime CreatedOn { get; set; }
        [JsonProperty(PropertyName = "modifiedOn")]
        public DateTime ModifiedOn { get; set; }
        [JsonProperty(PropertyName = "createdById")]
        public string CreatedBy { get; set; }
        [JsonProperty(PropertyName = "modifiedById")]
        public string ModifiedBy { get; set; }
        [JsonProperty(PropertyName = "thumbnailPath")]
        public string ThumbnailPath { get; set; }
        /// <summary>
        /// Only a string here; nothing in this type encodes or decodes it, and large images make
        /// the JSON body large.
        /// </summary>
        [JsonProperty(PropertyName = "imageBase64")]
        public string ImageBase64 { get; set; }
        /// <summary>
        /// An int, whereas several sibling models keep SyncId as a string.
        /// </summary>
        [JsonProperty(PropertyName = "syncId")]
        public int SyncId { get; set; }
    }
}
