/*
 * Provides a comparison for natural, case-insensitive sorting of attribute names. Its (string,
 * string) → int shape fits Comparison<string>, so it can be passed to List.Sort.
 */
using System;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents
{
    public static class AttributeUtilities
    {
        /// <summary>
        /// Orders attribute names ignoring case, with runs of digits compared as numbers, so
        /// "ATTRIBUTE2" comes before "ATTRIBUTE10". Null sorts first.
        /// </summary>
        public static int CompareAttributeNames(string name1, string name2)
        {
            if (name1 == null || name2 == null)
                return name1 == null ? (name2 == null ? 0 : -1) : 1;

            int i = 0, j = 0;
            while (i < name1.Length && j < name2.Length)
            {
                // When both positions hold a digit, the whole digit runs are compared as numbers
                // without parsing them, so runs of any length cannot overflow.
                if (char.IsDigit(name1[i]) && char.IsDigit(name2[j]))
                {
                    int start1 = i, start2 = j;
                    while (i < name1.Length && char.IsDigit(name1[i])) i++;
                    while (j < name2.Length && char.IsDigit(name2[j])) j++;
                    // Leading zeros are dropped first. After that, the longer run is larger, and
                    // runs of equal length compare digit by digit. Example: "007" against "10"
                    // becomes "7" against "10", length 1 < 2, so the result is -1.
                    string digits1 = name1.Substring(start1, i - start1).TrimStart('0');
                    string digits2 = name2.Substring(start2, j - start2).TrimStart('0');
                    int result = digits1.Length != digits2.Length
                        ? digits1.Length.CompareTo(digits2.Length)
                        : string.CompareOrdinal(digits1, digits2);
                    if (result != 0)
                        return result;
                }
                else
                {
                    // A digit facing a letter compares by character code, so "A1" sorts before
                    // "AB".
                    int result = char.ToUpperInvariant(name1[i]).CompareTo(char.ToUpperInvariant(name2[j]));
                    if (result != 0)
                        return result;
                    i++;
                    j++;
                }
            }
            // When one name runs out, the name with characters left is larger: "ATTR" < "ATTR1".
            // Since "A01" and "A1" leave nothing over, they compare equal.
            return (name1.Length - i).CompareTo(name2.Length - j);
        }
    }
}
