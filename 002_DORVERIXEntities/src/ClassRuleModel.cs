/*
 * Holds one class rule attached to a structure as a bindable entity that is also serialized with
 * Newtonsoft.Json. Local-only keys and the IsNew flag carry JsonIgnore, so the JSON form holds
 * only RuleId, StructureId, Class and the audit fields.
 */
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Class rule of a structure (table ClassRules); dates are kept as text.
    /// </summary>
    public class ClassRuleModel : BaseModel
    {
        private int _localRuleId;
        private int _ruleId;
        private int _structureId;
        private int _localStructureId;
        private string _class;
        private bool _isNew;
        private string _createdBy;
        private string _modifiedBy;
        private string _createdOn;
        private string _modifiedOn;

        /// <summary>
        /// Left out of JSON, so a serialized rule never carries this local key; RuleId is the id
        /// that is sent.
        /// </summary>
        [JsonIgnore]
        public int LocalRuleId
        {
            get { return _localRuleId; }
            set { SetProperty(ref _localRuleId, value); }
        }
        public int RuleId
        {
            get { return _ruleId; }
            set { SetProperty(ref _ruleId, value); }
        }
        public int StructureId
        {
            get { return _structureId; }
            set { SetProperty(ref _structureId, value); }
        }
        /// <summary>
        /// Also left out of JSON, so StructureId alone identifies the structure in the serialized
        /// form.
        /// </summary>
        [JsonIgnore]
        public int LocalStructureId
        {
            get { return _localStructureId; }
            set { SetProperty(ref _localStructureId, value); }
        }
        public string Class
        {
            get { return _class; }
            set { SetProperty(ref _class, value); }
        }
        /// <summary>
        /// IsNew lives on the object only; JSON output and input neither write nor read it, so
        /// after deserializing it stays false.
        /// </summary>
        [JsonIgnore]
        public bool IsNew
        {
            get { return _isNew; }
            set { SetProperty(ref _isNew, value); }
        }
        public string CreatedBy
        {
            get { return _createdBy; }
            set { SetProperty(ref _createdBy, value); }
        }
        public string ModifiedBy
        {
            get { return _modifiedBy; }
            set { SetProperty(ref _modifiedBy, value); }
        }
        public string CreatedOn
        {
            get { return _createdOn; }
            set { SetProperty(ref _createdOn, value); }
        }
        public string ModifiedOn
        {
            get { return _modifiedOn; }
            set { SetProperty(ref _modifiedOn, value); }
        }
    }
}
