/*
 * Lazily created singleton that maps each DatabaseType to its DatabaseDefinition. On first access
 * it asks the registered IDBResolver for the definition types and creates each one through its
 * parameterless constructor. It then registers each under the type that the definition itself
 * reports. The lookup methods return null for a type that has no definition.
 */
using TALDAREN.DB;
using TALDAREN.Model;
using BELVOVEX.Tools.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;


namespace TALDAREN.Controllers.Configuration {
    public class DBFactory {
        private readonly Dictionary<DatabaseType, DatabaseDefinition> managers;

        private DBFactory() {
            managers = new Dictionary<DatabaseType, DatabaseDefinition>();
            var types = Services.GetService<IDBResolver>().GetDatabaseDefinitions();
            foreach (var t in types) {
                var defin = (DatabaseDefinition)Activator.CreateInstance(t);
                // When two definitions report the same DatabaseType, the one registered later
                // replaces the earlier one.
                Register(defin.DatabaseType, defin);
            }
        }

        /// <summary>
        /// Lazy defers the resolver call and the creation of the definitions until Instance is
        /// first read.
        /// </summary>
        private static readonly Lazy<DBFactory> instanceHolder = new Lazy<DBFactory>(() => new DBFactory());
        public static DBFactory Instance => instanceHolder.Value;

        private void Register(DatabaseType type, DatabaseDefinition dbManager) {
            managers[type] = dbManager;
        }

        public List<DatabaseDefinition> GetDefinitions() {
            return managers.Values.ToList();
        }

        public DatabaseDefinition GetDefinition(DatabaseType type) {
            if (!managers.ContainsKey(type))
                return null;
            return managers[type];
        }

        public ISQLHelper GetSQLHelper(DatabaseType type) {
            if (!managers.ContainsKey(type))
                return null;
            return managers[type].GetSQLHelper();
        }

        public IDBConfig GetConfig(DatabaseType type) {
            if (!managers.ContainsKey(type))
                return null;
            return managers[type].GetConfiguration();
        }
    }
}
