using System;
using System.Data.SqlClient;
using BELVOVEX.Tools.Security;
using TALDAREN.DB;
using TALDAREN.DB.MSSQL;
using TALDAREN.Tests.TALDARENDB;
using Xunit;

namespace TALDAREN.Tests.TALDARENDBMSSQL
{
    public class MSSQLTests
    {
        [Fact]
        public void Definition_BuildsConnectionString_WithDecryptedPassword()
        {
            var definition = new MSSQLDatabaseDefinition();
            Assert.Equal(DatabaseType.MSSQLServer, definition.DatabaseType);
            Assert.Equal(Necessity.Optional, definition.PasswordRequired);
            Assert.True(definition.ServerRequired && definition.DatabaseRequired && !definition.IsFileDB);

            IDBConfig config = definition.GetConfiguration();
            Assert.Same(SqlClientFactory.Instance, config.GetFactory());
            var connection = new DatabaseConnection
            {
                Server = "127.0.0.1",
                Port = 1433,
                User = "sa",
                Database = "taldaren",
                Password = new Encryption(EncryptionType.Default).EncryptText("geheim", "ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_IV_PLACEHOLDER")
            };
            var cs = new SqlConnectionStringBuilder(config.GetConnectionString(connection, true, false));
            Assert.Equal("127.0.0.1,1433", cs.DataSource);
            Assert.Equal("sa", cs.UserID);
            Assert.Equal("geheim", cs.Password);
            Assert.Equal("taldaren", cs.InitialCatalog);
            Assert.False(cs.Pooling);

            connection.Password = "";
            cs = new SqlConnectionStringBuilder(config.GetConnectionString(connection, false));
            Assert.Equal("", cs.Password);
            Assert.Equal("", cs.InitialCatalog);
        }

        [Fact]
        public void SQLHelper_WritesDdlAndDml()
        {
            ISQLHelper h = new MSSQLDatabaseDefinition().GetSQLHelper();
            BackendScript.Schema(h);
            BackendScript.Statements(h);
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
                "USE [{0}]; UPDATE [model].[Project] SET [Name]='Tunnel' WHERE ID = '1';",
                "USE [{0}]; DELETE FROM [model].[Task] WHERE ProjectID = '1';",
                "USE [{0}]; SELECT [ID], [Name] FROM [model].[Project] WHERE (Name = 'O''Neil' OR Name = 'Dam' OR ID <= '1') ORDER BY [Name] DESC;"), h.SQL);
        }
    }
}
