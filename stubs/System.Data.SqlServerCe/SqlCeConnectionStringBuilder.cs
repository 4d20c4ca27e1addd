/*
 * Stand-in for SQL Server Compact 4.0 (System.Data.SqlServerCe, not served; its engine is Windows-only):
 * only the connection string builder TALDAREN.DB.SQLServerCE calls. The engine itself is not replaced, so
 * DbProviderFactories.GetFactory("System.Data.SqlServerCe.4.0") fails as on a machine without it.
 */
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnectionStringBuilder : DbConnectionStringBuilder
    {
        public string DataSource
        {
            get => TryGetValue("Data Source", out object value) ? (string)value : string.Empty;
            set => this["Data Source"] = value;
        }

        public bool PersistSecurityInfo
        {
            get => TryGetValue("Persist Security Info", out object value) && Convert.ToBoolean(value);
            set => this["Persist Security Info"] = value;
        }

        public string Password
        {
            get => TryGetValue("Password", out object value) ? (string)value : string.Empty;
            set => this["Password"] = value;
        }
    }
}
