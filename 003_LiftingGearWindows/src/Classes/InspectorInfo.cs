/*
 * Holds an inspector's name, qualification, signature as a URL or bytes, permit number and hour
 * totals split into on-rope, off-rope, other and total.
 */
namespace LiftingGear_Windows.Classes
{
    public class InspectorInfo
    {
        public string InspectorName { get; set; }
        public string Qualification { get; set; }
        public string SignatureUrl { get; set; }
        public byte[] SingImageBinary { get; set; }
        public decimal WorkingHours { get; set; }
        public string PermitNo { get; set; }
        public decimal OnRope { get; set; }
        public decimal OffRope { get; set; }
        public decimal Other { get; set; }
        public decimal TotaHours { get; set; }


    }
}
