/*
 * Holds one inspection prompt and the section it belongs to, with setters routed through
 * BaseModel.SetProperty. It has no Json attributes, so every property, including the local Id, is
 * serialized under its own name.
 */
using System;

namespace DORVERIX.Entities
{
    /// <summary>
    /// Inspection prompt (question) of a section (table Item_Inspection_Prompt).
    /// </summary>
    public class InspectionPromptModel : BaseModel
    {
        /// <summary>
        /// Local key, kept apart from InspectionPromptId; both are plain ints defaulting to 0.
        /// </summary>
        private int _id;
        private int _inspectionPromptId;
        /// <summary>
        /// Section link as a non-nullable int, so a prompt with no section set reads as 0.
        /// </summary>
        private int _sectionId;
        /// <summary>
        /// Question text is stored as given, with no length or empty check.
        /// </summary>
        private string _promptText;
        private string _createdBy;
        private string _modifiedBy;
        /// <summary>
        /// Audit dates are non-nullable and default to DateTime.MinValue when unset.
        /// </summary>
        private DateTime _createdOn;
        private DateTime _modifiedOn;

        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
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
        public string PromptText
        {
            get { return _promptText; }
            set { SetProperty(ref _promptText, value); }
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
