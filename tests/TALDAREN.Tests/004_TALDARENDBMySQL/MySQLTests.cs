using System;
using System.Collections.Generic;
using System.Data.Common;
using BELVOVEX.Tools.Security;
using TALDAREN.DB;
using TALDAREN.DB.MySQL;
using TALDAREN.Tests.TALDARENDB;
using Xunit;

namespace TALDAREN.Tests.TALDARENDBMySQL
{
    public class MySQLTests
    {
        private const string DbName = "taldaren_test_backends";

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
            Assert.Equal(new DatabaseConnection().DatabaseType, definition.DatabaseType);
            Assert.Equal(Necessity.Optional, definition.PasswordRequired);
            Assert.True(definition.ServerRequired && definition.DatabaseRequired && !definition.IsFileDB);

            IDBConfig config = definition.GetConfiguration();
            var cs = new DbConnectionStringBuilder { ConnectionString = config.GetConnectionString(Connection(), true, false) };
            Assert.Equal("127.0.0.1", cs["server"]);
            Assert.Equal("3306", cs["port"]);
            Assert.Equal("taldaren", cs["user id"]);
            Assert.Equal("taldaren", cs["password"]);
            Assert.Equal("utf8", cs["characterset"]);
            Assert.Equal("False", cs["pooling"]);
            Assert.Equal(DbName, cs["database"]);

            var withoutDb = new DbConnectionStringBuilder { ConnectionString = config.GetConnectionString(new DatabaseConnection { Database = DbName }, false) };
            Assert.False(withoutDb.ContainsKey("database"));
        }

        [Fact]
        public void SQLHelper_WritesDdlAndDml()
        {
            ISQLHelper h = new MySQLDatabaseDefinition().GetSQLHelper();
            BackendScript.Schema(h);
            BackendScript.Statements(h);
            Assert.Equal(string.Join(Environment.NewLine,
                "CREATE TABLE `{0}`.`Project` (`ID` INT NOT NULL AUTO_INCREMENT, PRIMARY KEY (ID));",
                "ALTER TABLE `{0}`.`Project` ADD COLUMN `Name` VARCHAR(50) NOT NULL;",
                "CREATE TABLE `{0}`.`Task` (`ID` INT NOT NULL AUTO_INCREMENT, PRIMARY KEY (ID));",
                "ALTER TABLE `{0}`.`Task` ADD COLUMN `Title` VARCHAR(50);",
                "ALTER TABLE `{0}`.`Task` ADD COLUMN `Note` LONGTEXT;",
                "ALTER TABLE `{0}`.`Task` ADD COLUMN `ProjectID` INT NOT NULL;",
                "ALTER TABLE `{0}`.`Task` ADD CONSTRAINT `Project_Tasks` FOREIGN KEY (`ProjectID`) REFERENCES `{0}`.`Project` (`ID`) ON DELETE CASCADE ON UPDATE NO ACTION;",
                "INSERT INTO `{0}`.`Project` (`Name`) VALUES ('Bridge');",
                "INSERT INTO `{0}`.`Project` (`Name`) VALUES ('Dam');",
                "INSERT INTO `{0}`.`Task` (`Title`, `Note`, `ProjectID`) VALUES (NULL, NULL, '1');",
                "UPDATE `{0}`.`Project` SET Name = 'Tunnel' WHERE ID = '1';",
                "DELETE FROM `{0}`.`Task` WHERE ProjectID = '1';",
                "SELECT `ID`, `Name` FROM `{0}`.`Project` WHERE (Name = 'O''Neil' OR Name = 'Dam' OR ID <= '1') ORDER BY Name DESC;"), h.SQL);
        }

        [Fact]
        public void GeneratedSql_RunsOnMariaDB_ThroughTheProviderFactory()
        {
            var definition = new MySQLDatabaseDefinition();
            IDBConfig config = definition.GetConfiguration();
            DbProviderFactory factory = config.GetFactory();
            DatabaseConnection connection = Connection();
            ISQLHelper h = definition.GetSQLHelper();

            using (DbConnection db = factory.CreateConnection())
            {
                db.ConnectionString = config.GetConnectionString(connection, false, false);
                db.Open();
                DbCommand Command()
                {
                    DbCommand command = factory.CreateCommand();
                    command.Connection = db;
                    command.CommandText = string.Format(h.SQL, DbName);
                    h.ClearSQL();
                    return command;
                }

                h.DeleteDB(connection);
                Command().ExecuteNonQuery();
                h.CreateDB(connection);
                Command().ExecuteNonQuery();
                try
                {
                    BackendScript.Schema(h);
                    BackendScript.Statements(h);
                    var rows = new List<string>();
                    using (DbDataReader reader = Command().ExecuteReader())
                        while (reader.Read())
                            rows.Add(reader.GetInt32(0) + ":" + reader.GetString(1));
                    Assert.Equal(new[] { "1:Tunnel", "2:Dam" }, rows);

                    h.Insert("Task", new[] { "ProjectID" }, new object[] { 99 });
                    Assert.Contains("foreign key", Assert.ThrowsAny<DbException>(() => Command().ExecuteNonQuery()).Message);
                }
                finally
                {
                    h.ClearSQL();
                    h.DeleteDB(connection);
                    Command().ExecuteNonQuery();
                }
            }
        }
    }
}
