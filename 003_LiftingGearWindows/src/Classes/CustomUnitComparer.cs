using System;
using System.Collections.Generic;

namespace LiftingGear_Windows.Classes
{
    public class CustomUnitComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            // A null on either side compares as equal to anything, which breaks ordering
            // consistency if nulls are sorted.
            if (x == null || y == null)
                return 0;

            // Check if both strings are purely alphabetic
            bool xIsAlphabetic = IsAlphabetic(x);
            bool yIsAlphabetic = IsAlphabetic(y);

            // Check if both strings are purely numeric
            bool xIsNumeric = IsNumeric(x);
            bool yIsNumeric = IsNumeric(y);

            // Check if strings are alphanumeric
            bool xIsAlphanumeric = IsAlphanumeric(x);
            bool yIsAlphanumeric = IsAlphanumeric(y);

            // Compare cases based on different scenarios
            if (xIsAlphabetic && !yIsAlphabetic)
                return -1; // Alphabetic strings come first
            else if (!xIsAlphabetic && yIsAlphabetic)
                return 1;  // Alphabetic strings come first
            else if (xIsAlphanumeric && !yIsAlphanumeric)
                return -1; // Alphanumeric strings come next
            else if (!xIsAlphanumeric && yIsAlphanumeric)
                return 1;  // Alphanumeric strings come next
            else if (xIsNumeric && !yIsNumeric)
                return 1;  // Numeric strings come after alphabetic and alphanumeric strings
            else if (!xIsNumeric && yIsNumeric)
                return -1; // Numeric strings come after alphabetic and alphanumeric strings
            else if (xIsNumeric && yIsNumeric)
            {
                string xt = x.TrimStart('0'), yt = y.TrimStart('0');
                int c = xt.Length != yt.Length ? xt.Length.CompareTo(yt.Length) : string.CompareOrdinal(xt, yt);
                return c != 0 ? c : string.CompareOrdinal(x, y);
            }
            else
                return string.Compare(x, y, StringComparison.OrdinalIgnoreCase); // Otherwise, perform a case-insensitive comparison
        }

        private bool IsAlphabetic(string value)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(value, @"^[A-Za-z\s]+$");
        }

        private bool IsNumeric(string value)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(value, @"^\d+$");
        }

        private bool IsAlphanumeric(string value)
        {
            // Needs at least one letter and one digit anywhere, and any other characters are
            // allowed too.
            return System.Text.RegularExpressions.Regex.IsMatch(value, @"^(?=.*[A-Za-z])(?=.*\d).+$");
        }
    }
}
