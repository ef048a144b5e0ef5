/*
 * Plain data holder for job and report details: client, rig, job and order numbers, location,
 * dates, names and signature URLs, plus the manager's signature as bytes. Dates are kept as
 * strings, and the class holds no logic.
 */
namespace LiftingGear_Windows.Classes
{
    public class JobContextInfo
    {
        public string ClientName { get; set; }
        public string RigName { get; set; }
        public string JobNumber { get; set; }
        public string WONumber { get; set; }
        public string PoNumber { get; set; }
        public string CertifiedEquipmentColor { get; set; }
        public string RigLocation { get; set; }
        public string CompanyAddress { get; set; }
        public string ReportIssueDate { get; set; }
        public string ClientRepSignatureUrl { get; set; }
        public string ClientRepName { get; set; }
        public string JobDescription { get; set; }
        public string ModelNo { get; set; }
        public string ManagerName { get; set; }
        public string ManagerSignatureUrl { get; set; }
        public string InspectionDate { get; set; }
        public byte[] SingImageManagerBinary { get; set; }
    }
}
