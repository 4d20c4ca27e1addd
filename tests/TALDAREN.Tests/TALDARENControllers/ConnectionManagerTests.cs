/*
 * Runs SQL scripts and files through ConnectionManager on the fixture database. The checks are
 * that a script runs all or nothing, that failures are reported through the Error event, and that
 * a manager aimed at a port with no server gives no command.
 */
using System;
using System.IO;
using TALDAREN.Controllers.Configuration;
using TALDAREN.DB;
using Xunit;

namespace TALDAREN.Tests.TALDARENControllers
{
    [Collection("Core")]
    public class ConnectionManagerTests
    {
        private readonly CoreDatabase db;

        public ConnectionManagerTests(CoreDatabase db) => this.db = db;

        private long Count(string table)
        {
            // Scripts write {0} where the database name goes; the file test below writes the name
            // itself and reaches the same table.
            using (var command = db.Manager.GetCommand("SELECT COUNT(*) FROM `{0}`." + table, true))
            using (command.Connection)
                return Convert.ToInt64(command.ExecuteScalar());
        }

        [Fact]
        public void SqlScript_RunsInOneTransaction()
        {
            var errors = 0;
            var manager = new ConnectionManager(db.Connection);
            manager.Error += (s, e) => errors++;

            Assert.True(manager.ProcessSQL("CREATE TABLE `{0}`.ScriptTest (ID INT PRIMARY KEY, Name VARCHAR(20))", true));
            Assert.True(manager.ProcessSQL("INSERT INTO `{0}`.ScriptTest VALUES (1, 'a');\n-- second row\nINSERT INTO `{0}`.ScriptTest VALUES (2, 'b');", true));
            Assert.Equal(2, Count("ScriptTest"));

            // A failing statement rolls the whole script back and reports the statement.
            Assert.False(manager.ProcessSQL("INSERT INTO `{0}`.ScriptTest VALUES (3, 'c'); INSERT INTO `{0}`.NoSuchTable VALUES (4)", true));
            // Still two rows: the first insert of the failed script was rolled back with the rest.
            Assert.Equal(2, Count("ScriptTest"));
            Assert.Equal(1, errors);

            // A script file naming the database itself.
            var file = Path.Combine(db.Folder, "script.sql");
            File.WriteAllText(file, $"INSERT INTO `{db.Connection.Database}`.ScriptTest VALUES (5, 'e')");
            Assert.True(manager.ProcessFile(file));
            Assert.Equal(3, Count("ScriptTest"));
            // A missing file gives false and raises one more Error.
            Assert.False(manager.ProcessFile(Path.Combine(db.Folder, "missing.sql")));
            Assert.Equal(2, errors);

            // A statement after a comment line is run.
            Assert.True(manager.ProcessSQL("-- sixth row\nINSERT INTO `{0}`.ScriptTest VALUES (6, 'f')", true));
            Assert.Equal(4, Count("ScriptTest"));
        }

        [Fact]
        public void Command_WithoutAConnection_IsNoneAndTheErrorReported()
        {
            // Same settings as the fixture except the port, taken from LocalHosts.FreePort, where
            // the test expects nothing to listen.
            var connection = new DatabaseConnection
            {
                DatabaseType = db.Connection.DatabaseType, Server = "127.0.0.1", Port = LocalHosts.FreePort(), User = db.Connection.User,
                Password = db.Connection.Password, Database = db.Connection.Database,
            };
            var manager = new ConnectionManager(connection);
            var errors = 0;
            manager.Error += (s, e) => errors++;
            Assert.Null(manager.GetCommand("SELECT COUNT(*) FROM `{0}`.Users", true));
            Assert.Equal(1, errors);
        }
    }
}
