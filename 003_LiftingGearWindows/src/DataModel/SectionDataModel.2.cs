/*
 * Wraps a section and its prompt list for binding. List<T> raises no collection events, so adding
 * or removing prompts in place does not notify; assigning a new list goes through SetProperty.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace LiftingGear_Windows.DataModel
{
    public class SectionDataModel : BaseModel
    {
        private SectionModel _section;
        private List<InspectionPromptDataModel> _prompts;

        public SectionModel Section
        {
            get => _section;
            set
            {
                SetProperty(ref _section, value);
            }
        }

        public List<InspectionPromptDataModel> Prompts
        {
            get => _prompts;
            set
            {
                SetProperty(ref _prompts, value);
            }
        }
    }
}
