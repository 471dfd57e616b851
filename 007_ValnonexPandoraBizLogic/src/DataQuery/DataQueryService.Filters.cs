using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Common;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Persistence.Contracts;
using Valnonex.Services.Description.Contracts;

namespace Valnonex.Pandora.BizLogic.DataQuery
{
    public partial class DataQueryService
    {
        /// <summary>
        /// The condition on the rows of a relation request (the where template, without the relations removed in the
        /// dialog unless archived rows are read) and the class the relation leads to (null when the entity class has
        /// no such relation: the data query's class is taken then).
        /// </summary>
        private string GetExtraFilter(DataQueryRelationInfo relationInfo, string whereTemplate, out string className, bool archived = false)
        {
            className = string.IsNullOrEmpty(relationInfo.RelationName)
                ? null
                : _schemaService.GetClass(relationInfo.EntityClassName)?.Relations
                    .FirstOrDefault(r => string.Equals(r.AttributeNameLeft, relationInfo.RelationName, StringComparison.OrdinalIgnoreCase))?.ClassRight?.InternalName;

            var conditions = new List<string>();
            if (!string.IsNullOrWhiteSpace(whereTemplate))
            {
                conditions.Add("(" + whereTemplate + ")");
            }

            var removed = (relationInfo.RemovedRelations ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => ConvertHelper.ParseGuid(s.Trim())).Where(id => id != Guid.Empty).ToArray();
            if (!archived && removed.Length > 0)
            {
                conditions.Add("NOT " + AsqlHelper.BuildInCondition(relationInfo.UseObjectId ? "[Expression-ObjectID]" : "ID", removed));
            }

            return conditions.Count == 0 ? null : string.Join(" AND ", conditions);
        }

        /// <summary>
        /// The filter groups as a DataTable.Select filter over the result table (columns named by the query columns'
        /// keys); null when a condition cannot be written so (an expression, a column the table lacks).
        /// </summary>
        private static string QueryFiltersToSqlWhere(QueryColumn[] columns, QueryFilterGroup[] filterGroups, DataTable table, QueryFilterLogicalOperator logicalOperator)
        {
            return new QueryFilterSqlBuilder(columns, key => table.Columns.Contains(key)).Build(filterGroups, logicalOperator);
        }

        /// <summary>The columns of a new data definition over a schema class: one per attribute (not the system columns ID and Expression-ObjectID), references to their target class.</summary>
        public IEnumerable<DataQueryColumn> LoadColumns(string entityClassName)
        {
            var table = _schemaService.GetClassStucture(entityClassName)
                        ?? throw new PandoraException("SchemaClassNotFound", "Schema class `{0}` was not found", entityClassName);
            int position = 0;
            var columns = table.Columns.Where(c => !string.Equals(c.Name, "ID", StringComparison.OrdinalIgnoreCase) && !c.Name.StartsWith("Expression-", StringComparison.OrdinalIgnoreCase)).Select(c =>
            {
                var column = new DataQueryReferenceColumn
                {
                    Id = Guid.NewGuid(),
                    Name = c.Name,
                    Expression = c.Name,
                    Title = c.Title ?? c.Name,
                    ValueType = c.Type,
                    ReferenceTo = (c as ReferenceColumn)?.ReferenceTo,
                    Position = position += 10
                };
                return (DataQueryColumn)column;
            }).ToList();
            return SetColumnByType(columns);
        }
    }
}
