/*
 * Holds one inspection section for a prompt tab and raises change notification through SetProperty
 * when it is replaced. The constructor starts it as an empty SectionDataModel rather than null.
 */
using LiftingGear_Windows.DataModel;
using DORVERIX.Entities;
using VelteVel.APIResponses;

namespace LiftingGear_Windows.ViewModels.ItemInspection
{
    public class InspectionPromptTabItem:BaseModel
    {
        private SectionDataModel _section;
        public SectionDataModel InspectionSection
        {
            get { return _section; }
            set { SetProperty(ref _section, value); }
        }

        public InspectionPromptTabItem()
        {
            InspectionSection = new SectionDataModel();
        }
    }
}
