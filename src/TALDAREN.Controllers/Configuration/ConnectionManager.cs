/*
 * Builds database connections, commands and Entity Framework contexts from one DatabaseConnection,
 * using the provider factory and connection-string rules that DBFactory returns for its database
 * type, and runs SQL scripts against it. A script goes from ProcessFile or ProcessSQL through
 * GetOpenConnection, is split into statements, and each statement is run by ProcessStatement; two
 * or more statements share one transaction. Failures are not thrown to callers. They are logged to
 * LogBook, raised through the Error event and returned as false or null, while the Progress event
 * reports percentages as a script runs.
 */
using TALDAREN.DB;
using TALDAREN.Model;
using BELVOVEX.Log;
using BELVOVEX.Log.Providers;
using BELVOVEX.Tools.General;
using System;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.IO;
using System.Linq;

namespace TALDAREN.Controllers.Configuration
{
    public class ConnectionManager
    {
        private readonly DatabaseConnection connection;
        private readonly DbProviderFactory factory;
        private readonly IDBConfig dbConfig;
        public event EventHandler<MessageEventArgs> Message;
        public event EventHandler<BELVOVEX.Tools.General.ErrorEventArgs> Error;
        public event EventHandler<ProgressEventArgs> Progress;

        /// <summary>
        /// With a null connection the constructor returns early and leaves connection, dbConfig and
        /// factory null, so the getters fall back to null, 3306 or false. A database type that
        /// DBFactory has no config for leaves factory null.
        /// </summary>
        public ConnectionManager(DatabaseConnection connection) : base()
        {
            if (connection == null)
            {
                return;
            }

            dbConfig = DBFactory.Instance.GetConfig(connection.DatabaseType);
            if (dbConfig != null)
            {
                factory = dbConfig.GetFactory();
            }

            this.connection = connection;
        }

        /// <summary>
        /// Drops every subscriber of all three events at once; UnregisterProgressEvent drops only
        /// Progress.
        /// </summary>
        public void UnregisterEvents()
        {
            Message = null;
            Error = null;
            Progress = null;
        }

        public void UnregisterProgressEvent()
        {
            Progress = null;
        }

        /// <summary>
        /// Builds a fresh, unopened connection whose string includes the database and pooling, and
        /// wraps it in a new context. Each line written to that context's Database.Log is passed to
        /// LogBook.
        /// </summary>
        public TALDARENContext GetTALDARENContext()
        {
            DbConnection connection = factory.CreateConnection();
            connection.ConnectionString = dbConfig.GetConnectionString(this.connection, true, true);

            TALDARENContext context = new TALDARENContext(connection, true);
            context.Database.Log = (msg) =>
            {
                LogBook.Instance.Add(msg, BELVOVEX.Log.LogDetail.Any);
            };

            return context;
        }

        public string GetServer()
        {
            return connection?.Server;
        }

        public int GetPort()
        {
            return connection?.Port ?? 3306;
        }

        public string GetUser()
        {
            return connection?.User;
        }

        public string GetPassword()
        {
            return connection?.Password;
        }

        public string GetDatabase()
        {
            return connection?.Database;
        }

        public bool UseFileServer
        {
            get
            {
                return connection?.UseFileServer ?? false;
            }
        }

        public bool UseSMTPServer
        {
            get
            {
                return connection?.UseSMTPServer ?? false;
            }
        }

        /// <summary>
        /// Get an open connection
        /// </summary>
        public DbConnection GetOpenConnection()
        {
            return GetOpenConnection(true);
        }

        /// <summary>
        /// Get an open connection
        /// </summary>
        public DbConnection GetOpenConnection(bool includeDB, bool usePooling = true)
        {
            // Any failure, from building the string to opening, is reported through OnError and
            // returns null, so callers must check for null instead of catching.
            try
            {
                string con = dbConfig.GetConnectionString(connection, includeDB, usePooling);
                DbConnection dbConn = factory.CreateConnection();
                dbConn.ConnectionString = con;
                if (dbConn.State == ConnectionState.Closed)
                {
                    dbConn.Open();
                }

                return dbConn;
            }
            catch (Exception ex)
            {
                OnError(ex);
                return null;
            }
        }

        /// <summary>
        /// Opens connection, validates and runs single SQL query from a file
        /// </summary>
        public bool ProcessFile(string fileName)
        {
            // A missing file is reported through OnError and returns false; an existing file's
            // whole text is run through ProcessSQL(string).
            if (!File.Exists(fileName))
            {
                OnError(new FileNotFoundException(string.Format(ResX.TALDAREN.FileNotFound, fileName)));
                return false;
            }

            string sql = File.ReadAllText(fileName);

            return ProcessSQL(sql);
        }

        /// <summary>
        /// Opens connection, validates and runs SQL queries from a string ({0} will be replaced with dbname)
        /// </summary>
        public bool ProcessSQL(string sql, bool replaceDB)
        {
            if (string.IsNullOrWhiteSpace(sql))
            {
                return true;
            }

            // {0} is replaced with GetDatabase(). Any other literal brace in the SQL must be
            // doubled, because string.Format throws on it.
            return !replaceDB ? ProcessSQL(sql) : ProcessSQL(string.Format(sql, GetDatabase()));
        }

