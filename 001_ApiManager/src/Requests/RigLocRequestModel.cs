/*
 * Plain data model for one rig location sketch, serialized with Newtonsoft.Json; only ImageBase64
 * carries an explicit JSON name.
 */
using Newtonsoft.Json;
using System;

namespace ApiManager.Requests
{
    public class RigLocRequestModel
    {
        public int LocSketchId { get; set; }
        public int InternalRigLocationId { get; set; }
        public int RigId { get; set; }
        public string FileName { get; set; }
        public string FileAttachmentUrl { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        public int SyncId { get; set; }

        /// <summary>
        /// The attribute fixes the JSON key as "imageBase64", whatever naming the serializer would
        /// otherwise apply to the property name.
        /// </summary>
        [JsonProperty("imageBase64")]
        public string ImageBase64 { get; set; }

        /// <summary>
        ///CreatedBy
        /// </summary>
        public string CreatedBy { get; set; }

        /// <summary>
        ///ModifiedBy
        /// </summary>
        public string ModifiedBy { get; set; }

    }
}
