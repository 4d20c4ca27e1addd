/*
 * Finds a culture by its exact English or native name, and lists the cultures for which a type's
 * resources exist. All three methods scan every culture the system knows.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Resources;

namespace BELVOVEX.Tools.SystemTools
{
    public static class Cultures
    {
        public static CultureInfo GetCultureInfoFromEnglishName(string englishName)
        {
            // Exact, case-sensitive match; the first culture in enumeration order wins, and null
            // is returned when none matches.
            foreach (var cultureInfo in CultureInfo.GetCultures(CultureTypes.AllCultures))
            {
                if (cultureInfo.EnglishName == englishName)
                {
                    // Returns a new CultureInfo built from the matched name rather than the
                    // enumerated instance.
                    return new CultureInfo(cultureInfo.Name);
                }
            }

            return null;
        }

        public static CultureInfo GetCultureInfoFromNativeName(string nativeName)
        {
            foreach (var cultureInfo in CultureInfo.GetCultures(CultureTypes.AllCultures))
            {
                if (cultureInfo.NativeName == nativeName)
                {
                    return new CultureInfo(cultureInfo.Name);
                }
            }

            return null;
        }

        //  list of culture info objects
        //  http://msdn2.microsoft.com/en-us/library/system.globalization.cultureinfo.aspx
        public static List<CultureInfo> GetInstalledCultures(System.Type resourceSetName)
        {
            var result = new List<CultureInfo>();
            // Resources are looked up under the given type's full name in that type's assembly.
            var rm = new ResourceManager(resourceSetName);

            var cultures = CultureInfo.GetCultures(CultureTypes.AllCultures);
            foreach (var culture in cultures)
            {
                try
                {
                    // tryParents is false, so a culture counts only when resources exist for that
                    // exact culture rather than being inherited from a parent; a culture whose
                    // lookup throws is skipped.
                    var rs = rm.GetResourceSet(culture, true, false);
                    if (rs != null)
                    {
                        result.Add(culture);
                    }
                }
                catch
                {
                }
            }

            return result;
        }
    }
}
