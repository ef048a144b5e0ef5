/*
 * Returns inspection prompts, each with its own option list, section, audit fields and display
 * settings.
 */
using DORVERIX.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class InspectionPromptListResponse : BaseListResponse
    {
        public List<InspectionPromptRequestModel> InspectionPromptList { get; set; }
    }

    public class InspectionPromptRequestModel
    {
        /// <summary>
        /// Options list has no initializer and is null if omitted.
        /// </summary>
        public List<InspectionPromptOptionModel> PromptOptionsList { get; set; }
        public int InspectionPromptId { get; set; }
        /// <summary>
        /// Prompt text serializes under the key Text.
        /// </summary>
        [JsonProperty(PropertyName = "Text")]
        public string PromptText { get; set; }
        public bool IsShowDateAndCert { get; set; }
        /// <summary>
        /// Order is kept as a string, so comparing values compares text: "10" sorts before "2".
        /// </summary>
        public string InspectionPromptOrder { get; set; }
        public string AMC { get; set; }
        public int SectionId { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime ModifiedOn { get; set; }
    }

}
