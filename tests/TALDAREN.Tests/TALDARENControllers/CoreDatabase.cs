using System;
using System.IO;
using System.Reflection;
using BELVOVEX.Tools.Infrastructure;
using BELVOVEX.Tools.Security;
using TALDAREN.Controllers;
using TALDAREN.Controllers.Configuration;
using TALDAREN.Controllers.Files;
using TALDAREN.DB;
using TALDAREN.Model;
using Xunit;

namespace TALDAREN.Tests.TALDARENControllers
{
    /// <summary>
    /// One MariaDB database with a unique name for the controllers' core, created by the model on first use (schema and
    /// seed) and dropped at the end. Its connection is the current one of Definitions.Config; files go to a folder
    /// (DirectoryManager) and the licence server setting points at a closed local port (the licence tests point it at
    /// the stand-in of LocalHosts).
    /// </summary>
    public class CoreDatabase : IDisposable
    {
        public const string ConnectionName = "core-tests";

        public CoreDatabase()
        {
            Services.Register<IDBResolver>(new DBResolver());
            Folder = Path.Combine(Path.GetTempPath(), "taldaren-core-" + Guid.NewGuid().ToString("N"));
            Globals.SettingsFolder = Path.Combine(Folder, "settings");
            Directory.CreateDirectory(Path.Combine(Folder, "files"));

            Connection = new DatabaseConnection
            {
                Name = ConnectionName + "-" + Guid.NewGuid().ToString("N"),
                DatabaseType = DatabaseType.MySQLServer,
                Server = "127.0.0.1",
                Port = 3306,
                User = "taldaren",
                Password = new Encryption(EncryptionType.Rijndael).EncryptText("taldaren", "<ENCRYPTION_KEY>", "<ENCRYPTION_IV>"),
                Database = "taldaren_test_core_" + Guid.NewGuid().ToString("N").Substring(0, 12),
                FileServerType = FileServerType.Directory,
                DirectoryPath = Path.Combine(Folder, "files"),
                LicenseServer = "http://127.0.0.1:" + LocalHosts.FreePort() + "/",
            };
            Definitions.Config.Connections.Add(Connection);
            Definitions.Config.SetCurrentConnection(Connection.Name);

            // A fixture is a fresh program run: the file manager of an earlier fixture (its folder dropped) is forgotten.
            FileManagerFactory.Instance.Reset();
            typeof(TALDARENController).GetField("fileManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

            Manager = new ConnectionManager(Connection);
            using (var context = Manager.GetTALDARENContext())
                context.Database.Initialize(false);
        }

        public string Folder { get; }

        public DatabaseConnection Connection { get; }

        public ConnectionManager Manager { get; }

        public TALDARENContext NewContext() => Manager.GetTALDARENContext();

        public void Dispose()
        {
            using (var context = Manager.GetTALDARENContext())
                context.Database.Delete();
            Directory.Delete(Folder, true);
        }
    }

    [CollectionDefinition("Core")]
    public class CoreCollection : ICollectionFixture<CoreDatabase>
    {
    }
}
