/*
 * Describes one pipe inspection tool by name, serial number and model, plus audit timestamps and
 * an int sync id, with no JSON attributes.
 */
using System;

namespace ApiManager.Requests
{
    public class PipeInspectionToolRequest
    {
        public int InspectionToolId { get; set; }
        public string Name { get; set; }
        public string SerialNumber { get; set; }
        public string Model { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        public int SyncId { get; set; }
    }
}
