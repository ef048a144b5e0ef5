/*
 * Returns UTM inspection reports in a counted response, each with ids, dates and three optional
 * attachments: a picture, a plan and a class file.
 */
using System;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class BulkUTMReportListResponse : BaseListResponse
    {
        public List<UTMReportResponse> UTMInspectionsList { get; set; }
    }

    public class UTMReportResponse
    {
        public int ReportId { get; set; }
        public string ItemSerialNumber { get; set; }
        public int LocationId { get; set; }
        public int InspectorId { get; set; }
        public int ClassRuleId { get; set; }
        public int JobNo { get; set; }
        public string SyncId { get; set; }
        public string InspectDate { get; set; }
        public int SubCategoryId { get; set; }
        /// <summary>
        /// Non-nullable DateTime and int fields fall back to DateTime.MinValue and 0 when missing.
        /// </summary>
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        public int StructureId { get; set; }
        public int ItemTypeID { get; set; }
        /// <summary>
        /// String fields start as empty strings, so an unset value serializes as "" rather than
        /// null; a JSON null on input still replaces the default.
        /// </summary>
        public string CreatedBy { get; set; } = string.Empty;
        public string ModifiedBy { get; set; } = string.Empty;

        public string PictureName { get; set; } = string.Empty;
        /// <summary>
        /// Each attachment group carries content as base64 alongside a path; both can be sent and
        /// nothing here checks that they agree.
        /// </summary>
        public string ImageBase64 { get; set; } = string.Empty;
        public string ThumbnailPath { get; set; } = string.Empty;
        public string PicturePath { get; set; } = string.Empty;

        public string PlanName { get; set; } = string.Empty;
        public string PlanFileSize { get; set; } = string.Empty;
        public string PlanFileExtension { get; set; } = string.Empty;
        public string PlanBase64 { get; set; } = string.Empty;
        public string PlanPath { get; set; } = string.Empty;

        public string ClassFileName { get; set; } = string.Empty;
        public string ClassFileSize { get; set; } = string.Empty;
        public string ClassFileExtension { get; set; } = string.Empty;
        public string ClassFileBase64 { get; set; } = string.Empty;
        public string ClassFilePath { get; set; } = string.Empty;

    }
}
