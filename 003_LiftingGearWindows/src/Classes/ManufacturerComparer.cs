/*
 * Treats two manufacturer models as equal when their ManufactureName values match, so hash sets
 * and Distinct keep one entry per name.
 */
using DORVERIX.Entities;
using System.Collections.Generic;

namespace LiftingGear_Windows.Classes
{
    public class ManufacturerComparer : IEqualityComparer<ManufacturerModel>
    {
        public bool Equals(ManufacturerModel x, ManufacturerModel y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;

            // Ordinal, case-sensitive string comparison; two null names count as equal.
            return x.ManufactureName == y.ManufactureName;
        }

        public int GetHashCode(ManufacturerModel obj)
        {
            // Null objects and null names both hash to 0, which is consistent with Equals.
            if (obj == null) return 0;

            // Use ManufacturerName for hashing, matching Equals
            int hashManufacturerName = obj.ManufactureName == null ? 0 : obj.ManufactureName.GetHashCode();

            return hashManufacturerName;
        }
    }
}
