using System.Collections.Generic;

namespace TALDAREN.DB.SQLServerCE
{
    /// <summary>
    /// Database definition object for Microsoft SQL Server CE file databases
    /// </summary>
    public class SQLServerCEDatabaseDefinition : DatabaseDefinition
    {
        /// <summary>
        /// Database type as enum value, used for general 'if' testing of database type
        /// </summary>
        public override DatabaseType DatabaseType
        {
            get { return DatabaseType.SQLServerCE; }
        }
        /// <summary>
        /// Returns a new instance of a DBConfig interface, used for base connection string and <see cref="System.Data.Common.DbProviderFactory"/> creation
        /// </summary>
        /// <returns></returns>
        public override IDBConfig GetConfiguration()
        {
            return new SQLServerCEConfig();
        }
        /// <summary>
        /// Returns a new instance of a SQLHelper interface, used for generating database specific SQL commands
        /// </summary>
        /// <returns></returns>
        public override ISQLHelper GetSQLHelper()
        {
            return new SQLServerCEHelper();
        }
        #region properties
        /// <summary>
        /// Display name for the database, e.g. SQL Server (SqlClient/TDS)
        /// </summary>
        public override string Name
        {
            get { return "SQL Server Compact File"; }
        }
        /// <summary>
        /// Simple description of the database, e.g. Microsoft SQL Server MDO-based client for TDS databases.
        /// </summary>
        public override string Description
        {
            get { return "Microsoft SQL Server CE file based database."; }
        }
        /// <summary>
        /// Indicates that the database requires a password, and the minimum length of the password
        /// </summary>
        public override Necessity PasswordRequired
        {
            get { return Necessity.Recommended; }
        }
        /// <summary>
        /// Indicates that the database requires a server name, alias or IP address
        /// </summary>
        public override bool ServerRequired
        {
            get { return false; }
        }
        /// <summary>
        /// Indicates the connection is file-based
        /// </summary>
        public override bool IsFileDB
        {
            get { return true; }
        }
        /// <summary>
        /// File extensions that could be used against this database, e.g. ".mdf" or ".db"
        /// </summary>
        public override IEnumerable<string> FileExtensions
        {
            get { return new[] { ".sdf" }; }
        }
        /// <summary>
        /// Indicates that the database requires a username, minimum length of username
        /// </summary>
        public override Necessity UserRequired
        {
            get { return Necessity.Optional; }
        }
        /// <summary>
        /// Indicates that the database requires the DB name to exist an be specified during connection and instance creation
        /// </summary>
        public override bool DatabaseRequired
        {
            get { return false; }
        }
        /// <summary>
        /// Indicates that a file name is required when connecting through the database, for setup and usage
        /// </summary>
        public override bool FileNameRequired
        {
            get { return true; }
        }
        #endregion
    }
}
