/*
 * Reads Entity Framework conceptual-model metadata and tracking state through extension methods.
 * The metadata lookups take the first entity container or entity type in the conceptual space, so
 * they assume one model per workspace. They match types by short name, not namespace-qualified
 * name. BuildEntityKey builds on GetEntitySetFullName, and the tracked-entity queries build on the
 * parameterless GetObjectStateEntries overload. Results over state entries are lazy and read the
 * tracker only when enumerated.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.EntityClient;
using System.Data.Metadata.Edm;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace BELVOVEX.Tools.EntityFramework
{
    #region "Extensions"

    public static class Extensions
    {
        /// <summary>
        /// Maps a proxy runtime type to its entity type before looking up metadata by full name;
        /// the indexers throw when the field or its MaxLength facet is absent.
        /// </summary>
        private static int GetStringMaxLength(ObjectContext context, object obj, string field)
        {
            Type objType = ObjectContext.GetObjectType(obj.GetType());
            EntityType entityType = context.MetadataWorkspace.GetItem<EntityType>(objType.FullName, DataSpace.CSpace);

            return (int)entityType.Properties[field].TypeUsage.Facets["MaxLength"].Value;
        }

        /// <summary>
        /// Searches every conceptual entity type for a String property with this name, declared on
        /// a type whose short name equals the entity's runtime type name. For example, property
        /// "Nom" with MaxLength 50 yields 50, and no match yields null.
        /// </summary>
        public static int? GetStringMaxLength(this MetadataWorkspace mdw, EntityObject entity, string nomPropriete)
        {
            int? res = null;

            var meta = from m in mdw.GetItems(DataSpace.CSpace).Where(m => m.BuiltInTypeKind == BuiltInTypeKind.EntityType)
                       from p in (m as EntityType).Properties.Where(p => p.DeclaringType.Name == entity.GetType().Name && p.Name == nomPropriete && p.TypeUsage.EdmType.Name == "String")
                       select p.TypeUsage.Facets["MaxLength"].Value;

            if (meta.Count() > 0)
            {
                res = Convert.ToInt32(meta.First());
            }

            return res;
        }

        /// <summary>
        /// Returns the names of String properties declared directly on the entity's type, matched
        /// by short name, or an empty list when none match.
        /// </summary>
        public static List<string> GetStringProperties(this MetadataWorkspace mdw, EntityObject entity)
        {
            var t = from m in mdw.GetItems(DataSpace.CSpace).Where(m => m.BuiltInTypeKind == BuiltInTypeKind.EntityType)
                    from p in (m as EntityType).Properties.Where(p => p.DeclaringType.Name == entity.GetType().Name && p.TypeUsage.EdmType.Name == "String")
                    select p.Name;

            return t.ToList();
        }

        /// <summary>
        /// First throws when no entity set has this element type name.
        /// </summary>
        public static string GetEntitySetName(this MetadataWorkspace mdw, string entityName)
        {
            EntityContainer container = mdw.GetItems<EntityContainer>(DataSpace.CSpace).First();
            var q = container.BaseEntitySets.Where(eset => eset.ElementType.Name == entityName);
            return q.First().Name;
        }

        public static string GetEntitySetFullName(this MetadataWorkspace mdw, string entityName)
        {
            EntityContainer container = mdw.GetItems<EntityContainer>(DataSpace.CSpace).First();
            var q = container.BaseEntitySets.Where(eset => eset.ElementType.Name == entityName);

            // Produces the Container.Set form that the EntityKey constructor expects; for example,
            // container MyEntities and set Clients give "MyEntities.Clients".
            return q.First().EntityContainer.Name + "." + q.First().Name;
        }

        /// <summary>
        /// Unchanged and detached entries are not counted, so an attached but unedited graph
        /// reports false.
        /// </summary>
        public static bool HasChanges(this ObjectContext context)
        {
            #region "Explicación"

            /*
                * Es para que se pueda usar como un método de la clase <ObjectContext>
                * 
                * Por ejemplo, con esto:
                * if (context.HasChanges() == true) {... } 
                * 
                * */

            #endregion

            return context.ObjectStateManager.GetObjectStateEntries(EntityState.Added | EntityState.Deleted | EntityState.Modified).Count() > 0;
        }

        /// <summary>
        /// Uses only the first key member, so it fits entities with a single int key; for example,
        /// TEntity Client with key ClientID and ID 7 gives a Client set key with ClientID = 7.
        /// </summary>
        public static EntityKey BuildEntityKey<TEntity>(this ObjectContext context, int ID)
        {
            MetadataWorkspace workSpace = context.MetadataWorkspace;

            string entityNamespace = workSpace.GetItems<EntityType>(DataSpace.CSpace).First().NamespaceName;
            string entitySetFullName = workSpace.GetEntitySetFullName(typeof(TEntity).Name);

            EntityType entity = workSpace.GetItems<EntityType>(DataSpace.CSpace).Where(e => e.Name == typeof(TEntity).Name).FirstOrDefault();
            string entityKeyMemberName = entity.KeyMembers[0].Name;

            return new EntityKey(entitySetFullName, entityKeyMemberName, ID);
        }

        public static string ContainerName(this ObjectContext context)
        {
            return context.MetadataWorkspace.GetItems<EntityContainer>(DataSpace.CSpace).First().Name;
        }

        public static string NamespaceName(this ObjectContext context)
        {
            return context.MetadataWorkspace.GetItems<EntityType>(DataSpace.CSpace).First().NamespaceName;
        }

        /// <summary>
        /// Uses the parameterless GetObjectStateEntries extension below, so every state except
        /// Detached is scanned; the type test also admits derived types.
        /// </summary>
        public static IEnumerable<T> ManagedEntities<T>(this ObjectContext context)
        {
            IEnumerable<ObjectStateEntry> entries = context.ObjectStateManager.GetObjectStateEntries();
            return entries.Where(entry => entry.Entity is T).Select(entry => (T)entry.Entity);
        }

        public static IEnumerable<T> ManagedEntities<T>(this ObjectContext context, EntityState entityState)
        {
            IEnumerable<ObjectStateEntry> entries = context.ObjectStateManager.GetObjectStateEntries();
            return entries.Where(entry => entry.Entity is T).Where(entry => entry.State == entityState).Select(entry => (T)entry.Entity);
        }

        /// <summary>
        /// Combines every state except Detached, because the tracker's own overload requires an
        /// explicit state mask.
        /// </summary>
        public static IEnumerable<ObjectStateEntry> GetObjectStateEntries(this ObjectStateManager osm)
        {
            IEnumerable<ObjectStateEntry> entries = osm.GetObjectStateEntries(EntityState.Unchanged | EntityState.Added | EntityState.Deleted | EntityState.Modified).Select(entry => entry);
            return entries;
        }

        public static IEnumerable<ObjectStateEntry> GetObjectStateEntries<TEntity>(this ObjectStateManager osm)
        {
            var entries = osm.GetObjectStateEntries().Where(entry => entry.Entity is TEntity);
            return entries;
        }

        public static IEnumerable<ObjectStateEntry> GetObjectStateEntries<TEntity>(this ObjectStateManager osm, EntityState state)
        {
            var entries = osm.GetObjectStateEntries(state).Where(entry => entry.Entity is TEntity);
            return entries;
        }

        /// <summary>
        /// Role names match in either order; returns the first association having both ends, or
        /// null when none does.
        /// </summary>
        public static string GetAssociationName(this MetadataWorkspace mdw, string endA, string endB)
        {
            var assoc = mdw.GetItems<AssociationType>(DataSpace.CSpace).Where(a => a.AssociationEndMembers.Any(ae => ae.Name == endA)).Where(a => a.AssociationEndMembers.Any(ae => ae.Name == endB)).Select(a => a.Name);
            return assoc.FirstOrDefault();
        }

        public static int? GetOrdinalforProperty(this ObjectStateEntry ose, string propName)
        {
            var fmd = ose.CurrentValues.DataRecordInfo.FieldMetadata.Where(f => f.FieldType.Name == propName).FirstOrDefault();
            // FieldMetadata is a struct, so when no field matches, FirstOrDefault yields a default
            // whose FieldType is null, and that maps to a null ordinal.
            if (fmd.FieldType == null)
                return null;
            else
                return fmd.Ordinal;
        }

        /// <summary>
        /// Takes a lambda such as c =&gt; c.Orders whose body is a direct member access and passes
        /// its name, here "Orders", to the string-based Include.
        /// </summary>
        public static ObjectQuery<T> Include<T>(this ObjectQuery<T> mainQuery, Expression<Func<T, object>> subSelector)
        {
            return mainQuery.Include(((subSelector.Body as MemberExpression).Member as PropertyInfo).Name);
        }
    }

    #endregion

}
