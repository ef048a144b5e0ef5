/*
 * Describes one picture tied to an inspection record by UTMInspectId, with path, thumbnail path
 * and optional Base64 data; with no attributes, JSON names come from the property names.
 */
using Newtonsoft.Json;
using System;

namespace ApiManager.Requests
{
    public class UTMInspectionPicturesRequestModel
    {
        public int PictureId { get; set; }
        public string PicturePath { get; set; }
        public string Picture { get; set; }
        public int UTMInspectId { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
        public string ThumbnailPath { get; set; }
        public string ImageBase64 { get; set; }
        public int SyncId { get; set; }
    }
}
