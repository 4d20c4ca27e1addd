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
			var s = new System.Data.SqlClient.SqlConnectionStringBuilder();
			s.DataSource = connection.Server + "," + connection.Port;
			s.UserID = connection.User;
			var crypto = new Encryption(EncryptionType.Default);
			s.Password = crypto.DecryptText(connection.Password, "ENCRYPTION_KEY_PLACEHOLDER", "ENCRYPTION_IV_PLACEHOLDER");
			s.PersistSecurityInfo = true;
			s.Pooling = usePooling;

			if (hasDB && !string.IsNullOrWhiteSpace(connection.Database))
			{
				s.InitialCatalog = connection.Database;
			}

			return s.ConnectionString;
		}
	}
}
