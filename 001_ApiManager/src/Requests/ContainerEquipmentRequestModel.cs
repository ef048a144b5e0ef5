/*
 * Holds one container equipment record as settable properties with no behaviour. Besides the
 * equipment details, it carries audit fields, a sync id, and integer update and delete flags.
 */
using System;

namespace ApiManager.Requests
{
    public class ContainerEquipmentRequestModel
    {
        public int ContainerEquipmentId { get; set; }

        public int ItemId { get; set; }

        public string Type { get; set; }

        public string EquipmentName { get; set; }

        public string Description { get; set; }

        public string SerialNumber { get; set; }

        public string SWL { get; set; }

        public string CoCNumber { get; set; }

        public string ConformsTo { get; set; }

        public DateTime? InService { get; set; }

        public DateTime? PreviousExamination { get; set; }

        /// <summary>
        /// CreatedOn is not nullable, so an unset value is DateTime.MinValue, unlike the nullable
        /// ModifiedOn.
        /// </summary>
        public DateTime CreatedOn { get; set; }

        public DateTime? ModifiedOn { get; set; }

        public string CreatedBy { get; set; }

        public string ModifiedBy { get; set; }

        public string SyncId { get; set; }

        public int IsUpdated { get; set; }

        public int IsDeleted { get; set; }
    }
}
