/*
 * The controllers' own resources: the program icon shown by the report preview (Properties/TALDAREN.ico, embedded).
 */
using System.Drawing;

namespace TALDAREN.Controllers.Properties
{
    internal static class Resources
    {
        internal static Icon TALDAREN
        {
            get
            {
                using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("TALDAREN.Controllers.Properties.TALDAREN.ico"))
                {
                    return new Icon(stream);
                }
            }
        }
    }
}
