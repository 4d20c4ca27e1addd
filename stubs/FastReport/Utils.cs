// Plain stand-in for FastReport.Utils (FastReport is not served): the UI style and the UI locale of a designer and
// preview that the stand-in does not have.
namespace FastReport.Utils
{
    public enum UIStyle
    {
        VistaGlass
    }

    public static class Res
    {
        /// <summary>The stand-in has no designer or preview whose texts a locale file (.frl) would translate:
        /// nothing is loaded.</summary>
        public static void LoadLocale(string fileName)
        {
        }
    }
}
