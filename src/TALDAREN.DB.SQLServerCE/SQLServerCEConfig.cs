using System.Data.Common;

namespace TALDAREN.DB.SQLServerCE
{
    public class SQLServerCEConfig : DBConfig
    {
        /// <summary>
        /// Returns a <see cref="DbProviderFactory"/> to create <see cref="DbCommand"/>'s, <see cref="DbConnection"/>'s, etc.
        /// </summary>
        /// <returns></returns>
        public override DbProviderFactory GetFactory()
        {
            return DbProviderFactories.GetFactory("System.Data.SqlServerCe.4.0");
        }
        /// <summary>
        /// Creates the connection string for the specified database
        /// </summary>
        /// <param name="connection">The connection to build the string for</param>
        /// <param name="hasDB">Indicates the connection string is expected to connect to a DB instance</param>
        /// <returns></returns>
        public override string GetConnectionString(DatabaseConnection connection, bool hasDB, bool usePooling = true)
        {
            System.Data.SqlServerCe.SqlCeConnectionStringBuilder csb = new System.Data.SqlServerCe.SqlCeConnectionStringBuilder
            {
                DataSource = connection.DatabaseFile,
                PersistSecurityInfo = true
            };
            if (!string.IsNullOrWhiteSpace(connection.Password))
            {
                BELVOVEX.Tools.Security.Encryption enc = new BELVOVEX.Tools.Security.Encryption(BELVOVEX.Tools.Security.EncryptionType.DES);
                csb.Password = enc.DecryptText(connection.Password,
                    "<encryption-key>", "<encryption-iv>"); //DB password setting is encrypted
            }
            return csb.ConnectionString;
        }
    }
}
