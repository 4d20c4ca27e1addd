namespace TALDAREN.DB.MSSQL
{
	/// <summary>
	/// MsSQL Database Definition
	/// </summary>
	public class MSSQLDatabaseDefinition : DatabaseDefinition
	{
		/// <summary>
		/// DatabaseType
		/// </summary>
		/// <returns>DatabaseType</returns>
		public override DatabaseType DatabaseType
		{
			get { return DatabaseType.MSSQLServer; }
		}

		/// <summary>
		/// Get Configuration
		/// </summary>
		/// <returns>IDBConfig</returns>
		public override IDBConfig GetConfiguration()
		{
			return new MSSQLConfig();
		}

		/// <summary>
		/// Get SQL Helper
		/// </summary>
		/// <returns>SQLHelper</returns>
		public override ISQLHelper GetSQLHelper()
		{
			return new MSSQLHelper();
		}

		/// <summary>
		/// Name
		/// </summary>
		/// <returns>String</returns>
		public override string Name
		{
			get { return "Microsoft SQL Server"; }
		}

		/// <summary>
		/// Description
		/// </summary>
		/// <returns>String</returns>
		public override string Description
		{
			get { return "Microsoft SQL Database Server"; }
		}

		/// <summary>
		/// Password Required
		/// </summary>
		/// <returns>Necessity</returns>
		public override Necessity PasswordRequired
		{
			get
			{
				return Necessity.Optional;
			}
		}

		/// <summary>
		/// Server Required ?
		/// </summary>
		/// <returns>Boolean</returns>
		public override bool ServerRequired
		{
			get { return true; }
		}

		/// <summary>
		/// DB File Required
		/// </summary>
		/// <returns>Boolean</returns>
		public override bool IsFileDB
		{
			get { return false; }
		}

		/// <summary>
		/// User Required
		/// </summary>
		/// <returns>Necessity</returns>
		public override Necessity UserRequired
		{
			get { return Necessity.Optional; }
		}

		/// <summary>
		/// Database required ?
		/// </summary>
		/// <returns>Boolean</returns>
		public override bool DatabaseRequired
		{
			get { return true; }
		}

		/// <summary>
		/// File Name required ?
		/// </summary>
		/// <returns>Boolean</returns>
		public override bool FileNameRequired
		{
			get { return false; }
		}
	}
}
