/*
 * Holds one UTI reading for an item: four thickness values plus minimum, allowed and diminution
 * figures, all nullable decimals.
 */
using System;

namespace ApiManager.Requests
{
    public class UTIReadingsRequestModel
    {
        public int UTIReadingId { get; set; }
        /// <summary>
        /// Nullable, so a reading may carry no item link.
        /// </summary>
        public int? ItemId { get; set; }
        /// <summary>
        /// Decimal keeps these values exact in base ten, and null leaves any of them unset.
        /// </summary>
        public decimal? ThicknessA { get; set; }
        public decimal? ThicknessB { get; set; }
        public decimal? ThicknessC { get; set; }
        public decimal? ThicknessD { get; set; }
        public decimal? MinGaugedThickness { get; set; }
        public decimal? MinAllowedThickness { get; set; }
        public decimal? DiminutionValue { get; set; }
        public decimal? DiminutionPercent { get; set; }
        public string Remarks { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
        public string SyncId { get; set; }
        public int IsUpdated { get; set; }
        public int IsDeleted { get; set; }
    }
}
