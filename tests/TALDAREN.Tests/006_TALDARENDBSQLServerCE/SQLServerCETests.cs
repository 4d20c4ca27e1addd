using System;
using System.Data.SqlServerCe;
using BELVOVEX.Tools.Security;
using TALDAREN.DB;
using TALDAREN.DB.SQLServerCE;
using TALDAREN.Tests.TALDARENDB;
using Xunit;

namespace TALDAREN.Tests.TALDARENDBSQLServerCE
{
    public class SQLServerCETests
    {
        [Fact]
        public void Definition_BuildsConnectionString_WithDecryptedPassword()
        {
            var definition = new SQLServerCEDatabaseDefinition();
            Assert.Equal(DatabaseType.SQLServerCE, definition.DatabaseType);
            Assert.Equal(Necessity.Recommended, definition.PasswordRequired);
            Assert.True(definition.IsFileDB && definition.FileNameRequired && !definition.ServerRequired);
            Assert.Equal(new[] { ".sdf" }, definition.FileExtensions);

            IDBConfig config = definition.GetConfiguration();
            var connection = new DatabaseConnection
            {
                DatabaseFile = "taldaren.sdf",
                Password = new Encryption(EncryptionType.DES).EncryptText("geheim", "<encryption-key>", "<encryption-iv>")
            };
            var cs = new SqlCeConnectionStringBuilder { ConnectionString = config.GetConnectionString(connection, true) };
            Assert.Equal("taldaren.sdf", cs.DataSource);
            Assert.Equal("geheim", cs.Password);
            Assert.True(cs.PersistSecurityInfo);

            // the SQL Server Compact engine is not installed here
            Assert.Throws<ArgumentException>(() => config.GetFactory());
        }

        [Fact]
        public void SQLHelper_WritesDdlAndDml()
        {
            ISQLHelper h = new SQLServerCEDatabaseDefinition().GetSQLHelper();
            BackendScript.Schema(h);
            BackendScript.Statements(h);
            Assert.Equal(string.Join(Environment.NewLine,
                "CREATE TABLE \"Project\" (\"ID\" [int] NOT NULL IDENTITY, PRIMARY KEY (\"ID\"));",
                "ALTER TABLE \"Project\" ADD \"Name\" [nvarchar](50) NOT NULL;",
                "CREATE TABLE \"Task\" (\"ID\" [int] NOT NULL IDENTITY, PRIMARY KEY (\"ID\"));",
                "ALTER TABLE \"Task\" ADD \"Title\" [nvarchar](50);",
                "ALTER TABLE \"Task\" ADD \"Note\" [nvarchar](max);",
                "ALTER TABLE \"Task\" ADD \"ProjectID\" [int] NOT NULL;",
                "ALTER TABLE \"Task\" ADD CONSTRAINT \"Project_Tasks\" FOREIGN KEY (\"ProjectID\") REFERENCES \"Project\"(\"ID\") ON DELETE CASCADE ON UPDATE NO ACTION;",
                "INSERT INTO \"Project\" (\"Name\") VALUES ('Bridge');",
                "INSERT INTO \"Project\" (\"Name\") VALUES ('Dam');",
                "INSERT INTO \"Task\" (\"Title\", \"Note\", \"ProjectID\") VALUES (NULL, NULL, '1');",
                "UPDATE \"Project\" SET Name='Tunnel' WHERE ID = '1';",
                "DELETE FROM \"Task\" WHERE ProjectID = '1';",
                "SELECT \"ID\", \"Name\" FROM \"Project\" WHERE (Name = 'O''Neil' OR Name = 'Dam' OR ID <= '1') ORDER BY Name DESC;"), h.SQL);
        }
    }
}
