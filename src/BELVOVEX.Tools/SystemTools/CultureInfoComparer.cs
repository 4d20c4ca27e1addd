/*
 * Orders cultures by display name, ignoring case under the current culture's rules, so culture
 * lists can be sorted.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace BELVOVEX.Tools.SystemTools
{
    public class CultureInfoComparer : IComparer<CultureInfo>
    {
        public int Compare(CultureInfo x, CultureInfo y)
        {
            return new CaseInsensitiveComparer().Compare(x.DisplayName, y.DisplayName);
        }
    }
}
