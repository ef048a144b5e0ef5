/*
 * Records one answer to an inspection prompt for one item, with setters routed through
 * BaseModel.SetProperty. The serialized fields name the prompt, section, item and chosen option by
 * id, while the device-side item key is excluded from JSON. The result date is text, whereas the
 * audit dates are DateTime.
 */
using System;
using Newtonsoft.Json;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Answer given to an inspection prompt for an item (table Inspection_Results).
    /// </summary>
    public class InspectionResultModel : BaseModel
    {
        /// <summary>
        /// Local key; Id and InspectionPromptResultId are independent ints, and this class does not
        /// keep them in step.
        /// </summary>
        private int _id;
        private int _inspectionPromptResultId;
        private int _inspectionPromptId;
        private int _sectionId;
        /// <summary>
        /// Item id written to JSON. ItemMasterId below is the local link that JSON never carries.
        /// </summary>
        private int _itemId;
        /// <summary>
        /// Device-side item key under [JsonIgnore]; after deserialization it is 0 until set
        /// locally.
        /// </summary>
        private int _itemMasterId;
        /// <summary>
        /// Selected option id as a non-nullable int, so "no option chosen" and an unset value both
        /// read as 0.
        /// </summary>
        private int _inspecPromptResultOptionId;
        private string _comments;
        private string _certNumber;
        /// <summary>
        /// Result date is a string stored without parsing, unlike CreatedOn and ModifiedOn, which
        /// are DateTime and default to DateTime.MinValue.
        /// </summary>
        private string _resultDate;
        private string _createdBy;
        private string _modifiedBy;
        private DateTime _createdOn;
        private DateTime _modifiedOn;

        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        public int InspectionPromptResultId
        {
            get { return _inspectionPromptResultId; }
            set { SetProperty(ref _inspectionPromptResultId, value); }
        }
        public int InspectionPromptId
        {
            get { return _inspectionPromptId; }
            set { SetProperty(ref _inspectionPromptId, value); }
        }
        public int SectionId
        {
            get { return _sectionId; }
            set { SetProperty(ref _sectionId, value); }
        }
        public int ItemId
        {
            get { return _itemId; }
            set { SetProperty(ref _itemId, value); }
        }
        [JsonIgnore]
        public int ItemMasterId
        {
            get { return _itemMasterId; }
            set { SetProperty(ref _itemMasterId, value); }
        }
        public int InspecPromptResultOptionId
        {
            get { return _inspecPromptResultOptionId; }
            set { SetProperty(ref _inspecPromptResultOptionId, value); }
        }
        public string Comments
        {
            get { return _comments; }
            set { SetProperty(ref _comments, value); }
        }
        public string CertNumber
        {
            get { return _certNumber; }
            set { SetProperty(ref _certNumber, value); }
        }
        public string ResultDate
        {
            get { return _resultDate; }
            set { SetProperty(ref _resultDate, value); }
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
