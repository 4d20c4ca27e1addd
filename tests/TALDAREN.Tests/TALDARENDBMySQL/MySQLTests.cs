using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using BELVOVEX.Tools.Security;
using TALDAREN.DB;
using TALDAREN.DB.MySQL;
using TALDAREN.Tests.TALDARENDB;
using Xunit;

namespace TALDAREN.Tests.TALDARENDBMySQL
{
    public class MySQLTests
    {
        /// <summary>
        /// Fills the {0} placeholder in generated SQL and names the database the live test drops
        /// and recreates, so anything already stored under this name is lost.
        /// </summary>
        private const string DbName = "taldaren_test_backends";

        /// <summary>
        /// Returns a new connection on each call. The password is stored Rijndael-encrypted, and
        /// the connection string test expects GetConnectionString to decrypt it back to this plain
        /// text.
        /// </summary>
        private static DatabaseConnection Connection() => new DatabaseConnection
        {
            Server = "127.0.0.1",
            Port = 3306,
            User = "taldaren",
            Database = DbName,
            Password = new Encryption(EncryptionType.Rijndael).EncryptText("taldaren", "<ENCRYPTION_KEY>", "<ENCRYPTION_IV>")
        };

        [Fact]
        public void Definition_AgreesWithDefaultConnection_AndBuildsConnectionString()
        {
            var definition = new MySQLDatabaseDefinition();
            // A default DatabaseConnection must carry the same type as this definition, so MySQL
            // is the backend used when no type is set.
            Assert.Equal(new DatabaseConnection().DatabaseType, definition.DatabaseType);
            Assert.Equal(Necessity.Optional, definition.PasswordRequired);
            Assert.True(definition.ServerRequired && definition.DatabaseRequired && !definition.IsFileDB);

            IDBConfig config = definition.GetConfiguration();
            // DbConnectionStringBuilder parses the result into case-insensitive keys, so the
            // asserts below hold whatever key order or casing the configuration writes.
            var cs = new DbConnectionStringBuilder { ConnectionString = config.GetConnectionString(Connection(), true, false) };
            Assert.Equal("127.0.0.1", cs["server"]);
            Assert.Equal("3306", cs["port"]);
            Assert.Equal("taldaren", cs["user id"]);
            Assert.Equal("taldaren", cs["password"]);
            Assert.Equal("utf8", cs["characterset"]);
            Assert.Equal("False", cs["pooling"]);
            Assert.Equal(DbName, cs["database"]);

            // With false as the second argument the database is left out even though the
            // connection names one; the live test opens its connection this way so it can drop and
            // create that database.
            var withoutDb = new DbConnectionStringBuilder { ConnectionString = config.GetConnectionString(new DatabaseConnection { Database = DbName }, false) };
            Assert.False(withoutDb.ContainsKey("database"));
        }

        [Fact]
        public void SQLHelper_WritesDdlAndDml()
        {
            // The helper appends each statement as one line to h.SQL until ClearSQL is called, so
            // each assert compares the whole accumulated script.
            ISQLHelper h = new MySQLDatabaseDefinition().GetSQLHelper();
            BackendScript.Schema(h);
            BackendScript.Statements(h);
            // MySQL dialect: backtick quoting, {0}-qualified table names, AUTO_INCREMENT keys and
            // one ALTER per column. Every value, integers included, is a quoted literal, and an
            // embedded apostrophe is doubled, as in 'O''Neil'.
            Assert.Equal(string.Join(Environment.NewLine,
                "CREATE TABLE `{0}`.`Project` (`ID` INT NOT NULL AUTO_INCREMENT, PRIMARY KEY (`ID`));",
                "ALTER TABLE `{0}`.`Project` ADD COLUMN `Name` VARCHAR(50) NOT NULL;",
                "CREATE TABLE `{0}`.`Task` (`ID` INT NOT NULL AUTO_INCREMENT, PRIMARY KEY (`ID`));",
                "ALTER TABLE `{0}`.`Task` ADD COLUMN `Title` VARCHAR(50);",
                "ALTER TABLE `{0}`.`Task` ADD COLUMN `Note` LONGTEXT;",
                "ALTER TABLE `{0}`.`Task` ADD COLUMN `ProjectID` INT NOT NULL;",
                "ALTER TABLE `{0}`.`Task` ADD CONSTRAINT `Project_Tasks` FOREIGN KEY (`ProjectID`) REFERENCES `{0}`.`Project` (`ID`) ON DELETE CASCADE ON UPDATE NO ACTION;",
                "INSERT INTO `{0}`.`Project` (`Name`) VALUES ('Bridge');",
                "INSERT INTO `{0}`.`Project` (`Name`) VALUES ('Dam');",
                "INSERT INTO `{0}`.`Task` (`Title`, `Note`, `ProjectID`) VALUES (NULL, NULL, '1');",
                "UPDATE `{0}`.`Project` SET `Name` = 'Tunnel' WHERE `ID` = '1';",
                "DELETE FROM `{0}`.`Task` WHERE `ProjectID` = '1';",
                "SELECT `ID`, `Name` FROM `{0}`.`Project` WHERE (`Name` = 'O''Neil' OR `Name` = 'Dam' OR `ID` <= '1') ORDER BY `Name` DESC;"), h.SQL);

            h.ClearSQL();
            BackendScript.NamesAndValues(h);
            // Names that are reserved words or contain a space are only backtick-quoted. DOUBLE
            // and DECIMAL defaults stay unquoted, while DATETIME and CHAR defaults are quoted. The
            // sizes 4 and 12 become INT and BIGINT display widths.
            Assert.Equal(string.Join(Environment.NewLine,
                "CREATE TABLE `{0}`.`Entry` (`Key` INT NOT NULL AUTO_INCREMENT, PRIMARY KEY (`Key`));",
                "ALTER TABLE `{0}`.`Entry` ADD COLUMN `Order` DATETIME NOT NULL DEFAULT '2026-03-01 08:30:00';",
                "ALTER TABLE `{0}`.`Entry` ADD COLUMN `Unit Price` DOUBLE NOT NULL DEFAULT 2.5;",
                "ALTER TABLE `{0}`.`Entry` ADD COLUMN `Amount` DECIMAL(18,2) NOT NULL DEFAULT 0.75;",
                "ALTER TABLE `{0}`.`Entry` ADD COLUMN `Code` CHAR(36) DEFAULT '0f8fad5b-d9cb-469f-a165-70867728950e';",
                "ALTER TABLE `{0}`.`Entry` ADD COLUMN `Size` INT(4);",
                "ALTER TABLE `{0}`.`Entry` ADD COLUMN `Total` BIGINT(12);",
                "INSERT INTO `{0}`.`Entry` (`Order`) VALUES ('2026-03-02 09:00:00');",
                "INSERT INTO `{0}`.`Entry` (`Size`) VALUES ('3');",
                "UPDATE `{0}`.`Entry` SET `Unit Price` = '1.25', `Amount` = '3.5' WHERE `Order` > '2026-03-01 12:00:00';",
                "SELECT `Key`, `Unit Price`, `Amount`, `Code`, `Order` FROM `{0}`.`Entry` WHERE `Unit Price` <= '2.5' ORDER BY `Order` ASC;"), h.SQL);
        }

