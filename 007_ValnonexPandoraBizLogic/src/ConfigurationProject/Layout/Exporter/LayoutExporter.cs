/*
 * Turns layout changes of a configuration project into script text in two stages. First, the
 * Generate methods describe what to emit as LayoutChangeData. They mostly ask the export manager
 * for a DataSet of the objects' current data, or list fragments to delete. Second,
 * ExportLayoutChanges walks that data: it writes data sets through the generic data exporter and
 * deletions through the export manager, each as a GenerateLayoutScriptResult. The user's
 * development mode widens what may be created, and protected fragments are kept out of uninstall
 * deletions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration;
using Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration.Exporter;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Contracts.Entity;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Layout.Exporter
{
    /// <summary>
    /// Builds the layout change data of a configuration project change and turns it into script
    /// text: data sets as sorted XML, deletions as the export manager's delete scripts.
    /// </summary>
    public class LayoutExporter : ILayoutExporter
    {
        private readonly IExportManager _exportManager;
        private readonly IGenericDataExporter _dataExporter;
        private readonly ILayoutObjectHelper _layoutHelper;
        private readonly IPandoraUserProfile _userProfile;
        private readonly IProtectedObjectsChecker ProtectedObjectsChecker;

        public LayoutExporter(IExportManager exportManager, IGenericDataExporter dataExporter, ILayoutObjectHelper layoutHelper, IPandoraUserProfile userProfile,
            IProtectedObjectsChecker protectedObjectsChecker)
        {
            ProtectedObjectsChecker = protectedObjectsChecker;
            _exportManager = exportManager;
            _dataExporter = dataExporter;
            _layoutHelper = layoutHelper;
            _userProfile = userProfile;
        }

        /// <summary>
        /// A missing profile, or a null flag, counts as not being in development mode.
        /// </summary>
        private bool IsDevMode => _userProfile?.IsDevelopmentMode == true;

        /// <summary>
        /// System widgets are created by a package only when it is built in development mode.
        /// </summary>
        public bool IsAllowedToCreate(bool system) => !system || IsDevMode;

        /// <summary>
        /// This is an iterator, so nothing is exported until the caller enumerates it. An unknown
        /// change type throws only at that point.
        /// </summary>
        public IEnumerable<GenerateScriptResultBase> ExportLayoutChanges(LayoutChangeData change)
        {
            switch (change)
            {
                case LayoutChangeDataList list:
                    // Nested lists are flattened by recursion, keeping each list's order of
                    // changes.
                    foreach (var result in list.Changes.SelectMany(ExportLayoutChanges))
                        yield return result;
                    break;
                case LayoutChangeDataCreateFragments create:
                    yield return FromDataSet(create.ExportData);
                    break;
                case LayoutChangeDataMergeFragments merge:
                    yield return FromDataSet(merge.ExportData);
                    break;
                case LayoutChangeDataInsertOrUpdateFragment insertOrUpdate:
                    // A single fragment is first turned into a one-row data set, then written like
                    // any other set.
                    yield return FromDataSet(ToDataSet(insertOrUpdate));
                    break;
                case LayoutChangeDataDeleteObjects deleteObjects:
                    yield return FromBytes(_exportManager.MakeDelete(deleteObjects.ObjectsToDelete));
                    break;
                case LayoutChangeDataDeleteFragments deleteFragments:
                    // One delete script is made per owning object; for example, three fragments of
                    // two objects give two results.
                    foreach (var group in deleteFragments.FragmentToDelete.GroupBy(f => f.ObjectId))
                        yield return FromBytes(_exportManager.MakeDeleteFragments(new EntityObject { ObjectId = group.Key },
                            group.ToArray(), new Dictionary<string, Guid[]>()));
                    break;
                case LayoutChangeDataUpdateLocalization localization:
                    yield return FromDataSet(LocalizationDataSet(localization.LocalizationStrIds));
                    break;
                case LayoutChangeDataUpdateLocalizationStrings localizationStrings:
                    yield return FromDataSet(LocalizationDataSet(localizationStrings.LocalizationStrIds));
                    break;
                case LayoutChangeDataUpdateRelations relations:
                    var relationsResult = new GenerateLayoutScriptResult();
                    // Relation changes are passed on as one JSON text. With none, an empty result
                    // is still yielded.
                    if (relations.RelationChanges?.Length > 0)
                        relationsResult.ScriptItems.Add(JsonConvert.SerializeObject(relations.RelationChanges));
                    yield return relationsResult;
                    break;
                default:
                    throw new ArgumentException("Unknown layout change type (" + change.GetType().FullName + ")");
            }
        }

        public LayoutChangeData GenerateCreateLayoutObjectChange(IEnumerable<Guid> objectIds, string typeName, WidgetExportInfo widgetInfo)
        {
            // Create and full export share the filtered data set and differ only in the change
            // type: create versus merge. EntityClasses lists the set's table names.
            var set = ObjectDataSet(objectIds, typeName, widgetInfo);
            return new LayoutChangeDataCreateFragments { ExportData = set, EntityClasses = TableNames(set) };
        }

        public LayoutChangeData GenerateFullExportLayoutChange(IEnumerable<Guid> objectIds, string typeName, WidgetExportInfo widgetInfo)
        {
            var set = ObjectDataSet(objectIds, typeName, widgetInfo);
            return new LayoutChangeDataMergeFragments { ExportData = set, EntityClasses = TableNames(set) };
        }

        /// <summary>
        /// Created and updated properties are merged from the object's current data; deleted ones
        /// become fragment deletions.
        /// </summary>
        public IEnumerable<LayoutChangeData> GenerateUpdatePropertiesChange(ConfigurationProjectLayoutChange change, ConfigurationProjectChangeDetails[] details)
        {
            // A change with no object ID uses Guid.Empty, both for the export and for the deleted
            // fragments.
            var objectId = change.ObjectId ?? Guid.Empty;
            // Each ID in a delete detail's DataItems becomes one fragment, whose type is the
            // detail's Data.
            var deleted = DeletedFragments(details.Where(d => d.Operation == ConfigurationProjectChangeOperation.Delete), objectId);
            // Any created or updated detail triggers one export of the whole object, not of each
            // property. The merge is yielded before the deletion.
            if (details.Any(d => d.Operation != ConfigurationProjectChangeOperation.Delete))
            {
                var set = _exportManager.ExportToDataSet(new[] { new EntityObject { ObjectId = objectId, TypeName = change.SchemaName } },
                    ExportOptions.ObjectAndMnRelations, false, null, null);
                yield return new LayoutChangeDataMergeFragments { ExportData = set, EntityClasses = TableNames(set) };
            }
            if (deleted.Length > 0)
                yield return new LayoutChangeDataDeleteFragments { FragmentToDelete = deleted };
        }

        /// <summary>
        /// Undoing a properties update removes the fragments the update created.
        /// </summary>
        public LayoutChangeDataList GenerateUpdatePropertiesUninstallScript(ConfigurationProjectLayoutChange change, ConfigurationProjectChangeDetails[] details)
        {
            // The fragments that the update created are the ones to remove. Protected fragment IDs
            // are dropped first.
            var created = DeletedFragments(details.Where(d => d.Operation == ConfigurationProjectChangeOperation.Create), change.ObjectId ?? Guid.Empty)
                .Where(f => !ProtectedObjectsChecker.IsProtected(f.Id)).ToArray();
            var list = new LayoutChangeDataList();
            // When nothing is left to remove, an empty list is returned.
            if (created.Length > 0)
                list.Changes.Add(new LayoutChangeDataDeleteFragments { FragmentToDelete = created });
            return list;
        }

        /// <summary>
        /// Each view is checked against the widget's rules in the current mode.
        /// </summary>
        public (Guid id, string schemaName)[] FilterAllowedViewsToCreate((Guid id, string schemaName)[] views, WidgetExportInfo widgetInfo)
            => views.Where(v => widgetInfo.AllowedToCreateView(v.id, IsDevMode)).ToArray();

        /// <summary>
        /// Updated views are merged together with their customized fragments.
        /// </summary>
        public LayoutChangeDataList GenerateUpdateViewChange(Guid[] viewIds)
        {
            var list = new LayoutChangeDataList();
            list.SetScriptType(SchemaScriptType.MergeData);
            // Views are exported as PdrContentWidgetTemplateViewType objects. Their customized
            // fragments follow as a second merge, only when there are any.
            var set = _exportManager.ExportToDataSet(viewIds.Select(id => new EntityObject { ObjectId = id, TypeName = LayoutObjectHelper.PdrContentWidgetTemplateViewType }).ToArray(),
                ExportOptions.ObjectAndMnRelations, false, null, null);
            list.Changes.Add(new LayoutChangeDataMergeFragments { ExportData = set, EntityClasses = TableNames(set) });
            var customized = _layoutHelper.GetLayoutViewsRelatedCustomizedViewsFragments(viewIds);
            if (customized?.Length > 0)
            {
                var customSet = _exportManager.ExportToDataSet(customized, ExportOptions.ObjectAndMnRelations);
                list.Changes.Add(new LayoutChangeDataMergeFragments { ExportData = customSet, EntityClasses = TableNames(customSet) });
            }
            return list;
        }

        /// <summary>
        /// Undoing a view update removes the customized fragments it brought, protected ones excepted.
        /// </summary>
        public LayoutChangeDataList GenerateUpdateChangeForViewUninstall(Guid[] viewIds)
        {
            var list = new LayoutChangeDataList();
            // A null result from the helper counts as no fragments; protected ones are then
            // removed from the deletion.
            var customized = (_layoutHelper.GetLayoutViewsRelatedCustomizedViewsFragments(viewIds) ?? new EntityFragment[0])
                .Where(f => !ProtectedObjectsChecker.IsProtected(f.Id)).ToArray();
            if (customized.Length > 0)
                list.Changes.Add(new LayoutChangeDataDeleteFragments { FragmentToDelete = customized });
            return list;
        }

        public LayoutChangeData GenerateCreateFragmentsChange(EntityFragment[] fragments)
        {
            var set = _exportManager.ExportToDataSet(fragments, ExportOptions.ObjectAndLocalizationAndMnRelations);
            // EntityClasses comes from the fragments' own types with duplicates removed, not from
            // the data set's tables.
            return new LayoutChangeDataCreateFragments { ExportData = set, EntityClasses = fragments.Select(f => f.EntityType).Distinct().ToArray() };
        }

        /// <summary>
        /// Audience sub-changes are merged from the audience objects' current data.
        /// </summary>
        public IEnumerable<LayoutChangeData> GenerateUpdateAudienceChange(ConfigurationProjectLayoutChange change)
        {
            // Only audience sub-changes with a non-empty ID count, and each ID counts once. For
            // example, sub-changes A, A and Guid.Empty give one export of A.
            var audienceIds = change.SubChange
                .Where(s => s.AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.Audience && s.Id != Guid.Empty)
                .Select(s => s.Id).Distinct().ToArray();
            if (audienceIds.Length == 0)
                yield break;
            var set = _exportManager.ExportToDataSet(audienceIds.Select(id => new EntityObject { ObjectId = id, TypeName = "PDRAudienceClass" }).ToArray(),
                ExportOptions.ObjectAndMnRelations, false, null, null);
            yield return new LayoutChangeDataMergeFragments { ExportData = set, EntityClasses = TableNames(set) };
        }

        /// <summary>
        /// Used for both deleted and created details. Each ID in DataItems becomes a fragment of
        /// the detail's Data type under the given object. Details with null DataItems add nothing.
        /// </summary>
        private static EntityFragment[] DeletedFragments(IEnumerable<ConfigurationProjectChangeDetails> details, Guid objectId)
            => details.Where(d => d.DataItems != null)
                .SelectMany(d => d.DataItems, (d, id) => new EntityFragment { Id = id, ObjectId = objectId, EntityType = d.Data })
                .ToArray();

        /// <summary>
        /// Exports the objects with their fragments and keeps, per table, only the rows the widget's
        /// export rules allow (the rules name the rows by an ID list).
        /// </summary>
        private DataSet ObjectDataSet(IEnumerable<Guid> objectIds, string typeName, WidgetExportInfo widgetInfo)
        {
            var set = _exportManager.ExportToDataSet(objectIds.Select(id => new EntityObject { ObjectId = id, TypeName = typeName }).ToArray(),
                ExportOptions.ObjectAndLocalizationAndMnRelations, false, null, null);
            foreach (DataTable table in set.Tables)
            {
                var (_, where) = widgetInfo.GetTableCondition(typeName, table.TableName, IsDevMode);
                // Tables whose rule is missing or is not an "ID IN" list, or that have no ID
                // column, are kept whole.
                if (where == null || !where.StartsWith("ID IN", StringComparison.OrdinalIgnoreCase) || !table.Columns.Contains("ID"))
                    continue;
                // DataTable.Select evaluates the rule as a filter expression. Rows outside its
                // result are copied to a list before removal, since removing rows while
                // enumerating Rows throws.
                var keep = new HashSet<DataRow>(table.Select(where));
                foreach (var row in table.Rows.Cast<DataRow>().Where(r => !keep.Contains(r)).ToList())
                    table.Rows.Remove(row);
            }
            return set;
        }

        private static DataSet ToDataSet(LayoutChangeDataInsertOrUpdateFragment change)
        {
            var set = new DataSet();
            // The table is named after the change's entity class and always gets a Guid ID column.
            var table = set.Tables.Add(change.EntityClass);
            table.Columns.Add("ID", typeof(Guid));
            var values = change.AttributesToValues ?? new Dictionary<string, object>();
            foreach (var pair in values)
                table.Columns.Add(pair.Key, pair.Value?.GetType() ?? typeof(string));
            var row = table.NewRow();
            row["ID"] = change.FragmnetId;
            foreach (var pair in values)
                row[pair.Key] = pair.Value ?? DBNull.Value;
            table.Rows.Add(row);
            return set;
        }

        /// <summary>
        /// A null ID list is treated as empty.
        /// </summary>
        private DataSet LocalizationDataSet(Guid[] ids)
            => _exportManager.ExportToDataSet((ids ?? new Guid[0]).Select(id => new EntityFragment { Id = id, EntityType = LayoutObjectHelper.PdrLocalizationStringClass }).ToArray(),
                ExportOptions.ObjectAndLocalizationAndMnRelations);

        /// <summary>
        /// A null set gives no table names instead of throwing.
        /// </summary>
        private static string[] TableNames(DataSet set)
            => set == null ? new string[0] : set.Tables.Cast<DataTable>().Select(t => t.TableName).ToArray();

        private GenerateScriptResultBase FromDataSet(DataSet set)
        {
            var result = new GenerateLayoutScriptResult();
            // A null set yields a result with no script items.
            if (set == null)
                return result;
            using (var stream = new MemoryStream())
            {
                _dataExporter.ExportDataToStream(stream, set);
                // Output is kept only when the exporter wrote something, and it is read back as
                // UTF-8 text.
                if (stream.Length > 0)
                    result.ScriptItems.Add(Encoding.UTF8.GetString(stream.ToArray()));
            }
            return result;
        }

        private static GenerateScriptResultBase FromBytes(byte[] data)
        {
            var result = new GenerateLayoutScriptResult();
            // Null or empty delete data gives a result with no script items.
            if (data != null && data.Length > 0)
                result.ScriptItems.Add(Encoding.UTF8.GetString(data));
            return result;
        }
    }
}
