/*
 * Plain holder for rig, job, client and inspection date details. It raises no change
 * notifications, so bound views are not told when a value is changed later.
 */
namespace LiftingGear_Windows.DataModel
{
    public class JobDataModel
    {
        public int RigId { get; set; }
        public string RigName { get; set; }
        public string RigLocation { get; set; }
        public string JobNumber { get; set; }
        public string JobDescription { get; set; }
        public System.DateTime InspectionDate { get; set; }
        public System.DateTime NextInpsection { get; set; }
        public string ClientName { get; set; }
        public string ClientAddress { get; set; }
        public string Location { get; set; }
    }
}
