/*
 * Lists structures with type, side and code details plus an optional attached file.
 */
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class BulkStructuresResponse : BaseListResponse
    {
        public List<BulkStructureResponse> StructureList { get; set; }
    }

    public class BulkStructureResponse
    {
        public int StructureId { get; set; }
        public int ItemtypeId { get; set; }
        public string StructureName { get; set; }
        public string ComponentType { get; set; }
        public string StiffenerType { get; set; }
        /// <summary>
        /// Nullable, so a structure can arrive without a job number.
        /// </summary>
        public int? JobNo { get; set; }
        public string Code { get; set; }
        public string Side { get; set; }
        /// <summary>
        /// Audit dates are strings here, not DateTime, so their format is whatever the sender
        /// wrote.
        /// </summary>
        public string CreatedOn { get; set; }
        public string ModifiedOn { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
        /// <summary>
        /// The file can arrive as Base64File content, as FileURl, or both, alongside FileName.
        /// </summary>
        public string Base64File { get; set; }
        public string FileName { get; set; }
        public string FileURl { get; set; }
    }
}
