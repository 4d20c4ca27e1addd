/*
 * Describes one primary key column for AddTable: a name, a .NET type, and whether it
 * auto-increments, which defaults to true.
 */
using System;

namespace TALDAREN.DB
{
    public class PrimaryKeyDefinition
    {
        public PrimaryKeyDefinition(string columnName, Type type)
        {
            ColumnName = columnName;
            Type = type;
            AutoIncrement = true;
        }

        /// <summary>
        /// Chains to the two-argument constructor, which sets AutoIncrement to true, and then
        /// overwrites that value.
        /// </summary>
        public PrimaryKeyDefinition(string columnName, Type type, bool autoIncrement) : this(columnName, type)
        {
            AutoIncrement = autoIncrement;
        }

        public string ColumnName
        {
            get;
            private set;
        }

        public Type Type
        {
            get;
            private set;
        }

        public bool AutoIncrement
        {
            get;
            private set;
        }
    }
}
