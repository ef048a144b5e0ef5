/*
 * Carries job and report header data: client, rig and location, job, work order and PO numbers,
 * colours for certified, quarantined and rejected equipment, and signatures by URL or bytes.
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
        public string QuarantinedEquipmentColor { get; set; }
        public string RejectedEquipmentColor { get; set; }
        public string RigLocation { get; set; }
        public string CompanyAddress { get; set; }
        /// <summary>
        /// Dates are kept as strings, so their format is whatever the code filling them writes.
        /// </summary>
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
