/*
 * Wraps a list of class rules in a counted response; each rule belongs to a structure and carries
 * optional percentages and audit fields.
 */
using System;
using System.Collections.Generic;

namespace ApiManager.Response
{
    public class BulkClassRuleListResponse : BaseListResponse
    {
        public List<ClassRuleResponse> ClassRuleList { get; set; }
    }

    public class ClassRuleResponse
    {
        public int RuleId { get; set; }
        public int StructureId { get; set; }
        public string Class { get; set; }
        public string YearRange { get; set; }
        public string BottomType { get; set; }
        /// <summary>
        /// Nullable, so a rule can omit either percentage; an absent value stays null rather than
        /// becoming zero.
        /// </summary>
        public decimal? RenewDiminutionPercent { get; set; }
        public decimal? SubstantialDiminutionPercent { get; set; }
        public DateTime? CreatedOn { get; set; }
        public DateTime? ModifiedOn { get; set; }
        public string CreatedBy { get; set; }
        public string ModifiedBy { get; set; }
    }
}
