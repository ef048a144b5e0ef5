/*
 * Holds one panel with its name, its structure and group links, and four optional thickness
 * readings. Server ids and measurements go to JSON, while LocalPanelId, LocalStructureId, IsNew
 * and Synced are ignored there and live only locally. StructureId, PanelGroupId and the thickness
 * values are nullable, so an absent value stays null instead of becoming 0. Audit dates are
 * strings.
 */
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Panel of a structure (table Panels); dates are kept as text.
    /// </summary>
    public class PanelModel : BaseModel
    {
        private int _localPanelId;
        private int _panelId;
        private string _panelName;
        private string _description;
        private int? _structureId;
        private int _localStructureId;
        private int? _panelGroupId;
        private decimal? _asBuiltThickness;
        private decimal? _reassessmentThickness;
        private decimal? _asBuiltThickness_F;
        private decimal? _reassessmentThickness_F;
        private bool _isNew;
        private bool _synced;
        private string _createdBy;
        private string _modifiedBy;
        private string _createdOn;
        private string _modifiedOn;

        /// <summary>
        /// Excluded from JSON, so a panel deserialized from the server reads 0 here until code
        /// assigns it.
        /// </summary>
        [JsonIgnore]
        public int LocalPanelId
        {
            get { return _localPanelId; }
            set { SetProperty(ref _localPanelId, value); }
        }
        public int PanelId
        {
            get { return _panelId; }
            set { SetProperty(ref _panelId, value); }
        }
        public string PanelName
        {
            get { return _panelName; }
            set { SetProperty(ref _panelName, value); }
        }
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }
        /// <summary>
        /// Nullable, so a panel can carry no server structure id at all; LocalStructureId below is
        /// a plain int and reads 0 when unset.
        /// </summary>
        public int? StructureId
        {
            get { return _structureId; }
            set { SetProperty(ref _structureId, value); }
        }
        [JsonIgnore]
        public int LocalStructureId
        {
            get { return _localStructureId; }
            set { SetProperty(ref _localStructureId, value); }
        }
        /// <summary>
        /// Nullable, so a panel outside any group holds null rather than 0.
        /// </summary>
        public int? PanelGroupId
        {
            get { return _panelGroupId; }
            set { SetProperty(ref _panelGroupId, value); }
        }
        /// <summary>
        /// All four thickness values are nullable decimals: null means no reading, which is
        /// distinct from a recorded 0.
        /// </summary>
        public decimal? AsBuiltThickness
        {
            get { return _asBuiltThickness; }
            set { SetProperty(ref _asBuiltThickness, value); }
        }
        public decimal? ReassessmentThickness
        {
            get { return _reassessmentThickness; }
            set { SetProperty(ref _reassessmentThickness, value); }
        }
        /// <summary>
        /// AsBuiltThickness_F and ReassessmentThickness_F are stored beside the values without the
        /// suffix; nothing here converts between them.
        /// </summary>
        public decimal? AsBuiltThickness_F
        {
            get { return _asBuiltThickness_F; }
            set { SetProperty(ref _asBuiltThickness_F, value); }
        }
        public decimal? ReassessmentThickness_F
        {
            get { return _reassessmentThickness_F; }
            set { SetProperty(ref _reassessmentThickness_F, value); }
        }
        /// <summary>
        /// IsNew and Synced are never sent or read in JSON and start out false.
        /// </summary>
        [JsonIgnore]
        public bool IsNew
        {
            get { return _isNew; }
            set { SetProperty(ref _isNew, value); }
        }
        [JsonIgnore]
        public bool Synced
        {
            get { return _synced; }
            set { SetProperty(ref _synced, value); }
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
        /// <summary>
        /// CreatedOn and ModifiedOn are kept as text, so no date parsing happens on assignment.
        /// </summary>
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
