/*
 * Holds one class rule: a class name, year range and bottom type, with two optional diminution
 * percentages, audit strings and a sync identifier. Every property setter passes its backing
 * field, the new value and the property's own name to the inherited SetProperty, so each
 * assignment goes through BaseModel's handling. LocalRuleId and ClassRuleModel are kept out of
 * JSON; every other property is written and read by Newtonsoft.Json.
 */
using DORVERIX.Entities;
using Newtonsoft.Json;

namespace LiftingGear_Windows.DataModel
{
    public class ClassRuleDataModel : BaseModel
    {
        private int _localruleId;
        /// <summary>
        /// Newtonsoft.Json skips this property both ways, so a value set here is neither written
        /// out nor filled in from JSON.
        /// </summary>
        [JsonIgnore]
        public int LocalRuleId { get => _localruleId; set => SetProperty(ref _localruleId, value, nameof(LocalRuleId)); }

        private ClassRuleModel _classRuleModel;
        /// <summary>
        /// Also excluded from JSON, so the serialized form carries only the flat rule fields and
        /// never the nested model object.
        /// </summary>
        [JsonIgnore]
        public ClassRuleModel ClassRuleModel { get => _classRuleModel; set => SetProperty(ref _classRuleModel, value, nameof(ClassRuleModel)); }

        private int _ruleId;
        public int RuleId { get => _ruleId; set => SetProperty(ref _ruleId, value, nameof(RuleId)); }

        /// <summary>
        /// Nullable, so a rule can exist without a structure; JSON null maps to null here, not to
        /// zero.
        /// </summary>
        private int? _structureId;
        public int? StructureId { get => _structureId; set => SetProperty(ref _structureId, value, nameof(StructureId)); }

        private string _class;
        public string Class { get => _class; set => SetProperty(ref _class, value, nameof(Class)); } // e.g., "FEM 2M"

        private string _yearRange;
        public string YearRange { get => _yearRange; set => SetProperty(ref _yearRange, value, nameof(YearRange)); } // e.g., "1990-2000"

        private string _bottomType;
        public string BottomType { get => _bottomType; set => SetProperty(ref _bottomType, value, nameof(BottomType)); } // e.g., "Three Bottom".

        /// <summary>
        /// Both percentages are nullable, so a missing threshold stays null and is kept apart from
        /// an explicit 0.
        /// </summary>
        private decimal? _renewDiminutionPercent;
        public decimal? RenewDiminutionPercent { get => _renewDiminutionPercent; set => SetProperty(ref _renewDiminutionPercent, value, nameof(RenewDiminutionPercent)); } // e.g., 10.5

        private decimal? _substantialDiminutionPercent;
        public decimal? SubstantialDiminutionPercent { get => _substantialDiminutionPercent; set => SetProperty(ref _substantialDiminutionPercent, value, nameof(SubstantialDiminutionPercent)); } // e.g., 25.0

        /// <summary>
        /// The audit dates are plain strings; no format is parsed or checked here.
        /// </summary>
        private string _createdOn;
        public string CreatedOn { get => _createdOn; set => SetProperty(ref _createdOn, value, nameof(CreatedOn)); }

        private string _modifiedOn;
        public string ModifiedOn { get => _modifiedOn; set => SetProperty(ref _modifiedOn, value, nameof(ModifiedOn)); }

        private string _createdBy;
        public string CreatedBy { get => _createdBy; set => SetProperty(ref _createdBy, value, nameof(CreatedBy)); }

        private string _modifiedBy;
        public string ModifiedBy { get => _modifiedBy; set => SetProperty(ref _modifiedBy, value, nameof(ModifiedBy)); }

        private string _syncId;
        public string SyncId { get => _syncId; set => SetProperty(ref _syncId, value, nameof(SyncId)); }
    }
}
