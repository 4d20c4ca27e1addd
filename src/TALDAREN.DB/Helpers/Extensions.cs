/*
 * Adds a substring test on strings; the comparison is case-insensitive under the current culture
 * by default, but the caller may pass another.
 */
using System;

namespace TALDAREN.DB.Helpers
{
    public static class Extensions
    {
        public static bool CaseInsensitiveContains(this string text, string value,
          StringComparison stringComparison = StringComparison.CurrentCultureIgnoreCase)
        {
            // An empty value makes IndexOf return 0, so the result is true; a null text throws.
            return text.IndexOf(value, stringComparison) >= 0;
        }
    }
}
