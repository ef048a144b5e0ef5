/*
 * Describes one structure row: its name and code, component and stiffener types, side, item type
 * and an attached file held as base64 text, with audit fields. The audit dates are plain strings,
 * so whatever text is set comes back unchanged, with no parsing or formatting. All setters pass
 * through SetProperty from BaseModel. LocalStructureId and IsNew carry [JsonIgnore], so
 * Newtonsoft.Json writes only the other properties and a deserialized instance starts with those
 * two at 0 and false.
 */
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Structure that panels and class rules belong to (table Structures); dates are kept as text.
    /// </summary>
    public class StructureModel : BaseModel
    {
        private int _localStructureId;
        private int _structureId;
        private string _structureName;
        private string _code;
        private string _componentType;
        private string _stiffenerType;
        private string _side;
        private int _itemtypeId;
        private string _base64File;
        private bool _isNew;
        private string _createdBy;
        private string _modifiedBy;
        private string _createdOn;
        private string _modifiedOn;

        [JsonIgnore]
        public int LocalStructureId
        {
            get { return _localStructureId; }
            set { SetProperty(ref _localStructureId, value); }
        }
        public int StructureId
        {
            get { return _structureId; }
            set { SetProperty(ref _structureId, value); }
        }
        public string StructureName
        {
            get { return _structureName; }
            set { SetProperty(ref _structureName, value); }
        }
        public string Code
        {
            get { return _code; }
            set { SetProperty(ref _code, value); }
        }
        /// <summary>
        /// UTMReadingModel treats the second twenty readings as flange readings only when
        /// ComponentType is exactly "Stiffeners" and StiffenerType is exactly "Web + Flange". Both
        /// comparisons are case-sensitive, so any other spelling or casing makes the structure
        /// web-only.
        /// </summary>
        public string ComponentType
        {
            get { return _componentType; }
            set { SetProperty(ref _componentType, value); }
        }
        public string StiffenerType
        {
            get { return _stiffenerType; }
            set { SetProperty(ref _stiffenerType, value); }
        }
        public string Side
        {
            get { return _side; }
            set { SetProperty(ref _side, value); }
        }
        public int ItemtypeId
        {
            get { return _itemtypeId; }
            set { SetProperty(ref _itemtypeId, value); }
        }
        /// <summary>
        /// Base64File holds the whole encoded file as one string and is serialized with the rest,
        /// so its full size goes into every JSON payload of this structure.
        /// </summary>
        public string Base64File
        {
            get { return _base64File; }
            set { SetProperty(ref _base64File, value); }
        }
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
