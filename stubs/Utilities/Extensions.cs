// Stand-in for the maker's APS.Utilities library (not served by any registry).
namespace APS.Utilities
{
    using System;
    using System.Linq;

    public static class Extensions
    {
        /// <summary>
        /// The string with only its letters and digits.
        /// </summary>
        public static string RemoveNonAlphaNumericCharacters(this string value)
        {
            return new string(value.Where(Char.IsLetterOrDigit).ToArray());
        }

        /// <summary>
        /// The date, or DateTime.MinValue when it is blank.
        /// </summary>
        public static DateTime ToDateTime(this DateTime? value)
        {
            return value ?? DateTime.MinValue;
        }
    }
}
