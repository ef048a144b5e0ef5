/*
 * Adds string helpers for letter case, word joining, whitespace collapsing and removing characters
 * outside a small ASCII set.
 */
using System;
using System.Linq;
using System.Text;

namespace LiftingGear_Windows.Strings
{
    public static class StringExtensions
    {
        /// <summary>
        /// Null or empty input returns an empty string, not null; otherwise only the first
        /// character changes.
        /// </summary>
        public static string UppercaseFirst(this string the_string)
        {
            // Check for empty string
            return string.IsNullOrEmpty(the_string) ? string.Empty : char.ToUpper(the_string[0]) + the_string.Substring(1);
        }
        public static string ToUpperCaseFirst(this string the_string)
        {
            if (the_string == null || the_string.Length < 2)
            {
                return the_string;
            }

            // An empty separator array splits on whitespace; input made only of whitespace leaves
            // no words, so words[0] throws.
            string[] words = the_string.Split(new char[] { }, StringSplitOptions.RemoveEmptyEntries);

            // process the first word
            string result = words[0].ToUpper() + " ";

            // process all the other words
            for (int i = 1; i < words.Length; i++)
            {
                // Later words are appended with no space between them: "hello big world" gives
                // "HELLO bigworld".
                result += words[i].Substring(0, 1).ToLower() + words[i].Substring(1);
            }

            return result;
        }


        public static string SplitIntoASentance(this string str)
        {

            // Inserts a space at each boundary where an ASCII lowercase letter meets an uppercase
            // one: "ItemTypeName" becomes "Item Type Name".
            return System.Text.RegularExpressions.Regex.Replace(str, "([a-z])([A-Z])", "$1 $2");

        }
        public static string ToCamelCase(this string the_string)
        {
            // If there are 0 or 1 characters, just return the string.
            if (the_string == null || the_string.Length < 2)
                return the_string;

            // Split the string into words.
            string[] words = the_string.Split(
                new char[] { }, StringSplitOptions.RemoveEmptyEntries);

            // Combine the words.
            string result = words[0].ToLower() + " ";
            // As above, later words join with no separator: "Hello big world" gives "hello
            // BigWorld".
            for (int i = 1; i < words.Length; i++)
            {
                result +=
                    words[i].Substring(0, 1).ToUpper() +
                    words[i].Substring(1);
            }


            return result;
        }
        public static string RemoveExtraSpaces(this string value)
        {
            // Any run of whitespace, including tabs and line breaks, becomes one space.
            return System.Text.RegularExpressions.Regex.Replace(value, @"\s+", " ");
        }

        public static string RemoveSpecialCharacters(this string str)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in str)
            {
                // Keeps only ASCII letters, digits, '.' and '_': "Wire-Rope 2.5t" becomes
                // "WireRope2.5t".
                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '.' || c == '_')
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }
        public static string TrimAndReduce(this string str)
        {

            // Spaces are collapsed before trimming: "  a \t b  " becomes "a b".
            return RemoveExtraSpaces(str).Trim();
        }
    }
}
