using System.Collections.Generic;

namespace LiftingGear_Windows.Classes
{
    /// <summary>
    /// Any two non-null objects compare equal, and null equals only null. Distinct with this
    /// comparer therefore keeps at most one non-null item.
    /// </summary>
    public class ValueComparer : IEqualityComparer<object>
    {
        public bool Equals(object x, object y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;

            return true;
        }
        public int GetHashCode(object obj)
        {
            // All non-null values compare equal, so a single hash value keeps the contract.
            return 0;
        }
    }
}
