using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;
using DORVERIX.Entities;



namespace LiftingGear_Windows.Classes
{
    /// <summary>
    /// Treats any two non-null objects as equal, and every hash is 0, so a distinct pass keeps at
    /// most one non-null value.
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
            return 0;
        }
    }

    /// <summary>
    /// Equality uses only the name, so records with the same name but different ids count as
    /// duplicates.
    /// </summary>
    public class ManufacturerComparer : IEqualityComparer<ManufacturerModel>
    {
        public bool Equals(ManufacturerModel x, ManufacturerModel y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x == null || y == null) return false;

            return x.ManufactureName == y.ManufactureName;
        }

        public int GetHashCode(ManufacturerModel obj)
        {
            if (ReferenceEquals(obj, null)) return 0;
            // The hash uses only the name, matching Equals, so equal names with different ids land in
            // the same bucket and are merged in a hashed distinct.
            var hashManufactureName = obj.ManufactureName == null ? 0 : obj.ManufactureName.GetHashCode();
            var hashCode = obj.ManufactureId.GetHashCode();
            return hashManufactureName;
        }
    }
}
