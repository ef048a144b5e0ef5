/*
 * Returns UTM thickness readings in a counted response. Each reading links optionally to a panel,
 * panel group and report, holds up to forty separate thickness values and two parallel sets of
 * summary figures, plain and _F suffixed, each with its own status. The summary figures are stored
 * as given; nothing in these types computes averages, wastage or limits from the individual
 * readings.
 */
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class BulkUTMReadingsListResponse : BaseListResponse
    {
        public List<BulkUTMReadingResponse> UTMReadingList { get; set; }
    }

    public class BulkUTMReadingResponse
    {
        /// <summary>
        /// ReadingId is the only non-nullable id; the panel, group and report links may be null.
        /// </summary>
        public int ReadingId { get; set; }
        public int? PanelId { get; set; }
        public int? PanelGroupId { get; set; }
        public int? ReportId { get; set; }
        /// <summary>
        /// Forty fixed slots instead of a list: an unused slot stays null, and a reading with more
        /// than forty values cannot be represented.
        /// </summary>
        public decimal? Thickness1 { get; set; }
        public decimal? Thickness2 { get; set; }
        public decimal? Thickness3 { get; set; }
        public decimal? Thickness4 { get; set; }
        public decimal? Thickness5 { get; set; }
        public decimal? Thickness6 { get; set; }
        public decimal? Thickness7 { get; set; }
        public decimal? Thickness8 { get; set; }
        public decimal? Thickness9 { get; set; }
        public decimal? Thickness10 { get; set; }
        public decimal? Thickness11 { get; set; }
        public decimal? Thickness12 { get; set; }
        public decimal? Thickness13 { get; set; }
        public decimal? Thickness14 { get; set; }
        public decimal? Thickness15 { get; set; }
        public decimal? Thickness16 { get; set; }
        public decimal? Thickness17 { get; set; }
        public decimal? Thickness18 { get; set; }
        public decimal? Thickness19 { get; set; }
        public decimal? Thickness20 { get; set; }
        public decimal? Thickness21 { get; set; }
        public decimal? Thickness22 { get; set; }
        public decimal? Thickness23 { get; set; }
        public decimal? Thickness24 { get; set; }
        public decimal? Thickness25 { get; set; }
        public decimal? Thickness26 { get; set; }
        public decimal? Thickness27 { get; set; }
        public decimal? Thickness28 { get; set; }
        public decimal? Thickness29 { get; set; }
        public decimal? Thickness30 { get; set; }
        public decimal? Thickness31 { get; set; }
        public decimal? Thickness32 { get; set; }
        public decimal? Thickness33 { get; set; }
        public decimal? Thickness34 { get; set; }
        public decimal? Thickness35 { get; set; }
        public decimal? Thickness36 { get; set; }
        public decimal? Thickness37 { get; set; }
        public decimal? Thickness38 { get; set; }
        public decimal? Thickness39 { get; set; }
        public decimal? Thickness40 { get; set; }
        /// <summary>
        /// Summary values for the set without suffix; LimitThickness and the averages are
        /// independent of the slots above.
        /// </summary>
        public decimal? LimitThickness { get; set; }
        public decimal? AverageThickness { get; set; }
        public decimal? AverageWastagePercent { get; set; }
        public decimal? CorrosionAllowancePercent { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// The _F set mirrors the four figures and status above with its own values; the two sets
        /// are never reconciled here.
        /// </summary>
        public decimal? LimitThickness_F { get; set; }
        public decimal? AverageThickness_F { get; set; }
        public decimal? AverageWastagePercent_F { get; set; }
        public decimal? CorrosionAllowancePercent_F { get; set; }
        public string Status_F { get; set; }
        /// <summary>
        /// Audit dates are strings here, unlike the nullable DateTime fields in the UTM item rows.
        /// </summary>
        public string CreatedOn { get; set; }
        public string ModifiedOn { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
    }
}
