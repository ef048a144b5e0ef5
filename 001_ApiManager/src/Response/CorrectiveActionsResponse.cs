/*
 * Data for one corrective action tied to a job, an item and an inspection prompt result, with
 * optional image data and nested pictures.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using DORVERIX.Entities;

namespace ApiManager.Response
{
    public class CorrectiveActionsResponse
    {
        #region Properties
        public string SyncId { get; set; }

        public int JobNo { get; set; }

        public int carID { get; set; }

        public int ItemID { get; set; }

        /// <summary>
        /// Nullable, unlike the other ids, so it may be absent.
        /// </summary>
        public int? ExItemInspectionId { get; set; }

        public int InspectionPromptResultId { get; set; }

        public string Observation { get; set; }

        public string RecomendedActions { get; set; }

        public int Status { get; set; }

        public int CriticalityId { get; set; }

        public string Comments { get; set; }
        
        public DateTime CreatedOn { get; set; }

        public DateTime ModifiedOn { get; set; }
        
        /// <summary>
        /// Image content travels inline as a base64 string.
        /// </summary>
        public string ImageBase64 { get; set; }

        public bool IsDeleted { get; set; }

        public DateTime ActiveSince { get; set; }

        /// <summary>
        /// Audit users serialize as CreatedById and ModifiedById while the property names omit the
        /// Id suffix.
        /// </summary>
        [JsonProperty(PropertyName = "CreatedById")]
        public string CreatedBy { get; set; }

        [JsonProperty(PropertyName = "ModifiedById")]
        public string ModifiedBy { get; set; }
        public int ActionNumber { get; set; }

        public string CorrectiveActionStatus { get; set; }

        /// <summary>
        /// No initializer, so the picture list is null when omitted.
        /// </summary>
        public List<CorrectiveActionsPicturesModel> CorrectiveActionPictures { get; set; }
        #endregion
    }
}
