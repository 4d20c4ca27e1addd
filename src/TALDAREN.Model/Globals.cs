/*
 * Program-wide paths and the version. The connection profiles (TALDAREN.xml) are saved in the user's settings folder
 * and loaded from there, or from the program's folder when the user has none yet.
 */
using System;
using System.IO;
using System.Reflection;

namespace TALDAREN.Model
{
    public static class Globals
    {
        public const string TALDARENSettingsFileName = "TALDAREN.xml";

        /// <summary>The version of the running program.</summary>
        public static Version ApplicationVersion => (Assembly.GetEntryAssembly() ?? typeof(Globals).Assembly).GetName().Version;

        /// <summary>The program's folder.</summary>
        public static string CurrentPath => AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>The user's settings folder (by default TALDAREN in the application data folder).</summary>
        public static string SettingsFolder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TALDAREN");

        public static string TALDARENSettingsSavePath
        {
            get
            {
                Directory.CreateDirectory(SettingsFolder);
                return Path.Combine(SettingsFolder, TALDARENSettingsFileName);
            }
        }

        public static string TALDARENSettingsLoadPath
        {
            get
            {
                var userFile = Path.Combine(SettingsFolder, TALDARENSettingsFileName);
                return File.Exists(userFile) ? userFile : Path.Combine(CurrentPath, TALDARENSettingsFileName);
            }
        }

        public static bool TALDARENSettingsFileExists => File.Exists(TALDARENSettingsLoadPath);

        /// <summary>The program's folder for temporary files (TALDAREN in the user's temp folder), created on use.</summary>
        public static string TempPath => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "TALDAREN")).FullName;
    }
}
