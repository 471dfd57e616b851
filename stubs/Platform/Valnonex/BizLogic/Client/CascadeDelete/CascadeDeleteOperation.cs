// Stand-in for the application platform: runs a cascade delete with the registered delete behaviours.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Stubs.Data;
using talnerex.SPS.DataLayer;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.BizLogic.Client.CascadeDelete
{
    /// <summary>
    /// Deletes objects with their related ones. The delete behaviours are those registered in the
    /// entity behaviour provider under the type name of an object. Related objects come from the
    /// behaviours' mappers (the path's [Expression-ObjectID], typed by the type table that holds it) and
    /// GetRelatedObjects, repeated for the new objects' types. A mapper with BlockDelete that finds an
    /// object stops the delete. All of it runs in one transaction.
    /// </summary>
    public static class CascadeDeleteOperation
    {
        public static IList<DeleteObjectInfo> Execute(Guid typeId, params Guid[] objectIds)
            => Execute(objectIds.Select(id => new DeleteObjectInfo { Id = id, TypeId = typeId }).ToList());

        public static IList<DeleteObjectInfo> Execute(IList<DeleteObjectInfo> selected) => Execute(selected, null, null);

        /// <summary>
        /// Like <see cref="Execute(IList{DeleteObjectInfo})"/>; the behaviours see the dialog's extra parameters, and
        /// <paramref name="deleteObject"/> (type ID, object ID), when given, deletes each object instead of the data layer.
        /// </summary>
        public static IList<DeleteObjectInfo> Execute(IList<DeleteObjectInfo> selected, string extensionDialogParams, Action<Guid, Guid> deleteObject)
        {
            var provider = ContainerFactory.Resolver.Get<IEntityBehaviorProvider>();
            SqlDb.BeginTransaction();
            bool ok = false;
            try
            {
                List<DeleteObjectInfo> all = Collect(selected);
                var context = new DeleteObjectsOperationExecutionContext(all) { ExtensionDialogParams = extensionDialogParams };
                var behaviors = all.Select(a => SPSDataEngineSchemaReader.TypeGetNameFromID(a.TypeId)).Distinct()
                    .SelectMany(n => Behaviors(provider, n)).Distinct().ToList();
                foreach (SchemaTypeDeleteBehavior b in behaviors) b.BeforeDelete(context);
                var db = new SqliteDbProvider();
                foreach (DeleteObjectInfo item in all)
                {
                    if (item.SkipDelete) continue;
                    string typeName = SPSDataEngineSchemaReader.TypeGetNameFromID(item.TypeId);
                    if (Behaviors(provider, typeName).Any(b => b.CustomObjectDelete(item))) continue;
                    if (item.IsFragment)
                    {
                        string cls = SPSDataEngineSchemaReader.ClassGetNameFromID(item.TypeId);
                        if (cls != null) SqlDb.Execute("DELETE FROM " + Asql.Quote(cls) + " WHERE ID = @id", new Dictionary<string, object> { { "@id", item.Id } });
                    }
                    else if (deleteObject != null) deleteObject(item.TypeId, item.Id);
                    else if (typeName != null) db.Delete(item.TypeId, item.Id);
                }
                foreach (SchemaTypeDeleteBehavior b in behaviors) b.AfterDelete(context);
                ok = true;
                return all;
            }
            finally
            {
                SqlDb.EndTransaction(ok);
            }
        }

        /// <summary>The selected objects and every object their delete behaviours take along (a blocking object throws).</summary>
        public static List<DeleteObjectInfo> Collect(IList<DeleteObjectInfo> selected)
        {
            var provider = ContainerFactory.Resolver.Get<IEntityBehaviorProvider>();
            var all = new List<DeleteObjectInfo>(selected);
            var done = new HashSet<Guid>();
            for (int i = 0; i < all.Count; i++)
            {
                DeleteObjectInfo current = all[i];
                if (!done.Add(current.Id) || current.IsFragment) continue;
                string typeName = SPSDataEngineSchemaReader.TypeGetNameFromID(current.TypeId);
                foreach (SchemaTypeDeleteBehavior behavior in Behaviors(provider, typeName))
                {
                    foreach (DeleteObjectRelatedObjectsMapper mapper in behavior.GetRelatedObjectMappers() ?? new DeleteObjectRelatedObjectsMapper[0])
                        foreach (DeleteObjectInfo related in Map(typeName, current.Id, mapper))
                        {
                            if (mapper.BlockDelete)
                                throw new InvalidOperationException("Delete of " + typeName + " " + current.Id + " is blocked by related object " + related.Id);
                            if (!all.Any(a => a.Id == related.Id)) all.Add(related);
                        }
                    foreach (DeleteObjectInfo related in behavior.GetRelatedObjects(new List<DeleteObjectInfo> { current }) ?? new DeleteObjectInfo[0])
                    {
                        if (related.BlockDelete)
                            throw new InvalidOperationException("Delete of " + typeName + " " + current.Id + " is blocked by related object " + related.Id);
                        if (!all.Any(a => a.Id == related.Id)) all.Add(related);
                    }
                }
            }
            return all;
        }

        internal static IEnumerable<SchemaTypeDeleteBehavior> Behaviors(IEntityBehaviorProvider provider, string typeName)
            => typeName == null ? Enumerable.Empty<SchemaTypeDeleteBehavior>() : provider.GetRegistered(typeName).OfType<SchemaTypeDeleteBehavior>();

        private static IEnumerable<DeleteObjectInfo> Map(string typeName, Guid objectId, DeleteObjectRelatedObjectsMapper mapper)
        {
            if (string.IsNullOrWhiteSpace(mapper.RelationExpression)) yield break;
            DataTable t = SqlDb.Query(Asql.SelectObject(typeName, mapper.RelationExpression + ".[Expression-ObjectID] AS [V]"), new Dictionary<string, object> { { "@__objectId", objectId } });
            foreach (DataRow r in t.Rows)
            {
                if (r[0] is DBNull) continue;
                Guid id = ValueConvert.To<Guid>(r[0]);
                Guid type = SPSDataEngineSchemaReader.ObjectTypes.FirstOrDefault(ot =>
                    Convert.ToInt64(SqlDb.Scalar("SELECT COUNT(*) FROM " + Asql.Quote(ot.Name) + " WHERE ID = @id", new Dictionary<string, object> { { "@id", id } })) > 0)?.ID ?? Guid.Empty;
                if (type != Guid.Empty) yield return new DeleteObjectInfo { Id = id, TypeId = type };
            }
        }
    }
}
