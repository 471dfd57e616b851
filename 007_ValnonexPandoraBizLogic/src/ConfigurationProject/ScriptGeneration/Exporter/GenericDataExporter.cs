/*
 * Exports the database rows that belong to the given ids as XML written to a stream. Each export
 * fills a DataSet: when needed, an ID-only table for the object type; then, for every fragment,
 * its member table and any requested N:M relation tables, all filtered by the ids. A caller
 * callback may edit the DataSet before output, and nothing is written when every table is empty.
 * The ObjectExportOptions overload of ExportObject splits the work into PrepareExportObject and
 * ExportDataToStream, so callers can build and write separately.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.BizLogic.Export;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration.Exporter
{
    public class GenericDataExporter : IGenericDataExporter
    {
        private readonly IDbProvider _dbProvider;
        private readonly ISchemaService _schemaService;

        public GenericDataExporter(IDbProvider dbProvider, ISchemaService schemaService)
        {
            _dbProvider = dbProvider;
            _schemaService = schemaService;
        }

        public void ExportObject(Stream output, string typeDdName, IEnumerable<Guid> objectIds,
            IEnumerable<(string tableName, string[] excludedColumns, string whereExpression, string[] includedN2MRelations)> fragments,
            Action<DataSet> beforeOutput)
        {
            WriteStream(output, set =>
            {
                // Builds an IN list: ids a and b give ('a','b'), and an empty id list gives ('').
                var guidsString = "('" + string.Join("','", objectIds) + "')";
                //if type is not abstract or has no relation to another object export type definition
                var objectDd = _schemaService.GetDataDefinitionByName(typeDdName);
                // The ID-only table is added when the type's ClassType is not Class and no
                // fragment already exports a table with the type's name.
                if (objectDd.ClassType != talnerex.SPS.DataLayer.Schema.ObjectClassType.Class &&
                    fragments.All(f => f.tableName != typeDdName))
                {
                    var tableResult = _dbProvider.GetUnsecureData(typeDdName, "ID", "ID in " + guidsString);
                    // this copy is necessary because you can add the same Details to multiple dataSets!
                    set.Tables.Add(tableResult.Copy());
                }

                foreach (var fragment in fragments)
                {
                    var tableName = fragment.tableName;
                    var excludedColumns = fragment.excludedColumns;
                    var whereExpression = fragment.whereExpression;
                    var includedN2MRelations = fragment.includedN2MRelations;

                    // Limits rows to the exported objects and ANDs an optional extra filter in
                    // parentheses: a filter X gives [Expression-ObjectId] in ('a') AND (X).
                    var fullWhereExpression = "[Expression-ObjectId] in " + guidsString + (string.IsNullOrEmpty(whereExpression) ? "" : " AND (" + whereExpression + ")");
                    AddMemberTable(tableName, excludedColumns, fullWhereExpression, set);
                    AddNmTables(tableName, includedN2MRelations, fullWhereExpression, set);
                }
            }, beforeOutput);
        }

        public void ExportFragments(Stream output, IEnumerable<Guid> fragmentIds, string tableName, bool allCultures,
            IEnumerable<string> excludedColumns,
            string additionalWhere, IEnumerable<string> includedNMRelations,
            Action<DataSet> beforeOutput)
        {
            WriteStream(output, set =>
            {
                // additionalWhere is appended with no separator, so it must bring its own leading
                // operator, such as " AND ...".
                var condition = "[Id] in ('" + string.Join("','", fragmentIds) + "')" + additionalWhere;
                // mustHandlePickups is true here, so a table that has a pickup is read with an
                // explicit column list.
                AddMemberTable(tableName, excludedColumns, condition, set, allCultures, true);
                AddNmTables(tableName, includedNMRelations, condition, set);
            }, beforeOutput);
        }

        /// <summary>
        /// Runs the fill step and then the optional afterAdd callback, and writes the set as XML
        /// without schema only if at least one table has a row; an empty result leaves the stream
        /// untouched.
        /// </summary>
        private void WriteStream(Stream output, Action<DataSet> addData,
            Action<DataSet> afterAdd)
        {
            var set = new DataSet();
            addData(set);
            afterAdd?.Invoke(set);

            var hasAnyRows = false;
            foreach (DataTable table in set.Tables)
            {
                hasAnyRows |= table.Rows.Count > 0;
            }

            if (hasAnyRows)
            {
                set.WriteSortedXml(output, XmlWriteMode.IgnoreSchema);
            }
        }

        /// <summary>
        /// Each requested name is looked up on the table's data definition; names that are not
        /// attributes, or not N:M relations, are skipped without error.
        /// </summary>
        private void AddNmTables(string tableName, IEnumerable<string> includedNmRelations, string whereExpression, DataSet set)
        {
            var dd = _schemaService.GetDataDefinitionByName(tableName);
            
            foreach (var nmRelationName in includedNmRelations)
            {
                if (!dd.AttributeTable.Contains(nmRelationName)) continue;
                var nmAttribute = dd.AttributeTable[nmRelationName];
                if (nmAttribute.ImplementedRelation == null ||
                    nmAttribute.ImplementedRelation.RelationClass != talnerex.SPS.DataLayer.Schema.ObjectRelationType.Nm)
                {
                    continue;
                }
                var nmRelation = nmAttribute.ImplementedRelation;
                // Reads the left key, the right key and ID from the relation's link table, with a
                // condition of the form AttributeName[whereExpression].
                var nmTableResult = _dbProvider.GetUnsecureData(nmRelation.NMDataDefinition.Name,
                    nmRelation.LeftNMAttribute.Name + ", " + nmRelation.RightNMAttribute.Name + ", ID",
                    nmAttribute.Name + "[" + whereExpression + "]");

                foreach (DataTable nmTable in nmTableResult.DataSet.Tables)
                {
                    if(nmTable.Rows.Count <= 0) continue;
                    // A DataSet cannot hold two tables with the same name, so when an earlier
                    // fragment already added this table, its rows are copied in field by field
                    // instead.
                    if (set.Tables.Contains(nmTable.TableName))
                    {
                        foreach (DataRow nmRow in nmTable.Rows)
                        {
                            var newRow = set.Tables[nmTable.TableName].NewRow();

                            newRow["ID"] = nmRow["ID"];

                            newRow[nmRelation.LeftNMAttribute.Name] = nmRow[nmRelation.LeftNMAttribute.Name];
                            newRow[nmRelation.RightNMAttribute.Name] = nmRow[nmRelation.RightNMAttribute.Name];

                            set.Tables[nmTable.TableName].Rows.Add(newRow);
                        }
                    }
                    else
                    {
                        set.Tables.Add(nmTable.Copy());
                    }
                }
            }
        }

        /// <summary>
        /// Timestamp and Expression-ObjectId are always excluded in addition to the caller's
        /// columns. When mustHandlePickups is set and the table has a pickup, the columns are
        /// listed from the class structure minus the exclusions. Otherwise the provider excludes
        /// the columns itself, applying allCultures and removing type-id helper columns, and every
        /// table it returns is added.
        /// </summary>
        private void AddMemberTable(string tableName, IEnumerable<string> columnsExcluded, string whereExpression, DataSet set, bool allCultures = true, bool mustHandlePickups = false)
        {
            var columnsExcludedList = new List<string>(columnsExcluded) { "Timestamp", "Expression-ObjectId" };
            DataTable tableResult;

            if (mustHandlePickups && _schemaService.PickupExists(tableName))
            {
                // select all columns (exclude pickup column)
                var columnNames = _schemaService.GetClassStucture(tableName).Columns.Select(x => x.Key);
                var dataTable = _dbProvider.GetUnsecureData(tableName, string.Join(",", columnNames.Except(columnsExcludedList)), whereExpression);

                // this copy is necessary because you can add the same Details to multiple dataSets!
                set.Tables.Add(dataTable.Copy());
            }
            else
            {
                tableResult = _dbProvider.GetDataColumnExclude(tableName, columnsExcludedList, 
                    new QueryOptions{GetAllCultures = allCultures, Unsecure = true, WhereExpression = whereExpression, RemoveTypeIdHelperColumns = true} );

                foreach (DataTable table in tableResult.DataSet.Tables)
                {
                    // this copy is necessary because you can add the same Details to multiple dataSets!
                    set.Tables.Add(table.Copy());
                }
            }
        }

        /// <summary>
        /// Gives the same output as the tuple overload, with the callback running between preparing
        /// the set and writing it.
        /// </summary>
        public void ExportObject(Stream output, string typeName, IEnumerable<Guid> objectIds, ObjectExportOptions[] fragments, Action<DataSet> beforeOutput)
        {
            var set = PrepareExportObject(typeName, objectIds, fragments);

            beforeOutput?.Invoke(set);

            ExportDataToStream(output, set);
        }

        /// <summary>
        /// Builds the DataSet without writing it, taking TableName, AdditionalWhere,
        /// ExcludedColumns and IncludedN2MRelations from each option, as the tuple overload does.
        /// </summary>
        public DataSet PrepareExportObject(string typeName, IEnumerable<Guid> objectIds, ObjectExportOptions[] fragments)
        {
            var set = new DataSet();
            var guidsString = "('" + string.Join("','", objectIds) + "')";
            //if type is not abstract or has no relation to another object export type definition
            var objectDd = _schemaService.GetDataDefinitionByName(typeName);
            if (objectDd.ClassType != talnerex.SPS.DataLayer.Schema.ObjectClassType.Class &&
                fragments.All(f => f.TableName != typeName))
            {
                var tableResult = _dbProvider.GetUnsecureData(typeName, "ID", "ID in " + guidsString);
                // this copy is necessary because you can add the same Details to multiple dataSets!
                set.Tables.Add(tableResult.Copy());
            }

            foreach (var fragment in fragments)
            {
                var fullWhereExpression = "[Expression-ObjectId] in " + guidsString + (string.IsNullOrEmpty(fragment.AdditionalWhere) ? "" : " AND (" + fragment.AdditionalWhere + ")");
                AddMemberTable(fragment.TableName, fragment.ExcludedColumns, fullWhereExpression, set);
                AddNmTables(fragment.TableName, fragment.IncludedN2MRelations, fullWhereExpression, set);
            }

            return set;
        }

        public void ExportDataToStream(Stream output, DataSet set)
        {
            // Writes nothing when no table has rows, the same as WriteStream.
            var hasAnyData = set.Tables.Cast<DataTable>().Any(t => t.Rows.Count > 0);
            if (hasAnyData)
            {
                set.WriteSortedXml(output, XmlWriteMode.IgnoreSchema);
            }
        }
    }
}