        /// <summary>
        /// Opens connection, validates and runs SQL queries from a string
        /// </summary>
        public bool ProcessSQL(string sql)
        {
            if (string.IsNullOrWhiteSpace(sql))
            {
                return true;
            }

            // Opened with includeDB false. A null result means GetOpenConnection has already
            // reported the error.
            using (DbConnection conn = GetOpenConnection(false))
            {
                if (conn == null)
                {
                    return false;
                }

                // Splits at every ';' and drops empty pieces. For example, "A;B;" gives two
                // statements, while ";" gives none, so nothing runs and true is returned.
                string[] statements = sql.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                OnProgress(0);
                // Two or more statements run in one transaction. The first failure rolls
                // everything back and returns false, and the transaction commits only after all
                // statements succeed.
                if (statements.Length > 1)
                {
                    // Start a local transaction
                    using (DbTransaction transaction = conn.BeginTransaction())
                    {
                        for (int i = 0; i < statements.Length; i++)
                        {
                            bool success = ProcessStatement(conn, statements[i], transaction);
                            if (!success)
                            {
                                transaction.Rollback();
                                return false;
                            }
                            // Reports i*100/count, rounded. For example, after the statement at
                            // index 2 of 8 it reports 25, so 100 is never reported from this loop.
                            if (Math.Abs(Math.Round(i * 100d / statements.Length) % 1) < double.Epsilon)
                            {
                                OnProgress(Math.Round(i * 100d / statements.Length));
                            }
                        }

                        transaction.Commit();
                    }
                }
                else if (statements.Length == 1)
                { // Do not use transactions as they can cause trouble
                    return ProcessStatement(conn, statements[0], null);
                }
            }

            return true;
        }

        private bool ProcessStatement(DbConnection conn, string statement, DbTransaction transaction = null)
        {
            // A statement of comment lines only is skipped; comment lines before SQL are run with it
            if (string.IsNullOrWhiteSpace(statement) || statement.Split('\n').All(x => string.IsNullOrWhiteSpace(x) || x.TrimStart().StartsWith("--", StringComparison.Ordinal)))
            {
                return true;
            }

            statement = statement.Trim();
            try
            {
                using (DbCommand command = GetCommand(conn, statement))
                {
                    if (transaction != null)
                    {
                        command.Transaction = transaction;
                    }

                    // When no transaction is given, a null command from GetCommand skips execution
                    // and the statement still counts as a success.
                    command?.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // Errors whose message starts with "duplicate", in any letter case, are swallowed
                // and count as success. Any other error is reported with the failing SQL appended
                // and returns false.
                if (!ex.Message.ToLower().StartsWith("duplicate", StringComparison.Ordinal))
                {
                    OnError(new DataException(ex.Message + Environment.NewLine + "SQL: " + statement));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Creates a command from the provider factory and binds it to the given connection. If the
        /// factory returns no command, null is returned.
        /// </summary>
        public DbCommand GetCommand(DbConnection connection, string sql)
        {
            DbCommand command = factory.CreateCommand();

            if (command != null)
            {
                command.CommandText = sql;
                command.Connection = connection;
            }

            return command;
        }

        /// <summary>
        /// Tries a real open with the database included and pooling off. The connection is disposed
        /// at once, and a failure is both raised through Error and returned as false.
        /// </summary>
        public bool CheckIfDBExists()
        {
            using (DbConnection conn = GetOpenConnection(true, false))
            {
                if (conn != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Unlike the other GetCommand, this overload opens its own connection and never disposes
        /// it. The caller owns that connection through command.Connection and must close it.
        /// Returns null when opening fails.
        /// </summary>
        public DbCommand GetCommand(string sql, bool replaceDB)
        {
            if (replaceDB)
            {
                sql = string.Format(sql, GetDatabase());
            }

            DbConnection conn = GetOpenConnection(true);
            if (conn == null)
            {
                return null;
            }

            DbCommand command = conn.CreateCommand();
            command.CommandText = sql;

            return command;
        }

        #region Events and Errors

        protected void OnProgress(double progress)
        {
            Progress?.Invoke(this, new ProgressEventArgs(progress));
        }

        protected void OnMessage(string message)
        {
            LogBook.Instance.Add(message, LogDetail.Any);
            Message?.Invoke(this, new MessageEventArgs(message));
        }

        /// <summary>
        /// Logs the exception to LogBook before raising Error, so it is recorded even when nobody
        /// subscribes.
        /// </summary>
        protected void OnError(Exception ex)
        {
            LogBook.Instance.Add(new ExceptionLogProvider(ex));
            Error?.Invoke(this, BELVOVEX.Tools.General.ErrorEventArgs.Exception(ex));
        }
        #endregion
    }
}
