/*
 * Abstract base for IDBConfig that redeclares both members as abstract, so each subclass supplies
 * the provider factory and builds connection strings from a DatabaseConnection.
 */
using System;
using System.Data.Common;

namespace TALDAREN.DB
{
    public abstract class DBConfig : IDBConfig
    {
        protected DBConfig() : base()
        {

        }

        public abstract String GetConnectionString(DatabaseConnection connection, bool hasDB, bool usePooling = true);
        public abstract DbProviderFactory GetFactory();
    }
}
