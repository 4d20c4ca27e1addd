/*
 * EF6 provider registration in code: MySQL (MariaDB) through MySql.Data.Entity's provider services and SQL Server
 * through EntityFramework.SqlServer. The connections come from TALDAREN.DB's configurations (for MySQL a
 * MySql.Data MySqlConnection), so no provider entry in an app.config is needed.
 * MySql.Data.Entity 6.9 leaves the canonical function TruncateTime (DbFunctions.TruncateTime) untranslated, so
 * MySQL looks for a stored function of that name; it is added to the provider's date functions as MySQL's DATE().
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Reflection;
using System.Data.Entity.SqlServer;
using MySql.Data.Entity;
using MySql.Data.MySqlClient;

namespace TALDAREN.Model
{
    public class TALDARENDbConfiguration : DbConfiguration
    {
        public const string MySqlInvariantName = "MySql.Data.MySqlClient";
        public const string SqlServerInvariantName = "System.Data.SqlClient";

        public TALDARENDbConfiguration()
        {
            SetProviderFactory(MySqlInvariantName, new MySqlClientFactory());
            SetProviderServices(MySqlInvariantName, new MySqlProviderServices());
            SetMigrationSqlGenerator(MySqlInvariantName, () => new MySqlMigrationSqlGenerator());
            var dateFunctions = (Dictionary<string, string>)typeof(MySqlProviderServices).Assembly.GetType("MySql.Data.Entity.FunctionProcessor")
                .GetField("dateFunctions", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            lock (dateFunctions)
                dateFunctions["TruncateTime"] = "DATE({0})";

            SetProviderFactory(SqlServerInvariantName, System.Data.SqlClient.SqlClientFactory.Instance);
            SetProviderServices(SqlServerInvariantName, SqlProviderServices.Instance);
        }
    }
}
