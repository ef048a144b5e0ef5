using DORVERIX.Entities;

namespace LiftingGear_Windows.DataModel
{
    /// <summary>
    /// Row model of an inspection item list page (PagedData.Data). Only the type is used so far;
    /// the item screens add the members they bind.
    /// </summary>
    public class ItemInspectionDataModel : BaseModel
    {
    }
}
