/*
 * Plain holder for a job's rig, client, location and inspection dates, with no change
 * notification, so bound views are not told when a value is reassigned.
 */
using System;

namespace LiftingGear_Windows.DataModel
{
    public class JobDataModel
    {
        public int RigId { get; set; }
        public string RigName { get; set; }
        public string RigLocation { get; set; }
        public string JobNumber { get; set; }
        public string JobDescription { get; set; }
        public DateTime InspectionDate { get; set; }
        public DateTime NextInpsection { get; set; }
        public string ClientName { get; set; }
        public string ClientAddress { get; set; }
        public string Location { get; set; }
    }
}
