/*
 * Reports whether a non-null string contains an e-mail-like substring; the pattern is unanchored,
 * so surrounding text still matches.
 */
using System.Text.RegularExpressions;

namespace BELVOVEX.Tools.Text
{
    public static class Check
    {
        public static bool IsEmail(string text)
        {
            return text != null &&
                Regex.IsMatch(text, @"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*");
        }
    }
}
