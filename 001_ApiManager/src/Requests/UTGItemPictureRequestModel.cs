/*
 * Carries one picture of a UTG inspection, with its image as base64 text, as an automatic-property
 * data object.
 */
using System;
using Newtonsoft.Json;

namespace ApiManager.Requests
{
    /// <summary>
    /// UTG inspection picture sent to the server, copied by property name from UTGItemPictureModel.
    /// </summary>
    public class UTGItemPictureRequestModel
    {
        /// <summary>
        /// Newtonsoft.Json writes and reads this property under the JSON name Id, so the server's
        /// row id lands here while PictureId stays a separate field.
        /// </summary>
        [JsonProperty("Id")]
        public int ServerRowId { get; set; }
        public int PictureId { get; set; }
        public string PicturePath { get; set; }
        public string Picture { get; set; }
        public int UTGInspectionId { get; set; }
        public string ThumbnailPath { get; set; }
        public int OldItemId { get; set; }
        public int OldPictureId { get; set; }
        public string Comments { get; set; }
        public bool IsSketch { get; set; }
        public string ImageBase64 { get; set; }
        public string SyncId { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        public string CreatedById { get; set; }
        public string ModifiedById { get; set; }
        public string CreatedByName { get; set; }
        public string ModifiedByName { get; set; }
    }
}
