/*
 * Extension methods over Entity Framework 6's DbContext and DbEntityEntry, plus one that fills the
 * file details of an attachment. The two RevertChanges methods work together: the context-wide one
 * sends every tracked entry through the per-entity overload, then undoes link-only changes in the
 * underlying ObjectStateManager. The loading helpers share one guard. They skip entries that are
 * Added, Deleted or Detached, so only entities tracked as existing rows load navigation data.
 * Several helpers reach the ObjectContext through the same IObjectContextAdapter cast that
 * GetObjectContext wraps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using TALDAREN.Model;
using static TALDAREN.Controllers.Localization;
namespace TALDAREN.Controllers
{
    public static class Extensions
	{
        public static ObjectContext GetObjectContext(this DbContext context)
        {
            return ((IObjectContextAdapter)context).ObjectContext;
        }

        public static void RevertChanges(this DbContext context)
        {
            // Change detection runs first so that edits made directly to tracked objects are
            // reported as Modified before the per-entity revert reads each state.
            context.ChangeTracker.DetectChanges();
            foreach (var entity in context.ChangeTracker.Entries())
                context.RevertChanges(entity.Entity);
            // Associations without a foreign key property are tracked as separate relationship
            // entries, which the entity loop above does not touch; added links are detached and
            // deleted links restored to Unchanged.
            var stateManager = context.GetObjectContext().ObjectStateManager;
            // ToList takes a snapshot, because ChangeState moves entries out of the state being
            // enumerated.
            foreach (var relationship in stateManager.GetObjectStateEntries(EntityState.Added).Where(x => x.IsRelationship).ToList())
                relationship.ChangeState(EntityState.Detached);
            foreach (var relationship in stateManager.GetObjectStateEntries(EntityState.Deleted).Where(x => x.IsRelationship).ToList())
                relationship.ChangeState(EntityState.Unchanged);
        }

        public static void RevertChanges<T>(this DbContext context, T entity) where T : class
        {
            var dbEntityEntry = context.Entry(entity);
            // Unchanged and Detached entries match no case and are left as they are.
            switch (dbEntityEntry.State)
            {
                case EntityState.Added:
                    // A new entity is only detached, so it is never inserted; the object itself
                    // stays in memory.
                    dbEntityEntry.State = EntityState.Detached;
                    break;
                case EntityState.Deleted:
                    // Reload reads the row back from the database, overwrites the current values
                    // and returns the entry to Unchanged.
                    dbEntityEntry.Reload();
                    break;
                case EntityState.Modified:
                    // Each original value is copied back over the current one, and the entry is
                    // then marked Unchanged so that no update is sent.
                    foreach (var originalValueName in dbEntityEntry.OriginalValues.PropertyNames)
                    {
                        var property = dbEntityEntry.Property(originalValueName);
                        property.CurrentValue = property.OriginalValue;
                    }
                    dbEntityEntry.State = EntityState.Unchanged;
                    break;
            }
        }

        public static void AddAttachmentData(this IFileAttachment attachment, string fileName, Guid id, double? crc)
        {
            // Only the name part is stored, while the full path is still used for the file
            // information below.
            attachment.FileName = System.IO.Path.GetFileName(fileName);
            var lFile = new System.IO.FileInfo(fileName);
            attachment.FileDate = lFile.LastWriteTime;
            // The size is stored in whole kilobytes by integer division: a 1,500-byte file gives
            // 1, and any file under 1,024 bytes gives 0.
            attachment.FileSize = (int)(lFile.Length / 1024);
            attachment.GUID = id;
            attachment.CRC = crc;
        }

        public static void Detach<T>(this DbContext context, T item) where T : class
        {
            var objContext = ((IObjectContextAdapter)context).ObjectContext;
            objContext.Detach(item);
        }

        public static void ReloadProperty<T>(this DbContext context, T item, System.Linq.Expressions.Expression<Func<T, object>> selector) where T : class
        {
            var objContext = ((IObjectContextAdapter)context).ObjectContext;
            // MergeOption.OverwriteChanges makes the loaded values replace any local edits of the
            // entities reached through the selector.
            objContext.LoadProperty(item, selector, MergeOption.OverwriteChanges);
        }

        public static void LoadCollectionIfNotLoaded<T,U>(this DbEntityEntry<T> entry, Expression<Func<T, ICollection<U>>> navigationProperty) where T : class where U:class
        {
            // An Added entry has no row yet, and Deleted or Detached entries are not loaded into;
            // all three return without a query.
            if (entry.State == EntityState.Deleted || entry.State == EntityState.Detached || entry.State == EntityState.Added)
                return;
            var collection = entry.Collection(navigationProperty);
            // IsLoaded keeps a repeated call from querying again.
            if (!collection.IsLoaded)
                collection.Load();
        }

        public static void LoadReferenceIfNotLoaded<T,U>(this DbEntityEntry<T> entry, Expression<Func<T,U>> navigationProperty) where T : class where U:class
        {
            if (entry.State == EntityState.Deleted || entry.State == EntityState.Detached || entry.State == EntityState.Added)
                return;
            var reference = entry.Reference(navigationProperty);
            if (!reference.IsLoaded)
                reference.Load();
        }

        public static void ReloadCollection<T, U>(this DbContext context, T item, System.Linq.Expressions.Expression<Func<T, ICollection<U>>> navigationProperty) where T : class where U : class
        {
            var entry = context.Entry(item);
            if (entry.State == EntityState.Deleted || entry.State == EntityState.Detached || entry.State == EntityState.Added)
                return;
            // Compiling and invoking the expression on the item yields the collection object that
            // the refresh works on.
            var coll = navigationProperty.Compile().Invoke(item);
            var objContext = ((IObjectContextAdapter)context).ObjectContext;
            // ClientWins refreshes the members already in the collection from the database but
            // keeps values changed locally; the Load that follows adds members not yet in memory.
            objContext.Refresh(RefreshMode.ClientWins, coll);
            context.Entry(item).Collection(navigationProperty).Load();
        }
    }
}
