using System;
using System.Collections.Generic;

namespace TALDAREN.DB
{
    /// <summary>
    /// Names the DatabaseDefinition types (one per database system) that DBFactory registers.
    /// </summary>
    public interface IDBResolver
    {
        IEnumerable<Type> GetDatabaseDefinitions();
    }
}
