/*
 * Reads display fragments of an entity class for lists and trees, and checks attribute values for
 * uniqueness. GetEntityFragments builds a where clause from the request, an optional data query
 * and a template. It then reads each row's ids, its display value and the first type its object
 * belongs to. GetDataTree reads rows with a parent expression and links them into a forest by
 * object id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using talnerex.SPS.DataLayer;
using Valnonex.Common;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    public class EntityDataRepository : RepositoryBase, IEntityDataRepository
    {
        public EntityDataRepository(IDbProvider dbProvider) : base(dbProvider)
        {
        }

        public EntityFragmentResult GetEntityFragments(EntityFragmentRequest request, DataQueryInfo dataQuery = null, string filterTemplate = null, bool unsecure = true)
        {
            string display = request.DisplayExpression;
            // The requested display expression is used only when it names an attribute of the
            // class. Otherwise the first data query column is used, then the class's
            // DisplayExpression metadata, then ID.
            if (string.IsNullOrWhiteSpace(display) || !SPSDataEngineSchemaReader.ClassHasAttribute(request.EntityClass, display))
                display = dataQuery?.Columns?.FirstOrDefault()?.Expression ?? DisplayExpressionOf(request.EntityClass);

            // Any of these may be null; blank conditions are dropped at the join below.
            var conditions = new List<string> { request.Filter, dataQuery?.PrimaryFilter, filterTemplate };
            // Ids match object ids or fragment ids depending on UseObjectId, while ObjectId and
            // FragmentId each match their own column.
            string idColumn = request.UseObjectId ? "[Expression-ObjectID]" : "ID";
            if (request.Ids != null) conditions.Add(AsqlHelper.BuildInCondition(idColumn, request.Ids));
            if (request.ObjectId.HasValue) conditions.Add($"[Expression-ObjectID] = '{request.ObjectId.Value:D}'");
            if (request.FragmentId.HasValue) conditions.Add($"ID = '{request.FragmentId.Value:D}'");
            // The search term goes through PrepareString and may match anywhere in the display
            // value, e.g. "ab" gives ({display}) LIKE '%ab%'.
            if (!string.IsNullOrEmpty(request.SearchFilter)) conditions.Add($"({display}) LIKE '%{AsqlHelper.PrepareString(request.SearchFilter)}%'");
            // Each condition is parenthesized before the AND join, so an OR inside one stays
            // local, e.g. "a OR b" and "c" give (a OR b) AND (c).
            string where = string.Join(" AND ", conditions.Where(c => !string.IsNullOrWhiteSpace(c)).Select(c => "(" + c + ")"));

            var options = new QueryOptions { WhereExpression = where, Top = request.Top ?? 0, Unsecure = unsecure };
            // one column per type the class is part of, set when the row's object is of that type
            var types = SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(request.EntityClass, out var entityClass)
                ? entityClass.UsedInTypes.Select(t => t.Name).ToArray() : Array.Empty<string>();
            // EntityType is the first type whose UsedInType column is set on the row, or null when
            // none is. The columns are aliased by type name so the row can be read by that name.
            var fragments = DbProvider.GetData(request.EntityClass, $"ID, [Expression-ObjectID], {display} AS DisplayString" + string.Concat(types.Select(t => $", UsedInType{t} AS [{t}]")), options,
                r => new EntityFragment
                {
                    Id = r.Field<Guid>("ID"),
                    ObjectId = r.Field<Guid>("Expression-ObjectID"),
                    EntityType = types.FirstOrDefault(t => !r.IsNull(t)),
                    DisplayString = r.IsNull("DisplayString") ? null : r["DisplayString"].ToString(),
                    DisplayExpression = display,
                }).ToArray();
            return new EntityFragmentResult { EntityClass = request.EntityClass, Fragments = fragments };
        }

        /// <summary>
        /// A row becomes a child of the row whose object id equals its ParentId. Rows with no
        /// parent, or whose parent was not read, are returned as roots. For example, A (no parent),
        /// B (parent A) and C (unknown parent) give roots A, holding B, and C.
        /// </summary>
        public IEnumerable<EntityWithChildFragment> GetDataTree(EntityTreeData treeData)
        {
            // A null display expression reads an empty literal; ParentExpression is inserted as
            // given, and its value goes through ValueOf.
            var rows = DbProvider.GetData(treeData.EntityClass,
                    $"ID, [Expression-ObjectID], {treeData.DisplayExpression ?? "''"} AS DisplayString, {treeData.ParentExpression} AS ParentId", treeData.Filter,
                    r => (Fragment: new EntityWithChildFragment
                    {
                        Id = r.Field<Guid>("ID"),
                        ObjectId = r.Field<Guid>("Expression-ObjectID"),
                        DisplayString = r.IsNull("DisplayString") ? null : r["DisplayString"].ToString(),
                        DisplayExpression = treeData.DisplayExpression,
                    }, Parent: r.IsNull("ParentId") ? Guid.Empty : ValueOf(r["ParentId"])))
                .ToArray();
            var known = new HashSet<Guid>(rows.Select(r => r.Fragment.ObjectId));
            // Every fragment gets a child array, which is empty when no row points at its object
            // id.
            var children = rows.ToLookup(r => r.Parent, r => r.Fragment);
            foreach (var row in rows)
                row.Fragment.Chidren = children[row.Fragment.ObjectId].ToArray();
            return rows.Where(r => r.Parent == Guid.Empty || !known.Contains(r.Parent)).Select(r => r.Fragment).ToArray();
        }

        /// <summary>
        /// True when no other object holds this value in the attribute, optionally counting only
        /// objects of the given type. The object's own rows are excluded, so saving an unchanged
        /// value passes.
        /// </summary>
        public bool EnsureUniqueData(string entityClass, string attributeName, Guid objectId, string value, string entityType = null) =>
            DbProvider.GetRecordCount(entityClass, $"[{attributeName}] = @value AND [Expression-ObjectID] <> @id" +
                                                   (string.IsNullOrEmpty(entityType) ? "" : $" AND UsedInType{entityType} IS NOT NULL"),
                new (string, object)[] { ("@value", value), ("@id", objectId) }, true) == 0;

        public Guid GetObjectTypeId(Guid objectId)
        {
            string typeName = GetObjectTypeName(objectId);
            // Guid.Empty when the object has no type name; otherwise the type id is looked up by
            // that name.
            return typeName == null ? Guid.Empty : DbProvider.TypeGetIdFromName(typeName);
        }

        /// <summary>
        /// Accepts a Guid or any value whose text parses as one. An unparsable value gives
        /// Guid.Empty, which makes the tree row a root.
        /// </summary>
        private static Guid ValueOf(object value) => value is Guid g ? g : Guid.TryParse(value.ToString(), out g) ? g : Guid.Empty;

        /// <summary>
        /// Falls back to ID when the metadata is missing, not a string or blank.
        /// </summary>
        private string DisplayExpressionOf(string className) =>
            DbProvider.GetMetaInfo(className, "DisplayExpression") is string d && !string.IsNullOrWhiteSpace(d) ? d : "ID";
    }
}
