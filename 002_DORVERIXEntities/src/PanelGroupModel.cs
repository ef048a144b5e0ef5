/*
 * Represents a group of panels within a structure, holding both server ids and local ids for the
 * group and for its structure. The local ids and the IsNew and Synced flags are marked JsonIgnore,
 * so only server values and names reach JSON. Every setter passes through SetProperty of
 * BaseModel.
 */
using System;
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Group of panels of a structure (table PanelGroups).
    /// </summary>
    public class PanelGroupModel : BaseModel
    {
        private int _id;
        private int _panelGroupId;
        private int _localPanelGroupId;
        private string _groupName;
        private string _class;
        private int _structureId;
        private int _localStructureId;
        private bool _isNew;
        private bool _synced;
        private string _createdBy;
        private string _modifiedBy;
        private DateTime _createdOn;
        private DateTime _modifiedOn;

        /// <summary>
        /// Id, PanelGroupId and LocalPanelGroupId are three separate ints; none is computed from
        /// another here, and each reads 0 until set.
        /// </summary>
        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        public int PanelGroupId
        {
            get { return _panelGroupId; }
            set { SetProperty(ref _panelGroupId, value); }
        }
        /// <summary>
        /// Local ids are kept out of JSON in both directions, so a group read from a payload has 0
        /// here.
        /// </summary>
        [JsonIgnore]
        public int LocalPanelGroupId
        {
            get { return _localPanelGroupId; }
            set { SetProperty(ref _localPanelGroupId, value); }
        }
        public string GroupName
        {
            get { return _groupName; }
            set { SetProperty(ref _groupName, value); }
        }
        public string Class
        {
            get { return _class; }
            set { SetProperty(ref _class, value); }
        }
        /// <summary>
        /// StructureId is the serialized structure reference; LocalStructureId below is its local
        /// counterpart and is never filled from JSON.
        /// </summary>
        public int StructureId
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
        /// IsNew and Synced are local flags: JsonIgnore means they are never sent and stay false on
        /// groups built from JSON.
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
        public DateTime CreatedOn
        {
            get { return _createdOn; }
            set { SetProperty(ref _createdOn, value); }
        }
        public DateTime ModifiedOn
        {
            get { return _modifiedOn; }
            set { SetProperty(ref _modifiedOn, value); }
        }
    }
}
