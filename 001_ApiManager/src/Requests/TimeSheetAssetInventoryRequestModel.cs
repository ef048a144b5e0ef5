using System;
using System.Collections.Generic;

namespace ApiManager.Requests
{
    /// <summary>
    /// Asset inventory ids booked on one time sheet, sent to the server in one row.
    /// </summary>
    public class TimeSheetAssetInventoryRequestModel
    {
        public int TimeSheetAssetInventoryId { get; set; }
        public int TimeSheetId { get; set; }
        public List<int> AssetInventoryIds { get; set; }
        public string UserId { get; set; }
        public string SyncId { get; set; }
        public int IsUpdated { get; set; }
        public int IsDeleted { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime? ModifiedOn { get; set; }
    }
}
