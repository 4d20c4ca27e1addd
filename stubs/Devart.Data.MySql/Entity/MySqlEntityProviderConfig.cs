/*
 * Part of the stand-in replacing Devart dotConnect for MySQL: the Entity Framework provider settings TALDAREN.DB.MySQL sets.
 * MySql.Data.Entity, which serves EF6 here, has no such switch: IgnoreSchemaName is only kept as set.
 */
namespace Devart.Data.MySql.Entity.Configuration
{
    public class MySqlEntityProviderConfig
    {
        public static MySqlEntityProviderConfig Instance { get; } = new MySqlEntityProviderConfig();

        public WorkaroundsConfig Workarounds { get; } = new WorkaroundsConfig();

        public class WorkaroundsConfig
        {
            public bool IgnoreSchemaName { get; set; }
        }
    }
}
