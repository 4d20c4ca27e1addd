/*
 * Describes one kind of database to the rest of the program. Subclasses return its SQL builder and
 * connection configuration, and declare which connection fields it needs, such as server, user,
 * password or file name, and whether it lives in a file.
 */
using System.Collections.Generic;

namespace TALDAREN.DB
{
    public abstract class DatabaseDefinition
    {
        protected DatabaseDefinition() : base()
        {

        }

        public abstract ISQLHelper GetSQLHelper();
        public abstract IDBConfig GetConfiguration();

        public abstract DatabaseType DatabaseType
        {
            get;
        }

        public abstract string Name
        {
            get;
        }

        public abstract string Description
        {
            get;
        }

        public virtual IEnumerable<string> FileExtensions
        {
            get
            {
                // Returns a new empty list on each read unless a subclass overrides it.
                return new List<string>();
            }
        }

        public abstract Necessity PasswordRequired { get; }
        public abstract bool ServerRequired { get; }
        public abstract Necessity UserRequired { get; }
        public abstract bool DatabaseRequired { get; }
        public abstract bool FileNameRequired { get; }
        public abstract bool IsFileDB { get; }
    }
}
