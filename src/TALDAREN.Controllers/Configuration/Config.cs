using TALDAREN.DB;
using System.Collections.Generic;

namespace TALDAREN.Controllers.Configuration
{
    /// <summary>
    /// Class used to save the configuration
    /// </summary>
    public class Config
    {
        private DatabaseConnection currentConnection;

        public DatabaseConnection GetCurrentConnection()
        {
            return currentConnection;
        }

        /// <summary>
        /// Sets the current configuration by looking up the name
        /// </summary>
        /// <param name="name">The friendly name of the configuration</param>
        /// <returns>True if a configuration with the name was found</returns>
        public bool SetCurrentConnection(string name)
        {
            foreach (DatabaseConnection config in Connections)
            {
                if (config.Name == name)
                {
                    currentConnection = config;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// List of database connections
        /// </summary>
        public List<DatabaseConnection> Connections { get; } = new List<DatabaseConnection>();
    }
}
