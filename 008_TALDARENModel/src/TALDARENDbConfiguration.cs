/*
 * EF6 provider registration in code: MySQL (MariaDB) through MySql.Data.Entity's provider services and SQL Server
 * through EntityFramework.SqlServer. The connections come from TALDAREN.DB's configurations (for MySQL a
 * MySql.Data MySqlConnection), so no provider entry in an app.config is needed.
 */
using System.Data.Entity;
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

            SetProviderFactory(SqlServerInvariantName, System.Data.SqlClient.SqlClientFactory.Instance);
            SetProviderServices(SqlServerInvariantName, SqlProviderServices.Instance);
        }
    }
}
