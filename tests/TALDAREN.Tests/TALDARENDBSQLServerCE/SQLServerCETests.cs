/*
 * Checks the SQL Server Compact backend without running any statement. It covers the definition's
 * flags for a single-file database, the connection string built from an encrypted password, and
 * the exact SQL its helper writes for the shared BackendScript calls. Unlike the MySQL output,
 * names are double-quoted and carry no schema prefix, so the expected text contains no {0}
 * placeholder.
 */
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
            // A file database: it requires a file name and no server, and the only accepted
            // extension is .sdf.
            Assert.True(definition.IsFileDB && definition.FileNameRequired && !definition.ServerRequired);
            Assert.Equal(new[] { ".sdf" }, definition.FileExtensions);

            IDBConfig config = definition.GetConfiguration();
            var connection = new DatabaseConnection
            {
                DatabaseFile = "taldaren.sdf",
                Password = new Encryption(EncryptionType.DES).EncryptText("geheim", "<encryption-key>", "<encryption-iv>")
            };
            // The builder must read back the plain password, so GetConnectionString has to decrypt
            // the DES-encrypted value; Persist Security Info must also be on.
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
            // The helper collects one statement per line in h.SQL until ClearSQL is called.
            ISQLHelper h = new SQLServerCEDatabaseDefinition().GetSQLHelper();
            BackendScript.Schema(h);
            BackendScript.Statements(h);
            // Compact dialect: double-quoted names, IDENTITY keys, bracketed types and ntext for
            // long text. SET pairs are written without spaces around '=', while WHERE comparisons
            // keep them.
            Assert.Equal(string.Join(Environment.NewLine,
                "CREATE TABLE \"Project\" (\"ID\" [int] NOT NULL IDENTITY, PRIMARY KEY (\"ID\"));",
                "ALTER TABLE \"Project\" ADD \"Name\" [nvarchar](50) NOT NULL;",
                "CREATE TABLE \"Task\" (\"ID\" [int] NOT NULL IDENTITY, PRIMARY KEY (\"ID\"));",
                "ALTER TABLE \"Task\" ADD \"Title\" [nvarchar](50);",
                "ALTER TABLE \"Task\" ADD \"Note\" [ntext];",
                "ALTER TABLE \"Task\" ADD \"ProjectID\" [int] NOT NULL;",
                "ALTER TABLE \"Task\" ADD CONSTRAINT \"Project_Tasks\" FOREIGN KEY (\"ProjectID\") REFERENCES \"Project\"(\"ID\") ON DELETE CASCADE ON UPDATE NO ACTION;",
                "INSERT INTO \"Project\" (\"Name\") VALUES ('Bridge');",
                "INSERT INTO \"Project\" (\"Name\") VALUES ('Dam');",
                "INSERT INTO \"Task\" (\"Title\", \"Note\", \"ProjectID\") VALUES (NULL, NULL, '1');",
                "UPDATE \"Project\" SET \"Name\"='Tunnel' WHERE \"ID\" = '1';",
                "DELETE FROM \"Task\" WHERE \"ProjectID\" = '1';",
                "SELECT \"ID\", \"Name\" FROM \"Project\" WHERE (\"Name\" = 'O''Neil' OR \"Name\" = 'Dam' OR \"ID\" <= '1') ORDER BY \"Name\" DESC;"), h.SQL);

            // Keeps the second script separate from the first.
            h.ClearSQL();
            BackendScript.NamesAndValues(h);
            // Maintenance appends to the same batch, so its statements follow the Entry script in
            // the expected text.
            BackendScript.Maintenance(h);
            // Integer sizes are dropped, giving [int] and [bigint]. The Size-to-Length rename
            // begins with an INFORMATION_SCHEMA check, then copies through Size_temp: add temp,
            // copy, drop Size, add Length, copy back, drop temp. Data survives only in that order.
            // The script ends by adding and dropping Entry_Project and dropping an index by
            // table-qualified name.
            Assert.Equal(string.Join(Environment.NewLine,
                "CREATE TABLE \"Entry\" (\"Key\" [int] NOT NULL IDENTITY, PRIMARY KEY (\"Key\"));",
                "ALTER TABLE \"Entry\" ADD \"Order\" [datetime] NOT NULL DEFAULT '2026-03-01 08:30:00';",
                "ALTER TABLE \"Entry\" ADD \"Unit Price\" [float] NOT NULL DEFAULT 2.5;",
                "ALTER TABLE \"Entry\" ADD \"Amount\" [decimal](18,2) NOT NULL DEFAULT 0.75;",
                "ALTER TABLE \"Entry\" ADD \"Code\" [nchar](36) DEFAULT '0f8fad5b-d9cb-469f-a165-70867728950e';",
                "ALTER TABLE \"Entry\" ADD \"Size\" [int];",
                "ALTER TABLE \"Entry\" ADD \"Total\" [bigint];",
                "INSERT INTO \"Entry\" (\"Order\") VALUES ('2026-03-02 09:00:00');",
                "INSERT INTO \"Entry\" (\"Size\") VALUES ('3');",
                "UPDATE \"Entry\" SET \"Unit Price\"='1.25', \"Amount\"='3.5' WHERE \"Order\" > '2026-03-01 12:00:00';",
                "SELECT \"Key\", \"Unit Price\", \"Amount\", \"Code\", \"Order\" FROM \"Entry\" WHERE \"Unit Price\" <= '2.5' ORDER BY \"Order\" ASC;",
                "SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = N'Entry' AND COLUMN_NAME = N'Size';",
                "ALTER TABLE \"Entry\" ADD \"Size_temp\" [int];",
                "UPDATE \"Entry\" SET \"Size_temp\" = \"Size\";",
                "ALTER TABLE \"Entry\" DROP COLUMN \"Size\";",
                "ALTER TABLE \"Entry\" ADD \"Length\" [int];",
                "UPDATE \"Entry\" SET \"Length\" = \"Size_temp\";",
                "ALTER TABLE \"Entry\" DROP COLUMN \"Size_temp\";",
                "ALTER TABLE \"Entry\" ADD CONSTRAINT \"Entry_Project\" FOREIGN KEY (\"Length\") REFERENCES \"Project\"(\"ID\") ON DELETE SET DEFAULT ON UPDATE SET DEFAULT;",
                "ALTER TABLE \"Entry\" DROP CONSTRAINT \"Entry_Project\";",
                "DROP INDEX \"Entry\".\"IX_Length\";"), h.SQL);
        }
    }
}
