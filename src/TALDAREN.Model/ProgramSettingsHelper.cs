/*
 * The local program settings of this machine (file cache, image size), read from ProgramSettings.xml in the user's
 * settings folder; defaults when there is none.
 */
using System.IO;
using System.Xml.Serialization;

namespace TALDAREN.Model
{
    public class ProgramSettings
    {
        /// <summary>Keep downloaded files in FileCachePath.</summary>
        public bool UseFileCache { get; set; }

        public string FileCachePath { get; set; }

        /// <summary>Largest width or height, in pixels, of an uploaded image.</summary>
        public int MaxImageSize { get; set; } = 1600;
    }

    public static class ProgramSettingsHelper
    {
        public const string FileName = "ProgramSettings.xml";

        private static ProgramSettings settings;

        public static ProgramSettings Settings => settings ?? (settings = Load());

        private static ProgramSettings Load()
        {
            var path = Path.Combine(Globals.SettingsFolder, FileName);
            if (File.Exists(path))
            {
                try
                {
                    using (var file = File.OpenRead(path))
                        return (ProgramSettings)new XmlSerializer(typeof(ProgramSettings)).Deserialize(file);
                }
                catch (System.InvalidOperationException)
                {
                }
            }
            return new ProgramSettings();
        }
    }
}
