using DORVERIX.Entities;

namespace LiftingGear_Windows.DataModel
{
    /// <summary>
    /// Form state holder of the daily meetings screen; the screen reads none of its members yet.
    /// </summary>
    public class DailyMeetingDataModel : BaseModel
    {
    }
}
