using System.Data.Common;
using Devart.Data.MySql;
using Devart.Data.MySql.Entity.Configuration;
using BELVOVEX.Tools.Security;

namespace TALDAREN.DB.MySQL {

  /// <summary>
  /// Configuration Class for the MySQL Database Connection
  /// </summary>
  public class MySQLConfig : DBConfig {

    /// <summary>
    /// Public Constructor of the MySQL Configuration
    /// </summary>
    public MySQLConfig() : base() {
      MySqlEntityProviderConfig.Instance.Workarounds.IgnoreSchemaName = true;
    }

    /// <summary>
    /// Returns the factory class to be used for the MySQL database system
    /// </summary>
    /// <returns>MySQL database system factory class</returns>
    public override DbProviderFactory GetFactory() => new MySqlProviderFactory();

    /// <summary>
    /// Creates and returns a connection string to be used to connect to the database server
    /// </summary>
    /// <param name="connection">Database connection to be used to create the connection string for</param>
    /// <param name="hasDB">Indicates, if the connection string should include the database name</param>
    /// <param name="usePooling">True, if the connection pooling should be used, otherwise false</param>
    /// <returns>Connection string for the specified database connection</returns>
    public override string GetConnectionString(DatabaseConnection connection, bool hasDB, bool usePooling = true) {
      MySqlConnectionStringBuilder csb = new MySqlConnectionStringBuilder();
      csb.Server = connection.Server;
      csb.Port = connection.Port;
      csb.UserId = connection.User;
      Encryption enc = new Encryption(EncryptionType.Rijndael);
      csb.Password = enc.DecryptText(connection.Password, "<ENCRYPTION_KEY>", "<ENCRYPTION_IV>");
      csb.PersistSecurityInfo = true;
      csb.Unicode = true;
      csb.Pooling = usePooling;
      if (hasDB && !string.IsNullOrWhiteSpace(connection.Database)) {
        csb.Database = connection.Database;
      }
      return csb.ToString();
    }

  }

}
