/*
 * The database backends the program knows: DBFactory asks Services for this resolver and registers each definition
 * under its DatabaseType.
 */
using System;
using System.Collections.Generic;
using TALDAREN.DB;
using TALDAREN.DB.MSSQL;
using TALDAREN.DB.MySQL;
using TALDAREN.DB.SQLServerCE;

namespace TALDAREN
{
    public class DBResolver : IDBResolver
    {
        public IEnumerable<Type> GetDatabaseDefinitions()
        {
            return new[] { typeof(MySQLDatabaseDefinition), typeof(MSSQLDatabaseDefinition), typeof(SQLServerCEDatabaseDefinition) };
        }
    }
}
