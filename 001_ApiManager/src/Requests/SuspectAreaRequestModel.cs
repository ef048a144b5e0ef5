using System;

namespace ApiManager.Requests
{
    /// <summary>
    /// Suspect area row sent to the server; new instances start with name "UnKnown" and id 0 until
    /// real data is assigned.
    /// </summary>
    public class SuspectAreaRequestModel
    {
        public int Id { get; set; }
        public int SusAreaId { get; set; }
        public string SusAreaName { get; set; }
        public string SyncId { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime ModifiedOn { get; set; }

        public SuspectAreaRequestModel()
        {
            SusAreaId = 0;
            SusAreaName = "UnKnown";
            SyncId = "";
            CreatedBy = "";
            ModifiedBy = "";
        }
    }
}