        [Fact]
        public void GeneratedSql_RunsOnMariaDB_ThroughTheProviderFactory()
        {
            var definition = new MySQLDatabaseDefinition();
            IDBConfig config = definition.GetConfiguration();
            // The factory comes from the configuration, so the test goes through whatever ADO.NET
            // provider the backend selects instead of a concrete connection type.
            DbProviderFactory factory = config.GetFactory();
            DatabaseConnection connection = Connection();
            ISQLHelper h = definition.GetSQLHelper();

            using (DbConnection db = factory.CreateConnection())
            {
                // No database is named here, so the open connection stays usable while that
                // database is dropped and created.
                db.ConnectionString = config.GetConnectionString(connection, false, false);
                db.Open();
                // Each call turns everything collected since the last clear into one command text,
                // with {0} replaced by DbName, then clears the helper so the next batch starts
                // empty.
                DbCommand Command()
                {
                    DbCommand command = factory.CreateCommand();
                    command.Connection = db;
                    command.CommandText = string.Format(h.SQL, DbName);
                    h.ClearSQL();
                    return command;
                }

                // Dropping first removes any leftovers of an earlier aborted run before the
                // database is created.
                h.DeleteDB(connection);
                Command().ExecuteNonQuery();
                h.CreateDB(connection);
                Command().ExecuteNonQuery();
                try
                {
                    // Schema and statements run as one batch, and the reader sees only the final
                    // SELECT. Project 1 has been renamed Tunnel, 'O''Neil' matches nothing, and
                    // ordering by Name descending gives 1:Tunnel before 2:Dam.
                    BackendScript.Schema(h);
                    BackendScript.Statements(h);
                    var rows = new List<string>();
                    using (DbDataReader reader = Command().ExecuteReader())
                        while (reader.Read())
                            rows.Add(reader.GetInt32(0) + ":" + reader.GetString(1));
                    Assert.Equal(new[] { "1:Tunnel", "2:Dam" }, rows);

                    // No project has ID 99, so the Project_Tasks foreign key must make the server
                    // reject this insert; only the message text is checked.
                    h.Insert("Task", new[] { "ProjectID" }, new object[] { 99 });
                    Assert.Contains("foreign key", Assert.ThrowsAny<DbException>(() => Command().ExecuteNonQuery()).Message);

                    // Row 1 is inserted with an explicit Order later than the UPDATE's cutoff, so
                    // only it gets 1.25 and 3.5, which is read back as 3.50 at scale 2. Row 2
                    // keeps the defaults, has the earlier Order and therefore sorts first. Both
                    // rows receive the Code default.
                    BackendScript.NamesAndValues(h);
                    rows.Clear();
                    using (DbDataReader reader = Command().ExecuteReader())
                        while (reader.Read())
                            rows.Add(string.Join("|", reader.GetInt32(0), reader.GetDouble(1).ToString(CultureInfo.InvariantCulture),
                                reader.GetDecimal(2).ToString(CultureInfo.InvariantCulture), reader.GetString(3),
                                reader.GetDateTime(4).ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture)));
                    Assert.Equal(new[] {
                        "2|2.5|0.75|0f8fad5b-d9cb-469f-a165-70867728950e|2026-03-01 08:30",
                        "1|1.25|3.50|0f8fad5b-d9cb-469f-a165-70867728950e|2026-03-02 09:00" }, rows);
                }
                finally
                {
                    // Discards statements left unexecuted by a failing assert, so the command
                    // below runs only the drop.
                    h.ClearSQL();
                    h.DeleteDB(connection);
                    Command().ExecuteNonQuery();
                }
            }
        }
    }
}
