/*
 * Imported with "using static" by several controllers. The names of lookup items (countries, categories, statuses ...)
 * in a language: each keeps its names in columns Name<language> (NameDE).
 */
using System.Globalization;

namespace TALDAREN.Controllers
{
    public static class Localization
    {
        /// <summary>The lookup item's name in the culture's language (its Name column of that language, e.g. NameEN),
        /// else its German name (NameDE), else its Name.</summary>
        public static string GetName(this object item, CultureInfo ci)
        {
            var type = item.GetType();
            var property = type.GetProperty("Name" + ci.TwoLetterISOLanguageName.ToUpperInvariant()) ?? type.GetProperty("NameDE") ?? type.GetProperty("Name");
            return property?.GetValue(item, null) as string ?? item.ToString();
        }
    }
}
