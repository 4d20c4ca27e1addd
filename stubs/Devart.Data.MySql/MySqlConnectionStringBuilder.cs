/*
 * Part of the stand-in replacing Devart dotConnect for MySQL: builds a connection string that MySql.Data reads.
 * Unicode means the utf8 character set.
 */
namespace Devart.Data.MySql
{
    public class MySqlConnectionStringBuilder
    {
        private readonly global::MySql.Data.MySqlClient.MySqlConnectionStringBuilder builder = new global::MySql.Data.MySqlClient.MySqlConnectionStringBuilder();

        public string Server { get => builder.Server; set => builder.Server = value; }

        public int Port { get => (int)builder.Port; set => builder.Port = (uint)value; }

        public string UserId { get => builder.UserID; set => builder.UserID = value; }

        public string Password { get => builder.Password; set => builder.Password = value; }

        public bool PersistSecurityInfo { get => builder.PersistSecurityInfo; set => builder.PersistSecurityInfo = value; }

        public bool Unicode { get => builder.CharacterSet == "utf8"; set => builder.CharacterSet = value ? "utf8" : string.Empty; }

        public bool Pooling { get => builder.Pooling; set => builder.Pooling = value; }

        public string Database { get => builder.Database; set => builder.Database = value; }

        public override string ToString()
        {
            return builder.ConnectionString;
        }
    }
}
