/*
 * Gathers rows for an export into one DataSet: class rows by key values or a where expression,
 * link rows of N:M relations, and the views of content widget templates. Every read is unsecure
 * and goes through Merge, which files the result under the class name. A second load for the same
 * class merges into the existing table instead of adding a duplicate. N:M relations are resolved
 * through the schema service from attribute names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>
    /// Loads rows for an export into a DataSet, one table per class; rows loaded twice for the same
    /// table are merged into it.
    /// </summary>
    public class ExportRepository : RepositoryBase, IExportRepository
    {
        /// <summary>
        /// Template class and view class used by LoadTemplates.
        /// </summary>
        private const string TemplateClass = "PDRContentWidgetTemplateClassBase";
        private const string TemplateViewClass = "PDRContentWidgetTemplateViewClassBase";

        private readonly ISchemaService _schemaService;

        public ExportRepository(IDbProvider dbProvider, ISchemaService schemaService) : base(dbProvider)
        {
            _schemaService = schemaService;
        }

        public void LoadRows(DataSet ds, string tableName, string keyColumn, Guid[] keyValues, IEnumerable<string> columns = null, bool allCultures = false)
        {
            // Null or empty keys return before any query and leave the DataSet untouched.
            var ids = keyValues ?? new Guid[0];
            if (ids.Length == 0)
                return;
            // One parameter per key, e.g. three ids give [keyColumn] IN (@k0,@k1,@k2), bound in
            // the same order.
            var names = ids.Select((id, i) => "@k" + i).ToArray();
            var options = new QueryOptions
            {
                Unsecure = true,
                GetAllCultures = allCultures,
                WhereExpression = "[" + keyColumn + "] IN (" + string.Join(",", names) + ")",
                Parameters = ids.Select((id, i) => new FilterExpressionParameter { Name = names[i], Value = id }).ToArray()
            };
            Merge(ds, tableName, DbProvider.GetUnsecureData(tableName, ColumnList(columns), options));
        }

        public void LoadRows(DataSet ds, string tableName, string whereExpression, IEnumerable<string> columns, bool allCultures)
            => Merge(ds, tableName, DbProvider.GetUnsecureData(tableName, ColumnList(columns),
                new QueryOptions { Unsecure = true, GetAllCultures = allCultures, WhereExpression = whereExpression }));

        /// <summary>
        /// Returns false, merging nothing, when the relation is not N:M on the class or no link row
        /// joins the two objects.
        /// </summary>
        public bool LoadNmRow(DataSet ds, Guid objectId, Guid relatedId, string tableName, string relationName)
        {
            var relation = NmRelation(tableName, relationName);
            if (relation == null)
                return false;
            var left = relation.LeftNMAttribute.Name;
            var right = relation.RightNMAttribute.Name;
            // The link may be stored with either object on the left side, so both directions are
            // matched.
            var table = DbProvider.GetUnsecureData(relation.NMDataDefinition.Name, left + ", " + right + ", ID",
                $"([{left}] = @o AND [{right}] = @r) OR ([{left}] = @r AND [{right}] = @o)", ("@o", objectId), ("@r", relatedId));
            if (table.Rows.Count == 0)
                return false;
            Merge(ds, relation.NMDataDefinition.Name, table);
            return true;
        }

        public void LoadNmRows(DataSet ds, Guid objectId, TableInfo table, string[] relationNames)
            => LoadNmRows(ds, objectId, table.Name, relationNames);

        /// <summary>
        /// Loads the link rows of the object's N:M relations on the class; without names, of every
        /// N:M relation the class has.
        /// </summary>
        public void LoadNmRows(DataSet ds, Guid objectId, string tableName, string[] relationNames)
        {
            // An unknown class loads nothing.
            var dd = _schemaService.GetDataDefinitionByName(tableName);
            if (dd == null)
                return;
            // Without names, every attribute of the class is tried, and NmRelation skips those
            // that are not N:M relations.
            var names = relationNames ?? dd.AttributeTable.ToArray().Select(a => a.Name).ToArray();
            foreach (var name in names)
            {
                var relation = NmRelation(tableName, name);
                if (relation == null)
                    continue;
                // The filter is the relation name followed by a bracketed object id condition
                // bound to objectId; rows are merged under the link class name only when some were
                // found.
                var table = DbProvider.GetUnsecureData(relation.NMDataDefinition.Name,
                    relation.LeftNMAttribute.Name + ", " + relation.RightNMAttribute.Name + ", ID",
                    name + "[[Expression-ObjectID] = @id]", ("@id", objectId));
                if (table.Rows.Count > 0)
                    Merge(ds, relation.NMDataDefinition.Name, table);
            }
        }

        /// <summary>
        /// Maps each template (given by its fragment or object id) to its template object id and
        /// the ids of the view objects that use it.
        /// </summary>
        public Dictionary<Guid, Guid[]> LoadTemplates(DataSet ds, Guid[] templateIds)
        {
            // Each distinct input id is resolved to a template object id by matching either the
            // fragment ID or the object id; ids with no template are skipped.
            var result = new Dictionary<Guid, Guid[]>();
            foreach (var templateId in templateIds.Distinct())
            {
                var templateObjectId = FirstGuid($"SELECT [Expression-ObjectID] FROM {TemplateClass} WHERE ID = @id OR [Expression-ObjectID] = @id", templateId);
                if (templateObjectId == Guid.Empty)
                    continue;
                // A view may store either the given id or the template's object id in Template, so
                // both are matched.
                var views = Sql($"SELECT [Expression-ObjectID] FROM {TemplateViewClass} WHERE Template = @id OR Template = @obj",
                        ("@id", templateId), ("@obj", templateObjectId)).Rows.Cast<DataRow>()
                    .Select(r => Stubs.Data.ValueConvert.To<Guid>(r[0])).Distinct().ToArray();
                // The fragment id and the object id of one template land on the same key, so their
                // view lists are unioned instead of overwritten.
                result[templateObjectId] = result.TryGetValue(templateObjectId, out var known) ? known.Union(views).ToArray() : views;
            }
            return result;
        }

        /// <summary>
        /// First column of the first row as a Guid, or Guid.Empty when the query returns no rows.
        /// </summary>
        private Guid FirstGuid(string sql, Guid id)
            => Sql(sql, ("@id", id)).Rows.Cast<DataRow>().Select(r => Stubs.Data.ValueConvert.To<Guid>(r[0])).FirstOrDefault();

        /// <summary>
        /// The attribute's implemented relation, but only when it is N:M. Null for an unknown
        /// class, a null or unknown attribute, or any other relation kind.
        /// </summary>
        private talnerex.SPS.DataLayer.Schema.Internal.ObjectRelation NmRelation(string tableName, string relationName)
        {
            var dd = _schemaService.GetDataDefinitionByName(tableName);
            if (dd == null || relationName == null || !dd.AttributeTable.Contains(relationName))
                return null;
            var relation = dd.AttributeTable[relationName].ImplementedRelation;
            return relation != null && relation.RelationClass == talnerex.SPS.DataLayer.Schema.ObjectRelationType.Nm ? relation : null;
        }

        /// <summary>
        /// Null or empty columns give null; otherwise each name is bracketed, e.g. {A, B} becomes
        /// [A],[B].
        /// </summary>
        private static string ColumnList(IEnumerable<string> columns)
        {
            var list = columns?.ToArray();
            return list == null || list.Length == 0 ? null : string.Join(",", list.Select(c => "[" + c + "]"));
        }

        /// <summary>
        /// The result is copied and renamed, so the caller's table stays as it was and the name
        /// matches the class. A table already in the set takes the rows through Merge, which adds
        /// any missing columns.
        /// </summary>
        private static void Merge(DataSet ds, string tableName, DataTable rows)
        {
            var table = rows.Copy();
            table.TableName = tableName;
            if (ds.Tables.Contains(tableName))
                ds.Tables[tableName].Merge(table, false, MissingSchemaAction.Add);
            else
                ds.Tables.Add(table);
        }
    }
}
