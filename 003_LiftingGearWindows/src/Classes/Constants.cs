namespace LiftingGear_Windows.Classes
{
    /// <summary>
    /// Fixed values the screens name. Only the category ids the ultrasonic report tabs set.
    /// </summary>
    public static class Constants
    {
        public static class Zentanor_Inspection
        {
            /// <summary>
            /// Category ids of the local Category table (as ItemCategoryType).
            /// </summary>
            public enum ZentanorInspectionCategory
            {
                UltrasonicExaminationReport = 1052,
                UltrasonicThicknessReport = 1053
            }
        }
    }
}
