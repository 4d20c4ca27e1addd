/*
 * The TALDAREN database context. It is partial: each area of the program keeps its entities and their DbSets in its
 * own file (Users.cs, Projects.cs, ...), and its fluent mapping, where conventions are not enough, in an
 * EntityTypeConfiguration<T> class beside them; OnModelCreating picks those up from this assembly. The schema is
 * created on first use (code-first, CreateDatabaseIfNotExists) and seeded by TALDARENInitializer.
 */
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;

namespace TALDAREN.Model
{
    [DbConfigurationType(typeof(TALDARENDbConfiguration))]
    public partial class TALDARENContext : DbContext, IContextExtensions
    {
        static TALDARENContext()
        {
            Database.SetInitializer(new TALDARENInitializer());
        }

        public TALDARENContext(DbConnection connection, bool contextOwnsConnection) : base(connection, contextOwnsConnection)
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Configurations.AddFromAssembly(typeof(TALDARENContext).Assembly);
        }

        /// <summary>
        /// Called for each tracked entry before the changes are saved, with the name of the user saving them.
        /// The areas whose entities keep who changed them when hook in through OnUpdateEntityBeforeSaving.
        /// </summary>
        public void UpdateEntityBeforeSaving(DbEntityEntry entry, string userName)
        {
            OnUpdateEntityBeforeSaving(entry, userName);
        }

        partial void OnUpdateEntityBeforeSaving(DbEntityEntry entry, string userName);
    }
}
