using LiftingGear_Windows.DAL;

namespace LiftingGear_Windows.Classes
{
    /// <summary>
    /// The two kinds of records kept in UTGInspections, by the sub category id UTGInspectionDAL
    /// is created with.
    /// </summary>
    public enum UTGDataSources
    {
        UTG = UTGInspectionDAL.UTGSubcategoryId,
        Piping = UTGInspectionDAL.PipingSubcategoryId
    }
}
