/*
 * Checks the SQL Server backend without any database. One test builds connection strings from a
 * DatabaseConnection whose password is stored encrypted. The other feeds BackendScript through the
 * backend's ISQLHelper and compares the accumulated SQL text line for line.
 */
using System;
using System.Data.SqlClient;
using BELVOVEX.Tools.Security;
using TALDAREN.DB;
using TALDAREN.DB.MSSQL;
using TALDAREN.Tests.TALDARENDB;
using Xunit;

namespace TALDAREN.Tests.TALDARENDBMSSQL
{
    /// <summary>
    /// There is no collection attribute and no fixture, since both tests only build strings.
    /// </summary>
    public class MSSQLTests
    {
        [Fact]
        public void Definition_BuildsConnectionString_WithDecryptedPassword()
        {
            var definition = new MSSQLDatabaseDefinition();
            Assert.Equal(DatabaseType.MSSQLServer, definition.DatabaseType);
            // For this backend the password is optional, while server and database are required.
            Assert.Equal(Necessity.Optional, definition.PasswordRequired);
            Assert.True(definition.ServerRequired && definition.DatabaseRequired && !definition.IsFileDB);

            IDBConfig config = definition.GetConfiguration();
            // The configuration hands out the SqlClient singleton factory.
            Assert.Same(SqlClientFactory.Instance, config.GetFactory());
            // The connection holds the password encrypted, and the builder below must see the
            // plain text, so GetConnectionString decrypts it.
            var connection = new DatabaseConnection
            {
                Server = "127.0.0.1",
                Port = 1433,
                User = "sa",
                Database = "taldaren",
                Password = new Encryption(EncryptionType.Default).EncryptText("geheim", "ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_IV_PLACEHOLDER")
            };
            // Parsing with SqlConnectionStringBuilder checks each key on its own rather than the
            // whole string's exact text.
            var cs = new SqlConnectionStringBuilder(config.GetConnectionString(connection, true, false));
            // Server and port are joined with a comma into the data source.
            Assert.Equal("127.0.0.1,1433", cs.DataSource);
            Assert.Equal("sa", cs.UserID);
            Assert.Equal("geheim", cs.Password);
            Assert.Equal("taldaren", cs.InitialCatalog);
            // Pooling is switched off in this connection string.
            Assert.False(cs.Pooling);

            connection.Password = "";
            // With an empty password and false as the second argument, both Password and
            // InitialCatalog come out empty.
            cs = new SqlConnectionStringBuilder(config.GetConnectionString(connection, false));
            Assert.Equal("", cs.Password);
            Assert.Equal("", cs.InitialCatalog);
        }

