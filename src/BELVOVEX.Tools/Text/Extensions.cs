/*
 * String helpers: a Contains overload that takes a StringComparison by way of IndexOf, and a trim
 * that also strips byte-order marks and zero-width spaces.
 */
using System;

namespace BELVOVEX.Tools.Text
{
    public static class Extensions
    {
        public static bool Contains(this string s, string value, StringComparison comparison)
        {
            return s.IndexOf(value, comparison) >= 0;
        }

        public static string StripBOM(this string s)
        {
            return s.Trim().Trim(new[] { '\uFEFF', '\u200B' });
        }
    }
}
