/*
 * Escapes backslashes, braces, umlauts and ß for RTF, using \'xx hex codes for the letters. It
 * then adds an rtf1 header and a closing brace when its checks find them missing.
 */
using System;

namespace BELVOVEX.Tools.Text
{
    public static class Rtf
    {
        public static string ConvertTextIntoRtf(string s)
        {
            // Runs first, so the backslashes added by the later escapes are not doubled.
            s = s.Replace("\\", "\\\\");
            s = s.Replace("{", "\\{");
            s = s.Replace("}", "\\}");
            s = s.Replace("ü", "\\'fc");
            s = s.Replace("Ü", "\\'dc");
            s = s.Replace("ö", "\\'f6");
            s = s.Replace("Ö", "\\'d6");
            s = s.Replace("ä", "\\'e4");
            s = s.Replace("Ä", "\\'c4");
            s = s.Replace("ß", "\\'df");                    

            if (!s.StartsWith("{\\rtf1"))
            {
                s = "{\\rtf1" + Environment.NewLine + s;
            }

            // The text's braces are escaped by now: a trailing \} is the text's, and the group still needs its own.
            if (!s.EndsWith("}") || s.EndsWith("\\}"))
            {
                s = s + Environment.NewLine + "}";
            }

            return s;
        }
    }
}
