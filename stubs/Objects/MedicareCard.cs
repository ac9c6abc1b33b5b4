// Stand-in for the maker's APS.Objects library (not served by any registry).
namespace APS.Objects
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// A Medicare card number: its digits, printed in the card's 4-5-1 grouping with any
    /// individual reference number after it.
    /// </summary>
    public class MedicareCard
    {
        private static readonly int[] GroupLengths = { 4, 5, 1 };

        private readonly string digits;

        public MedicareCard(string number)
        {
            digits = new string(number.Where(Char.IsDigit).ToArray());
        }

        public override string ToString()
        {
            var groups = new List<string>();
            int start = 0;

            foreach (int length in GroupLengths)
            {
                if (start >= digits.Length)
                {
                    break;
                }

                groups.Add(digits.Substring(start, Math.Min(length, digits.Length - start)));
                start += length;
            }

            if (start < digits.Length)
            {
                groups.Add(digits.Substring(start));
            }

            return String.Join(" ", groups);
        }
    }
}
