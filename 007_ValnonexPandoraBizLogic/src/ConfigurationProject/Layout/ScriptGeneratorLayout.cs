/*
 * Builds install and uninstall scripts, plus the dependency data that orders them, for one layout
 * change held in the inherited _change. PrepareInstallData and PrepareUninstallData turn the
 * change's operation, its widget export info and its sub-changes into LayoutChangeData records.
 * CalcDependenciesInternal walks the install records and fills _change.Creates and
 * _change.DependsOn. GenerateScripts and GenerateUninstallScripts pass each record to the layout
 * exporter. GetScripts and GetUninstallScripts then write every non-blank result into a fresh
 * stream as a SchemaChangeScript. The record builders are lazy iterators, so each enumeration
 * queries the widget info again instead of sharing earlier results.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Valnonex.Pandora.BizLogic.ConfigurationProject.Layout.Exporter;
using Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Contracts.Entity;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Layout
{
    /// <summary>
    /// Every entry point rebuilds its record list from _change rather than caching it, so
    /// dependency calculation and script generation each read the widget data on their own.
    /// </summary>
    internal class ScriptGeneratorLayout : ScriptGeneratorBase<ConfigurationProjectLayoutChange>
    {
        /// <summary>
        /// Supplies widget export info for the object and schema named by _change, and template
        /// view info used to decide which views may be exported.
        /// </summary>
        private readonly ILayoutObjectHelper _layoutHelper;
        /// <summary>
        /// Builds most LayoutChangeData records and turns each record into script results. It also
        /// decides whether creation is allowed for a system widget and which views may be created
        /// or deleted.
        /// </summary>
        private readonly ILayoutExporter _layoutExporter;

        /// <summary>
        /// Both collaborators come from the inherited DependencyResolver, so they stay fixed for
        /// the lifetime of this generator.
        /// </summary>
        public ScriptGeneratorLayout(Hosting.Contracts.IDependencyResolver resolver) : base(resolver)
        {

            _layoutExporter = DependencyResolver.Get<ILayoutExporter>();
            _layoutHelper = DependencyResolver.Get<ILayoutObjectHelper>();
        }

        

        /// <summary>
        /// Walks the same install record list that GenerateScripts exports, so the dependencies
        /// recorded here match the scripts that will be produced.
        /// </summary>
        protected override void CalcDependenciesInternal()
        {
            var changes = PrepareInstallData();

            foreach (var change in changes)
            {
                CalcDependenciesInChange(change);
            }
        }

        /// <summary>
        /// Dispatches on the runtime type of the record. Deletions and localization updates add no
        /// dependencies, lists recurse, and any type not listed throws ArgumentException, so a new
        /// LayoutChangeData subtype needs its own case here even if it adds nothing.
        /// </summary>
        private void CalcDependenciesInChange(LayoutChangeData layoutChangeData)
        {
            switch (layoutChangeData)
            {
                    case LayoutChangeDataDeleteObjects _:
                        break;
                    case LayoutChangeDataDeleteFragments _:
                        break;
                        case LayoutChangeDataList list:
                            CalcDependenciesList(list);
                        break;
                        case LayoutChangeDataCreateFragments dataCreateFragment:
                            CalcDependenciesCreateFragments(dataCreateFragment);
                        break;
                        case LayoutChangeDataMergeFragments dataMergeFragment:
                            CalcDependenciesMergeFragments(dataMergeFragment);
                        break;
                        case LayoutChangeDataInsertOrUpdateFragment dataInsertOrUpdateFragment:
                            CalcDependenciesInsertOrUpdateFragment(dataInsertOrUpdateFragment);
                        break;
                        case LayoutChangeDataUpdateLocalization _:
                            break;
                        case LayoutChangeDataUpdateLocalizationStrings _:
                            break;
                        case LayoutChangeDataUpdateRelations dataUpdateRelations:
                            CalcDependenciesRelations(dataUpdateRelations);
                        break;
                        default:
                            throw new ArgumentException("Unknown layout change type (" + layoutChangeData.GetType().FullName + ")");
            }
        }



        /// <summary>
        /// Recurses into nested records, so a list inside a list is covered as well. A null list is
        /// ignored.
        /// </summary>
        private void CalcDependenciesList(LayoutChangeDataList changeDataList)
        {
            if(changeDataList == null)
                return;
            
            foreach (var subChange in changeDataList.Changes)
            {
                CalcDependenciesInChange(subChange);
            }
        }

        /// <summary>
        /// A create record carries one exported DataSet shared by several entity classes, and each
        /// class is scanned against that same data set.
        /// </summary>
        private void CalcDependenciesCreateFragments(LayoutChangeDataCreateFragments createFragmentsChange)
        {
            var dataSet = createFragmentsChange.ExportData;
            foreach (var entityClass in createFragmentsChange.EntityClasses)
            {
                CalDependenciesInDataSet(dataSet, entityClass);
            }
        }

        /// <summary>
        /// Handled exactly like fragment creation: one shared DataSet is scanned once per entity
        /// class.
        /// </summary>
        private void CalcDependenciesMergeFragments(LayoutChangeDataMergeFragments mergeFragmentsChange)
        {
            var dataSet = mergeFragmentsChange.ExportData;
            foreach (var entityClass in mergeFragmentsChange.EntityClasses)
            {
                CalDependenciesInDataSet(dataSet, entityClass);
            }
        }

        /// <summary>
        /// Records the fragment itself, then adds dependencies on the pickup attributes and
        /// relation targets found among the supplied attribute values.
        /// </summary>
        private void CalcDependenciesInsertOrUpdateFragment(LayoutChangeDataInsertOrUpdateFragment insertOrUpdateFragmentChange)
        {
            // The entity class name is resolved to its data definition, and the definition's own
            // Name is used for the descriptor instead of the string that was passed in.
            var dataDefinition = SchemaService.GetDataDefinitionByName(insertOrUpdateFragmentChange.EntityClass);
            var objectDescriptor = new ChangeObjectDescriptor(dataDefinition.Name, insertOrUpdateFragmentChange.FragmnetId);

            // Any operation other than Update counts as a creation, so the fragment goes to
            // Creates. An updated fragment must already exist, so it goes to DependsOn.
            if (insertOrUpdateFragmentChange.Operation == LayoutChangeDataInsertOrUpdateFragment.OperationType.Update)
            {
                _change.DependsOn.Add(objectDescriptor);
            }
            else
            {
                _change.Creates.Add(objectDescriptor);
            }

            // Only pickup-dependent attributes matter here. Supplied values are matched to them by
            // name, ignoring case.
            var pickupAttributes = GetPickupDependentAttributes(dataDefinition.AttributeTable.ToArray());
            foreach (var attrValue in insertOrUpdateFragmentChange.AttributesToValues)
            {
                var pickupAttr = pickupAttributes.FirstOrDefault(a =>
                    a.AttributeName.Equals(attrValue.Key, StringComparison.InvariantCultureIgnoreCase));

                if (pickupAttr == null)
                    continue;

                // The pickup's schema attribute becomes a dependency whenever the attribute
                // appears, whatever its value. For example, a value of 3 adds both the attribute
                // descriptor and the pickup value descriptor for 3, while a string or null value
                // adds only the attribute descriptor.
                _change.DependsOn.Add(ChangeObjectDescriptor.CreateForSchemaAttribute(pickupAttr.PickupAttributeId));

                if (attrValue.Value is int intValue)
                {

                    var pickObject = ChangeObjectDescriptor.CreateForPickupValue(pickupAttr.PickupName, intValue);
                    _change.DependsOn.Add(pickObject);
                }
            }

            // Relation attributes are matched to supplied values by field name, ignoring case.
            // Only a value that is a Guid adds a dependency, namely on the object with that id in
            // the relation's target class.
            var relations = GetRelationAttributes(dataDefinition);

            foreach (var relation in relations)
            {
                var value = insertOrUpdateFragmentChange.AttributesToValues.FirstOrDefault(p => p.Key.Equals(relation.FieldName, StringComparison.InvariantCultureIgnoreCase)).Value;
                if (value is Guid guid)
                {
                    var targetObject = new ChangeObjectDescriptor(relation.TargetClassName, guid);
                    _change.DependsOn.Add(targetObject);
                }
            }

        }

        /// <summary>
        /// Each relation change depends on both the outer and the inner table attribute it links. A
        /// null RelationChanges list adds nothing.
        /// </summary>
        private void CalcDependenciesRelations(LayoutChangeDataUpdateRelations updateRelationChange )
        {
            if (updateRelationChange.RelationChanges == null)
                return;

            foreach (var relationChange in updateRelationChange.RelationChanges)
            {
                _change.DependsOn.Add(new ChangeObjectDescriptor(relationChange.OuterTable, relationChange.OuterAttribute));
                _change.DependsOn.Add(new ChangeObjectDescriptor(relationChange.InnerTable, relationChange.InnerAttribute));
            }
        }

        /// <summary>
        /// Scripts that are null-free but blank or whitespace-only are dropped before a stream is
        /// opened, so they never become a SchemaChangeScript.
        /// </summary>
        public override IEnumerable<SchemaChangeScript> GetScripts()
        {
            var generatedScripts = GenerateScripts();


            foreach (var (script, scriptType, name) in generatedScripts.Where(s => !string.IsNullOrWhiteSpace(s.Item1.Script)))
            {
                // Each script gets a new CurrentStream. The writer is flushed rather than
                // disposed, because disposing a StreamWriter would also close the stream that the
                // returned SchemaChangeScript carries.
                InitNewStream();

                var writer = new StreamWriter(CurrentStream);
                writer.Write(script.Script);
                writer.Flush();

                yield return new SchemaChangeScript(CurrentStream, scriptType, name, SchemaScriptMode.None, ChangeObjectType.SoBuObject);
            }
        }

        /// <summary>
        /// One record can export to several script results. Each result is paired with that
        /// record's ScriptType and ScriptName, so all scripts from one record share a name.
        /// </summary>
        public IEnumerable<(GenerateScriptResultBase script, SchemaScriptType scriptType, string name)> GenerateScripts()
        {
            var changes = PrepareInstallData();

            foreach (var change in changes)
            {
                foreach (var data in _layoutExporter.ExportLayoutChanges(change))
                {
                    yield return (data, change.ScriptType, change.ScriptName);
                }
            }
           
        }

        /// <summary>
        /// Chooses records by _change.Operation. Create and Delete work per related-object type,
        /// and Update runs either a full export or a per-sub-change path. A null ObjectId is passed
        /// to the helper as the default Guid.
        /// </summary>
        private IEnumerable<LayoutChangeData> PrepareInstallData()
        {
            var widgetInfo = _layoutHelper.GetWidgetExportInfo(_change.ObjectId ?? default(Guid), _change.SchemaName);

            // Creation is skipped entirely when the exporter disallows it for the widget's System
            // flag. Related objects are grouped by type, and each type becomes one record named
            // "<type>_<WidgetName>". For example, three views and one template give two records.
            if (_change.Operation == ConfigurationProjectChangeOperation.Create && _layoutExporter.IsAllowedToCreate(widgetInfo.System))
            {
                foreach (var groupedRelatedObjects in widgetInfo.RelatedObjectsForCreation
                    .GroupBy(d => d.type))
                {
                    var createChange = _layoutExporter.GenerateCreateLayoutObjectChange(groupedRelatedObjects.Select(o => o.id), groupedRelatedObjects.Key, widgetInfo);
                    createChange.ScriptName = groupedRelatedObjects.Key + "_" + widgetInfo.WidgetName;
                    yield return createChange;

                }
            }
            // Deletions are also grouped by type, but each script is named by the bare type,
            // without the widget name.
            if (_change.Operation == ConfigurationProjectChangeOperation.Delete)
            {
                foreach (var groupedRelatedObjects in widgetInfo.RelatedObjectsForDeletion
                    .GroupBy(d => d.type))
                {
                    yield return new LayoutChangeDataDeleteObjects()
                    {
                        ObjectsToDelete = groupedRelatedObjects.Select(d => new EntityObject() { ObjectId = d.id, TypeName = d.type }).ToArray(),
                        ScriptName = groupedRelatedObjects.Key
                    };
                }

            }

            if (_change.Operation == ConfigurationProjectChangeOperation.Update)
            {
                // A full export regenerates every related object through the full-export path and
                // ignores the individual sub-changes.
                if (_change.FullExport)
                {
                    foreach (var groupedRelatedObjects in widgetInfo.RelatedObjectsForCreation
                        .GroupBy(d => d.type))
                    {
                        var fullExportChange = _layoutExporter.GenerateFullExportLayoutChange(groupedRelatedObjects.Select(o => o.id), groupedRelatedObjects.Key, widgetInfo);
                        fullExportChange.ScriptName = groupedRelatedObjects.Key + "_" + widgetInfo.WidgetName;
                        yield return fullExportChange;

                    }
                }
                else
                {

                    // Sub-changes are grouped by artifact type together with operation. For
                    // example, two view creates and one view delete form two groups, and each
                    // group is handled once below.
                    foreach (var grouping in _change.SubChange?.GroupBy(g => new
                    {
                        g.AffectedArtifactType,
                        g.Operation
                    }))
                    {
                        switch (grouping.Key.AffectedArtifactType)
                        {
                            case ConfigurationProjectChangeAffectedArtifactType.Properties:
                                // All property updates of the group are wrapped in a single list
                                // record, so they share one script. A null or empty result emits
                                // nothing.
                                var propertiesChanges = _layoutExporter.GenerateUpdatePropertiesChange(_change, grouping.ToArray())?.ToList();

                                if (propertiesChanges != null && propertiesChanges.Count > 0)
                                    yield return new LayoutChangeDataList
                                    {
                                        Changes = propertiesChanges,
                                        ScriptName = _change.SchemaName + "_" + widgetInfo.WidgetName
                                    };


                                break;
                            case ConfigurationProjectChangeAffectedArtifactType.View:
                                // In a deletion group every view is kept. Otherwise a view is kept
                                // only when the helper says its template view can be exported for
                                // this schema. Each kept id is tagged with the template view type.
                                var layoutViewObjects = grouping.Where(e =>
                                        grouping.Key.Operation == ConfigurationProjectChangeOperation.Delete ||
                                        _layoutHelper.WidgetViewCanBeExported(_layoutHelper
                                            .GetTemplateViewInfo(e.Id).view, _change.SchemaName))
                                    .Select(g => (id: g.Id,
                                        schemaName: LayoutObjectHelper.PdrContentWidgetTemplateViewType)).ToArray();
                                if (layoutViewObjects.Length > 0)
                                {
                                    switch (grouping.Key.Operation)
                                    {
                                        case ConfigurationProjectChangeOperation.Create:
                                            // Creation is narrowed further to the views the
                                            // exporter allows for this widget. If none remain, no
                                            // record is emitted.
                                            var allowedViewObjects = _layoutExporter.FilterAllowedViewsToCreate(layoutViewObjects, widgetInfo);
                                            if (allowedViewObjects.Length > 0)
                                            {
                                                var viewCreateResult = _layoutExporter.GenerateCreateLayoutObjectChange(allowedViewObjects.Select(o => o.Item1),
                                                    LayoutObjectHelper.PdrContentWidgetTemplateViewType, widgetInfo);
                                                viewCreateResult.ScriptName = LayoutObjectHelper.PdrContentWidgetTemplateViewType + "_" + widgetInfo.WidgetName;
                                                yield return viewCreateResult;
                                            }

                                            break;
                                        // Deletion records need no exporter call. They are named
                                        // by the template view type alone.
                                        case ConfigurationProjectChangeOperation.Delete:
                                            yield return new LayoutChangeDataDeleteObjects
                                            {
                                                ObjectsToDelete = layoutViewObjects.Select(o => new EntityObject()
                                                {
                                                    ObjectId = o.id,
                                                    TypeName = o.schemaName
                                                }).ToArray(),
                                                ScriptName = LayoutObjectHelper.PdrContentWidgetTemplateViewType
                                            };

                                            break;
                                        // An update record is emitted whenever at least one view
                                        // passed the filter above, without checking whether the
                                        // exporter's result is empty.
                                        case ConfigurationProjectChangeOperation.Update:
                                            var viewUpdateResult = _layoutExporter.GenerateUpdateViewChange(layoutViewObjects.Select(o => o.id)
                                                .ToArray());

                                            viewUpdateResult.ScriptName = LayoutObjectHelper.PdrContentWidgetTemplateViewType + "_" + widgetInfo.WidgetName;
                                            yield return viewUpdateResult;

                                            break;
                                        default:
                                            throw new NotSupportedException($"Unsupported operation {grouping.Key.Operation}");
                                    }


                                }

                                break;

                            // A localization group only emits records for Update, Create and
                            // Delete. Any other operation throws NotSupportedException.
                            case ConfigurationProjectChangeAffectedArtifactType.Localization:
                                    switch (grouping.Key.Operation)
                                    {
                                        case ConfigurationProjectChangeOperation.Update:
                                            // An update yields two records over the same string
                                            // ids, one for the localization and one for its
                                            // strings, both under the same script name.
                                            var localizationChanges = new List<LayoutChangeData>
                                            {
                                                new LayoutChangeDataUpdateLocalization
                                                {
                                                    LocalizationStrIds = grouping.Select(g => g.Id).ToArray(),
                                                    ScriptName = LayoutObjectHelper.PdrLocalizationStringClass + "_" + widgetInfo.WidgetName
                                                },
                                                new LayoutChangeDataUpdateLocalizationStrings
                                                {
                                                    LocalizationStrIds = grouping.Select(g => g.Id).ToArray(),
                                                    ScriptName = LayoutObjectHelper.PdrLocalizationStringClass + "_" + widgetInfo.WidgetName
                                                }
                                            };

                                            foreach (var localizationChange in localizationChanges)
                                            {
                                                yield return localizationChange;
                                            }
                                        break;
                                        case ConfigurationProjectChangeOperation.Create:
                                            // New strings are exported as fragments owned by the
                                            // changed object, again using the default Guid when
                                            // ObjectId is null.
                                            var localizationFragments = grouping.Select(g => new EntityFragment()
                                            {
                                                EntityType = LayoutObjectHelper.PdrLocalizationStringClass,
                                                Id = g.Id,
                                                ObjectId = _change.ObjectId ?? default(Guid)
                                            });

                                            var createFragmentsChange = _layoutExporter.GenerateCreateFragmentsChange(localizationFragments.ToArray());
                                            createFragmentsChange.ScriptName = LayoutObjectHelper.PdrLocalizationStringClass + "_" + widgetInfo.WidgetName;
                                            yield return createFragmentsChange;
                                        break;
                                    // Fragments to delete carry only the id and the type, with no
                                    // owner object.
                                    case ConfigurationProjectChangeOperation.Delete:
                                        yield return new LayoutChangeDataDeleteFragments()
                                        {
                                            FragmentToDelete = grouping.Select(g => new EntityFragment()
                                            {
                                                Id = g.Id,
                                                EntityType = LayoutObjectHelper.PdrLocalizationStringClass
                                            }).ToArray(),
                                            ScriptName = LayoutObjectHelper.PdrLocalizationStringClass
                                        };
                                        break;
                                    default:
                                            throw new NotSupportedException($"Unsupported operation {grouping.Key.Operation}");
                                }

                                break;

                            case ConfigurationProjectChangeAffectedArtifactType.Audience:
                                // The audience records are built from _change as a whole rather
                                // than from this group's sub-changes, and they are wrapped in one
                                // list under a fixed script name.
                                var audienceChanges = _layoutExporter.GenerateUpdateAudienceChange(_change)?.ToList();

                                if (audienceChanges != null && audienceChanges.Count > 0)
                                    yield return new LayoutChangeDataList
                                    {
                                        Changes = audienceChanges,
                                        ScriptName = "PDRAudienceClass"
                                    };

                                break;

                            // These artifact types emit no install records. Any artifact type not
                            // listed also falls through without a record.
                            case ConfigurationProjectChangeAffectedArtifactType.Customization:
                            case ConfigurationProjectChangeAffectedArtifactType.Calendar:
                            case ConfigurationProjectChangeAffectedArtifactType.Theme:
                                break;
                        }
                    }
                }
            }



        }

        /// <summary>
        /// Mirrors GetScripts over the uninstall records: blank scripts are skipped, each remaining
        /// script gets a new stream, and the writer is flushed but left open.
        /// </summary>
        public override IEnumerable<SchemaChangeScript> GetUninstallScripts()
        {
            var generatedScripts = GenerateUninstallScripts();


            foreach (var (script, scriptType, name) in generatedScripts.Where(s => !string.IsNullOrWhiteSpace(s.Item1.Script)))
            {
                InitNewStream();

                var writer = new StreamWriter(CurrentStream);
                writer.Write(script.Script);
                writer.Flush();

                yield return new SchemaChangeScript(CurrentStream, scriptType, name, SchemaScriptMode.None, ChangeObjectType.SoBuObject);
            }
        }

        /// <summary>
        /// Pairs each exported uninstall result with the ScriptType and ScriptName of the record
        /// that produced it.
        /// </summary>
        private IEnumerable<(GenerateScriptResultBase script, SchemaScriptType scriptType, string name)> GenerateUninstallScripts()
        {
            var changes = PrepareUninstallData();


            foreach (var change in changes)
            {
                foreach (var data in _layoutExporter.ExportLayoutChanges(change))
                {
                    yield return (data, change.ScriptType, change.ScriptName);
                }
            }

        }

        /// <summary>
        /// Builds records that reverse what the install records of _change would apply.
        /// </summary>
        private IEnumerable<LayoutChangeData> PrepareUninstallData()
        {
            var widgetExportInfo =  _layoutHelper.GetWidgetExportInfo(_change.ObjectId ?? default(Guid), _change.SchemaName);
            // A protected widget of the control descriptor type is treated as a system widget.
            // This moves it off the full-deletion path and onto the customization-only path below.
            // The flag is changed on the info object just returned by the helper.
            if (widgetExportInfo.WidgetSchemaName == "PDRControlDescriptorType" && ProtectedObjectsChecker.IsProtected(_change.ObjectId ?? default(Guid)))
            {
                widgetExportInfo.System = true;
            }

            // Cases are tested from top to bottom. A non-system Create, or a non-system
            // full-export Update, deletes every related object. A system Create (when allowed) or
            // a system full-export Update removes only the user customizations. Any
            // non-full-export Update reverses each sub-change. A Delete operation yields nothing.
            switch (_change.Operation)
            {
                    case ConfigurationProjectChangeOperation.Create when widgetExportInfo.System == false:
                    case ConfigurationProjectChangeOperation.Update when !widgetExportInfo.System && _change.FullExport:
                        
                        yield return new LayoutChangeDataDeleteObjects
                        {
                            ObjectsToDelete = widgetExportInfo.RelatedObjectsForDeletion.Select(d => new EntityObject() { ObjectId = d.id, TypeName = d.type }).ToArray(),
                            ScriptName = _change.SchemaName + "_" + widgetExportInfo.WidgetName + "_uninstall"
                        };
                        break;
                    case ConfigurationProjectChangeOperation.Create when widgetExportInfo.System:
                        // Uses the same creation check as the install path: when creation is not
                        // allowed for this widget, no uninstall records are produced.
                        if (!_layoutExporter.IsAllowedToCreate(widgetExportInfo.System))
                            yield break;
                        
                        foreach (var changeData in
                            PrepareUninstallCustomizationData(widgetExportInfo))
                        {
                                yield return changeData;
                        }

                        break;
                    case ConfigurationProjectChangeOperation.Update when widgetExportInfo.System && _change.FullExport:
                        foreach (var changeData in
                            PrepareUninstallCustomizationData(widgetExportInfo))
                        {
                                yield return changeData;
                        }

                        break;
                    case ConfigurationProjectChangeOperation.Update when !_change.FullExport:
                        foreach (var changeData in
                            PrepareUninstallDataForLayoutUpdate(widgetExportInfo))
                        {
                            yield return changeData;
                        }
                        break;
            }
        }

        /// <summary>
        /// Gathers user-defined customizations to delete as fragments, and certain non-system views
        /// to delete as whole objects. The object deletion is yielded before the fragment deletion,
        /// and each record only when it is non-empty.
        /// </summary>
        IEnumerable<LayoutChangeData> PrepareUninstallCustomizationData(WidgetExportInfo widgetExportInfo)
        {
            var objectsToDelete = new List<EntityObject>();
            // Only customizations flagged userDefined are removed. The first tuple element is the
            // fragment id.
            var customizationData = widgetExportInfo.Template.Customization.Where(c => c.userDefined).Select(c => new EntityFragment()
            {
                EntityType = LayoutObjectHelper.PdrContentWidgetTemplateCustom,
                Id = c.Item1
            }).ToList();

            foreach (var templateInfo in widgetExportInfo.TemplateView)
            {
                // Customizations of system views are removed as fragments while the view itself
                // stays. A non-system view is removed whole when it is published.
                if (templateInfo.System)
                    customizationData.AddRange(templateInfo.Customization.Where(c => c.userDefined).Select(c => new EntityFragment()
                    {
                        EntityType = LayoutObjectHelper.PdrContentWidgetTemplateClassViewCustom,
                        Id = c.Item1
                    }));
                else if (templateInfo.Published ||
                         _change.SchemaName == LayoutObjectHelper.PDRContentWidgetTypeEmail && templateInfo.Key == "body-custom")
                    objectsToDelete.Add(new EntityObject()
                    {
                        ObjectId = templateInfo.Id,
                        TypeName = LayoutObjectHelper.PdrContentWidgetTemplateViewType
                    });
            }

            if (objectsToDelete.Count > 0)
            {
                yield return new LayoutChangeDataDeleteObjects
                {
                    ObjectsToDelete = objectsToDelete.ToArray(),
                    ScriptName = _change.SchemaName + "_" + widgetExportInfo.WidgetName + "_uninstall"
                };
            }

            if (customizationData.Count > 0)
            {
                yield return new LayoutChangeDataDeleteFragments
                {
                    FragmentToDelete = customizationData.ToArray(),
                    ScriptName = _change.SchemaName + "_" + widgetExportInfo.WidgetName + "_uninstall"
                };
            }

        }

        /// <summary>
        /// Reverses each sub-change group of a partial layout update, using the same grouping by
        /// artifact type and operation as the install path.
        /// </summary>
        IEnumerable<LayoutChangeData> PrepareUninstallDataForLayoutUpdate(WidgetExportInfo widgetExportInfo)
        {
            foreach (var grouping in _change.SubChange?.GroupBy(g => new
            {
                g.AffectedArtifactType,
                g.Operation
            }))
            {
                switch (grouping.Key.AffectedArtifactType)
                {
                    case ConfigurationProjectChangeAffectedArtifactType.Properties:
                        // The uninstall properties record is emitted only when it exists and holds
                        // at least one nested change. The null-conditional chain treats a null
                        // record or null Changes as none.
                        var propertiesChange = _layoutExporter.GenerateUpdatePropertiesUninstallScript(_change, grouping.ToArray());

                        var changes = propertiesChange?.Changes?.Count;
                        if (changes != null && changes.Value > 0)
                        {
                            propertiesChange.ScriptName = _change.SchemaName + "_" + widgetExportInfo.WidgetName +
                                            "_uninstall";
                            yield return propertiesChange;
                        }


                        break;
                    case ConfigurationProjectChangeAffectedArtifactType.View:
                        // Uses the same view filter as the install path, so the views undone here
                        // are the views that were exported there.
                        var layoutViewObjects = grouping.Where(e =>
                                grouping.Key.Operation == ConfigurationProjectChangeOperation.Delete ||
                                _layoutHelper.WidgetViewCanBeExported(_layoutHelper
                                    .GetTemplateViewInfo(e.Id).view, _change.SchemaName))
                            .Select(g => (id: g.Id,
                                schemaName: LayoutObjectHelper.PdrContentWidgetTemplateViewType)).ToArray();
                        if (layoutViewObjects.Length > 0)
                        {
                            switch (grouping.Key.Operation)
                            {
                                case ConfigurationProjectChangeOperation.Create:
                                    // Undoing a view creation deletes only the views that the
                                    // widget info permits deleting. The record is skipped when
                                    // none remain.
                                    var filteredViewObjects = layoutViewObjects.Where(v =>
                                        widgetExportInfo.AllowedToDeleteView(v.id)).Select(o => new EntityObject()
                                        {
                                            TypeName = o.schemaName,
                                            ObjectId = o.id
                                        }).ToArray();
                                    if (filteredViewObjects.Length > 0)
                                    {
                                        yield return new LayoutChangeDataDeleteObjects
                                        {
                                            ObjectsToDelete = filteredViewObjects,
                                            ScriptName = LayoutObjectHelper.PdrContentWidgetTemplateViewType + "_" + widgetExportInfo.WidgetName +
                                                         "_uninstall"
                                        };
                                    }

                                    break;
                                case ConfigurationProjectChangeOperation.Update:
                                    // Undoing a view update emits a record only when it holds at
                                    // least one change. If the record or its Changes is null, the
                                    // lifted comparison is false.
                                    var viewUpdateResult = _layoutExporter.GenerateUpdateChangeForViewUninstall(layoutViewObjects.Select(o => o.id)
                                        .ToArray());

                                    if (viewUpdateResult?.Changes?.Count > 0)
                                    {
                                        
                                        viewUpdateResult.ScriptName = LayoutObjectHelper.PdrContentWidgetTemplateViewType + "_" + widgetExportInfo.WidgetName +
                                                                      "_uninstall";
                                        
                                        yield return viewUpdateResult;
                                    }

                                    break;
                                // Undoing a view deletion produces no record.
                                case ConfigurationProjectChangeOperation.Delete:
                                    break;
                                default:
                                    throw new NotSupportedException($"Unsupported operation {grouping.Key.Operation}");
                            }


                        }

                        break;

                    case ConfigurationProjectChangeAffectedArtifactType.Localization:
                        switch (grouping.Key.Operation)
                        {
                            // Localization updates and deletions produce no uninstall record.
                            case ConfigurationProjectChangeOperation.Update:
                            case ConfigurationProjectChangeOperation.Delete:
                                break;
                            case ConfigurationProjectChangeOperation.Create:
                                // Strings that were created are deleted, except protected ones.
                                // The record is still yielded when every string is protected, in
                                // which case it carries an empty fragment array.
                                yield return new LayoutChangeDataDeleteFragments()
                                {
                                    FragmentToDelete = grouping.Where(g => ProtectedObjectsChecker.IsProtected(g.Id) == false).Select(g => new EntityFragment()
                                    {
                                        EntityType = LayoutObjectHelper.PdrLocalizationStringClass,
                                        Id = g.Id

                                    }).ToArray(),
                                    ScriptName = LayoutObjectHelper.PdrLocalizationStringClass + "_uninstall"
                                };
                                break;
                            default:
                                throw new NotSupportedException($"Unsupported operation {grouping.Key.Operation}");
                        }

                        break;

                    // These artifact types produce no uninstall records. Unlike the install path,
                    // this includes Audience.
                    case ConfigurationProjectChangeAffectedArtifactType.Customization:
                    case ConfigurationProjectChangeAffectedArtifactType.Audience:
                    case ConfigurationProjectChangeAffectedArtifactType.Calendar:
                    case ConfigurationProjectChangeAffectedArtifactType.Theme:
                        break;
                }
            }
          
        }
    }
}
