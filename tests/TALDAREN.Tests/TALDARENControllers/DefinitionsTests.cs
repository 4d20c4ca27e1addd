/*
 * Round-trips a connection profile through an XML file, and the whole configuration through the
 * user's settings file, which the fixture placed in its own temp folder.
 */
using System.IO;
using System.Xml.Serialization;
using TALDAREN.Controllers.Configuration;
using TALDAREN.DB;
using TALDAREN.Model;
using Xunit;

namespace TALDAREN.Tests.TALDARENControllers
{
    [Collection("Core")]
    public class DefinitionsTests
    {
        private readonly CoreDatabase db;

        public DefinitionsTests(CoreDatabase db) => this.db = db;

        [Fact]
        public void ConnectionProfiles_AreSavedAndLoadedAsXml()
        {
            var file = Path.Combine(db.Folder, "profile.xml");
            Definitions.SaveDatabaseConnection(file, db.Connection);
            var loaded = Definitions.LoadDatabaseConnection(file);
            Assert.Equal(db.Connection.Name, loaded.Name);
            Assert.Equal(db.Connection.Database, loaded.Database);
            // The password is kept as the encrypted text the fixture stored, unchanged by saving
            // and loading.
            Assert.Equal(db.Connection.Password, loaded.Password);
            Assert.Equal(FileServerType.Directory, loaded.FileServerType);

            File.WriteAllText(file, "<DatabaseConnection><Port>no number</Port>");
            // Malformed XML gives null, while a missing file throws instead.
            Assert.Null(Definitions.LoadDatabaseConnection(file));
            Assert.Throws<FileNotFoundException>(() => Definitions.LoadDatabaseConnection(Path.Combine(db.Folder, "missing.xml")));

            // The whole configuration goes to the user's settings file, and the current connection can be chosen by name.
            Definitions.SaveConfig();
            Assert.True(Globals.TALDARENSettingsFileExists);
            using (var stream = File.OpenRead(Globals.TALDARENSettingsLoadPath))
            {
                var config = (Config)new XmlSerializer(typeof(Config)).Deserialize(stream);
                Assert.Contains(config.Connections, x => x.Name == db.Connection.Name && x.Database == db.Connection.Database);
                // The current connection is not restored from the file; it has to be chosen again
                // by name.
                Assert.Null(config.GetCurrentConnection());
                Assert.False(config.SetCurrentConnection("unknown"));
                Assert.True(config.SetCurrentConnection(db.Connection.Name));
                Assert.Equal(db.Connection.Database, config.GetCurrentConnection().Database);
            }
        }
    }
}
