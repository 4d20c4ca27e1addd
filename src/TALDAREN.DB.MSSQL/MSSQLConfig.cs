using System.Data.Common;
using BELVOVEX.Tools.Security;

namespace TALDAREN.DB.MSSQL
{
	/// <summary>
	/// Microsoft SQL Server DB Config
	/// </summary>
	public class MSSQLConfig : DBConfig
	{
		/// <summary>
		/// Provider Factory
		/// </summary>
		/// <returns></returns>
		public override DbProviderFactory GetFactory()
		{
			return System.Data.SqlClient.SqlClientFactory.Instance;
		}

		/// <summary>
		/// Connection String
		/// </summary>
		/// <param name="connection">Database Connection.</param>
		/// <param name="hasDB">Include database in connection string ?.</param>
		/// <param name="usePooling">Use Connection Pooling ?.</param>
		/// <returns>String</returns>
		public override string GetConnectionString(DatabaseConnection connection, bool hasDB, bool usePooling = true)
		{
			var builder = new System.Data.SqlClient.SqlConnectionStringBuilder();
			builder.DataSource = connection.Server + "," + connection.Port;
			builder.UserID = connection.User;
			var crypto = new Encryption(EncryptionType.Default);
			builder.Password = crypto.DecryptText(connection.Password, "ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_IV_PLACEHOLDER");
			builder.PersistSecurityInfo = true;
			builder.Pooling = usePooling;

			if (hasDB && !string.IsNullOrWhiteSpace(connection.Database))
			{
				builder.InitialCatalog = connection.Database;
			}

			return builder.ConnectionString;
		}
	}
}
