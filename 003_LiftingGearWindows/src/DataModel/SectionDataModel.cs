/*
 * Pairs a section with its prompt models; replacing Prompts notifies bindings, but adding or
 * removing items in the List itself raises nothing, as List<T> is not observable.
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
            get { return _section; }
            set { SetProperty(ref _section, value); }
        }

        public List<InspectionPromptDataModel> Prompts
        {
            get { return _prompts; }
            set { SetProperty(ref _prompts, value); }
        }
    }
}
