using DORVERIX.Entities;

namespace LiftingGear_Windows.DataModel
{
    /// <summary>
    /// One row of the panel screen's list, wrapping a saved panel.
    /// </summary>
    public class PanelDataModel : BaseModel
    {
        private PanelModel _panel;
        public PanelModel Panel { get => _panel; set => SetProperty(ref _panel, value); }
    }
}
