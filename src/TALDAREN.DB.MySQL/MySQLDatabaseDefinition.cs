using TALDAREN.DB;

namespace TALDAREN.DB.MySQL {

  /// <summary>
  /// Defines the behaviors and features of a specific database system
  /// </summary>
  public class MySQLDatabaseDefinition : DatabaseDefinition {

    /// <summary>
    /// Returns the type of the database system represented by this instance
    /// </summary>
    public override DatabaseType DatabaseType {
      get {
        return DatabaseType.MySQLServer;
      }
    }

    /// <summary>
    /// Returns the configuration for the MySQL database type
    /// </summary>
    /// <returns>Configuration for the MySQL</returns>
    public override IDBConfig GetConfiguration() => new MySQLConfig();

    /// <summary>
    /// Returns the SQL helper for the MySQL database type
    /// </summary>
    /// <returns>SQL helper for the MySQL</returns>
    public override ISQLHelper GetSQLHelper() => new MySQLHelper();

    /// <summary>
    /// Returns the name of the database system
    /// </summary>
    public override string Name {
      get {
        return "MySQL Server";
      }
    }

    /// <summary>
    /// Returns a description of the database system
    /// </summary>
    public override string Description {
      get {
        return "MySQL database server. Currently only MySQL servers up to version 8.0 can be used. Connecting to MariaDB is generally supported, but not tested.";
      }
    }

    /// <summary>
    /// Returns if a password is required for the connection
    /// </summary>
    public override Necessity PasswordRequired {
      get {
        return Necessity.Optional;
      }
    }

    /// <summary>
    /// Returns if a server is required for the connection
    /// </summary>
    public override bool ServerRequired {
      get {
        return true;
      }
    }

    /// <summary>
    /// Returns if the database is a file database
    /// </summary>
    public override bool IsFileDB {
      get {
        return false;
      }
    }

    /// <summary>
    /// Returns if a user is required for the connection
    /// </summary>
    public override Necessity UserRequired {
      get {
        return Necessity.Optional;
      }
    }

    /// <summary>
    /// Returns if a database name is required for the connection
    /// </summary>
    public override bool DatabaseRequired {
      get {
        return true;
      }
    }

    /// <summary>
    /// Returns if a file name is required for the connection
    /// </summary>
    public override bool FileNameRequired {
      get {
        return false;
      }
    }

  }

}
