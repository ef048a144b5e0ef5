namespace LiftingGear_Windows
{
    /// <summary>
    /// Category ids of the local Category table, as the item screens switch on CurrentCategory.
    /// The code names no id for Safety Helmet, Labeling, Miscellaneous, Continuity Tag, SWL Label,
    /// Throat Anchors and Rope Adjustable Lanyard: they take ids no known category uses.
    /// </summary>
    public enum ItemCategoryType
    {
        TestAndVisual = 1,
        MagneticParticle = 2,
        DyePenetrant = 3,
        Visual = 4,
        ElectromagneticConductivity = 5,
        Quarantine = 7,
        Rejected = 8,
        RopeAccess = 1049,
        UltraSonic = 1050,
        UltraReport = 1052,
        UltraThickness = 1053,
        SafetyHelmet = -1,
        Labeling = -2,
        Miscellaneous = -3,
        ContinuityTag = -4,
        SWLLabel = -5,
        ThroatAnchors = -6,
        RopeAdjustableLanyard = -7
    }

    /// <summary>
    /// Category ids whose photo slots LoadCurrentCategoryPhotos reloads. The code names no id for Pre Use,
    /// Post Use and R Shackle: they take ids no known category uses.
    /// </summary>
    public enum DefaultCategories
    {
        TestVisual = 1,
        MPI = 2,
        DyePen = 3,
        Visual = 4,
        EddyCurrent = 5,
        Quarantined = 7,
        Rejected = 8,
        UltraSonic = 1050,
        UltraSonicReport = 1052,
        UltraSonicThick = 1053,
        PreUse = -1,
        PostUse = -2,
        RShackle = -3
    }
}