        [Fact]
        public void SQLHelper_WritesDdlAndDml()
        {
            // The helper collects each statement in h.SQL, one per line, until ClearSQL empties
            // it.
            ISQLHelper h = new MSSQLDatabaseDefinition().GetSQLHelper();
            BackendScript.Schema(h);
            BackendScript.Statements(h);
            // Each statement starts with "USE [{0}];", a format placeholder for the database name.
            // Tables sit in the model schema, values are quoted even when numeric, and the
            // apostrophe is doubled.
            Assert.Equal(string.Join(Environment.NewLine,
                "USE [{0}]; CREATE TABLE [model].[Project] ([ID] [int] NOT NULL IDENTITY, PRIMARY KEY ([ID]));",
                "USE [{0}]; ALTER TABLE [model].[Project] ADD [Name] [nvarchar](50) NOT NULL;",
                "USE [{0}]; CREATE TABLE [model].[Task] ([ID] [int] NOT NULL IDENTITY, PRIMARY KEY ([ID]));",
                "USE [{0}]; ALTER TABLE [model].[Task] ADD [Title] [nvarchar](50);",
                "USE [{0}]; ALTER TABLE [model].[Task] ADD [Note] [nvarchar](max);",
                "USE [{0}]; ALTER TABLE [model].[Task] ADD [ProjectID] [int] NOT NULL;",
                "USE [{0}]; ALTER TABLE [model].[Task] ADD CONSTRAINT [Project_Tasks] FOREIGN KEY ([ProjectID]) REFERENCES [model].[Project]([ID]) ON DELETE CASCADE ON UPDATE NO ACTION;",
                "USE [{0}]; INSERT INTO [model].[Project] ([Name]) VALUES ('Bridge');",
                "USE [{0}]; INSERT INTO [model].[Project] ([Name]) VALUES ('Dam');",
                "USE [{0}]; INSERT INTO [model].[Task] ([Title], [Note], [ProjectID]) VALUES (NULL, NULL, '1');",
                "USE [{0}]; UPDATE [model].[Project] SET [Name]='Tunnel' WHERE [ID] = '1';",
                "USE [{0}]; DELETE FROM [model].[Task] WHERE [ProjectID] = '1';",
                "USE [{0}]; SELECT [ID], [Name] FROM [model].[Project] WHERE ([Name] = 'O''Neil' OR [Name] = 'Dam' OR [ID] <= '1') ORDER BY [Name] DESC;"), h.SQL);

            // Clearing first means the second comparison holds only the statements written by the
            // next two scripts.
            h.ClearSQL();
            BackendScript.NamesAndValues(h);
            BackendScript.Maintenance(h);
            // The expected text shows a few mappings: decimal becomes (18,2), Guid becomes
            // nchar(36), and the de-DE culture has no effect on values. The sp_rename line carries
            // no USE prefix, and the index is dropped with its table named.
            Assert.Equal(string.Join(Environment.NewLine,
                "USE [{0}]; CREATE TABLE [model].[Entry] ([Key] [int] NOT NULL IDENTITY, PRIMARY KEY ([Key]));",
                "USE [{0}]; ALTER TABLE [model].[Entry] ADD [Order] [datetime] NOT NULL DEFAULT '2026-03-01 08:30:00';",
                "USE [{0}]; ALTER TABLE [model].[Entry] ADD [Unit Price] [float] NOT NULL DEFAULT 2.5;",
                "USE [{0}]; ALTER TABLE [model].[Entry] ADD [Amount] [decimal](18,2) NOT NULL DEFAULT 0.75;",
                "USE [{0}]; ALTER TABLE [model].[Entry] ADD [Code] [nchar](36) DEFAULT '0f8fad5b-d9cb-469f-a165-70867728950e';",
                "USE [{0}]; ALTER TABLE [model].[Entry] ADD [Size] [int];",
                "USE [{0}]; ALTER TABLE [model].[Entry] ADD [Total] [bigint];",
                "USE [{0}]; INSERT INTO [model].[Entry] ([Order]) VALUES ('2026-03-02 09:00:00');",
                "USE [{0}]; INSERT INTO [model].[Entry] ([Size]) VALUES ('3');",
                "USE [{0}]; UPDATE [model].[Entry] SET [Unit Price]='1.25', [Amount]='3.5' WHERE [Order] > '2026-03-01 12:00:00';",
                "USE [{0}]; SELECT [Key], [Unit Price], [Amount], [Code], [Order] FROM [model].[Entry] WHERE [Unit Price] <= '2.5' ORDER BY [Order] ASC;",
                "USE [{0}]; SELECT * FROM sys.columns WHERE Name = N'Size' AND Object_ID = Object_ID(N'[model].[Entry]');",
                "USE [{0}]; ALTER TABLE [model].[Entry] ALTER COLUMN [Size] [int];",
                "EXEC sp_rename @objname = '[model].[Entry].[Size]', @newname = 'Length', @objtype = 'COLUMN';",
                "USE [{0}]; ALTER TABLE [model].[Entry] ADD CONSTRAINT [Entry_Project] FOREIGN KEY ([Length]) REFERENCES [model].[Project]([ID]) ON DELETE SET DEFAULT ON UPDATE SET DEFAULT;",
                "USE [{0}]; ALTER TABLE [model].[Entry] DROP CONSTRAINT [Entry_Project];",
                "USE [{0}]; DROP INDEX [model].[Entry].[IX_Length];"), h.SQL);
        }
    }
}
