/*
 * Stand-in replacing Devart dotConnect for MySQL (not served here): the provider factory TALDAREN.DB.MySQL hands out,
 * passing on to MySql.Data's MySqlClientFactory, so its connections are MySql.Data MySqlConnections
 * (usable by EF6 with MySql.Data.Entity). Its static constructor applies the MariaDB character-set fix once.
 */
using System.Data.Common;
using MySql.Data.MySqlClient;

namespace Devart.Data.MySql
{
    public class MySqlProviderFactory : DbProviderFactory
    {
        static MySqlProviderFactory()
        {
            MariaDBCharacterSetFix.Apply();
            EntityBooleanFix.Apply();
        }

        public override DbConnection CreateConnection()
        {
            return MySqlClientFactory.Instance.CreateConnection();
        }

        public override DbCommand CreateCommand()
        {
            return MySqlClientFactory.Instance.CreateCommand();
        }
    }
}
