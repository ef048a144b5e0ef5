/*
 * Holds one crane lifting media record as plain properties, keyed by MediaId and linked to an item
 * by ItemId.
 */
using System;

namespace ApiManager.Requests
{
    public class CraneLiftingMediaRequestModel
    {
        public int MediaId { get; set; }
        public int ItemId { get; set; }
        public string Description { get; set; }
        public string IDNumber { get; set; }

        public string MBL_SWL { get; set; }

        public string Manufacturer_DOM { get; set; }

        public string ECDeclarationOfConformity { get; set; }

        public DateTime? DateOfInstallation { get; set; }

        public string CreatedBy { get; set; }

        public string ModifiedBy { get; set; }

        /// <summary>
        /// Both CreatedOn and ModifiedOn are non-nullable here, so unset values are
        /// DateTime.MinValue.
        /// </summary>
        public DateTime CreatedOn { get; set; }

        public DateTime ModifiedOn { get; set; }
    }
}
