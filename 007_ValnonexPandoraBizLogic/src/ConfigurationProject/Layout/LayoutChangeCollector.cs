/*
 * Turns one recorded change to a layout-related object into configuration-project change entries,
 * each filed under the base layout object the change belongs to. A caller sets the change with
 * AddChangeProperties and the fragment and relation changes with AddFragmentChanges and
 * AddRelationChanges, then calls Collect and reads the entries through GetChanges. These methods
 * share the collector's fields, so one instance describes one change at a time. Collect resolves a
 * template or template view to its owning layout type through the repository and emits Create or
 * Delete entries for the object itself. For updates it builds separate Update entries for
 * properties, audience and localization, and a template view change becomes a single view
 * sub-change.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Common;
using Valnonex.Contracts.Common;
using Valnonex.Pandora.BizLogic.ConfigurationProject.Layout.Exporter;
using Valnonex.Pandora.BizLogic.ConfigurationProject.Validation;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Contracts.ConfigurationProject.Layout;
using Valnonex.Pandora.Contracts.Generic;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Pandora.Persistence.Contracts.ConfigurationProject;
using Valnonex.Persistence.Contracts;
using Valnonex.Resources;
using talnerex.SPS.DataLayer.Schema.Internal;
using ConfigurationProjectChange = Valnonex.Pandora.BizLogic.ConfigurationProject.Layout.Exporter.ConfigurationProjectLayoutChange;
using ConfigurationProjectContracts = Valnonex.Pandora.Contracts.ConfigurationProject;
using ChangeAffectedArtifactType = Valnonex.Pandora.Contracts.ConfigurationProject.ConfigurationProjectChangeAffectedArtifactType;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Layout
{
    public class LayoutChangeCollector: IUpdateChangeCollector
    {
        /// <summary>
        /// Resolves a template or template view id to the layout type and id that own it; only the
        /// GetBaseObject helpers use it.
        /// </summary>
        private readonly IConfigurationProjectRepository _configurationProjectRepository;
        private readonly ISchemaService _schemaService;
        private readonly IDbProvider _dbProvider;
        private readonly IObjectService _objectService;
        /// <summary>
        /// CIs whose changes are reported against the changed object itself with the change id;
        /// GetBaseObject treats every other handled CI as a template or template view.
        /// </summary>
        private readonly List<string> _layoutBaseCis =  new List<string>()
        { 
            "PDRContentWidgetTypeBase",
            "PDRContentWidgetTypeDialog",
            "PDRContentWidgetTypeEmail",
            "PDRContentWidgetTypeLandingPage",
            "PDRContentWidgetTypeList",
            "PDRContentWidgetTypeObjectDetails",
            "PDRContentWidgetTypeWizard",
            "PDRContentWidgetTypeWidget",
            "PDRControlDescriptorType"
        };

        /// <summary>
        /// Both names are compared case-insensitively against _schemaName in Collect, the creation
        /// checks and GetBaseObject.
        /// </summary>
        private const string TemplateType = "PDRContentWidgetTemplateType";
        private const string TemplateViewType = "PDRContentWidgetTemplateViewType";

        /// <summary>
        /// State of the current change, written by AddChangeProperties and read by Collect and its
        /// helpers. Until it is set, _schemaName is null, CanHandledChange returns false and
        /// Collect ends with no entries.
        /// </summary>
        private string _schemaName;
        private ConfigurationProjectChangeOperation _changeType;
        /// <summary>
        /// Helpers read _oldObjectRecord for fragments whose change type is Delete and this record
        /// otherwise, so both may be needed for one update.
        /// </summary>
        private DbRecord _changedObjectRecord;
        private DbRecord _oldObjectRecord;
        private Guid _changeId;
        /// <summary>
        /// Replaced as a whole by AddRelationChanges; matched by RelationName in the property and
        /// audience collectors.
        /// </summary>
        private readonly List<(Guid SourceRecordId, Guid RelatedRecordId, Guid RelationFragmentId, int ChangeType, string RelationName)> _relationChanges = new List<(Guid, Guid, Guid, int, string)>();
        /// <summary>
        /// Replaced as a whole by AddFragmentChanges; each helper filters it by FragmentCi or by
        /// change type 1.
        /// </summary>
        private readonly List<(Guid SourceRecordId, List<string> ChangedAttributes, int ChangeType, string FragmentCi, Guid? FragmentId, int? FragmentVersion, string SchemaName)> _fragmentChanges = new List<(Guid, List<string>, int, string, Guid?, int?, string)>();
        /// <summary>
        /// Filled by Collect and handed out as-is by GetChanges.
        /// </summary>
        private readonly List<ConfigurationProjectChangeBase> _result = new List<ConfigurationProjectChangeBase>();

        public LayoutChangeCollector(IConfigurationProjectRepository repository, ISchemaService schemaService, IDbProvider dbProvider, IObjectService objectService)
        {
            _configurationProjectRepository = repository;
            _schemaService = schemaService;
            _dbProvider = dbProvider;
            _objectService = objectService;
        }

        /// <summary>
        /// Overwrites the previous change's state but leaves the fragment and relation lists alone,
        /// so those must be set again for each change before Collect runs.
        /// </summary>
        public void AddChangeProperties(string schemaName, ConfigurationProjectChangeOperation changeType, DbRecord changedObjectRecord, DbRecord oldObjectRecord, Guid changeId)
        {
            _schemaName = schemaName;
            _changeType = changeType;
            _changedObjectRecord = changedObjectRecord;
            _oldObjectRecord = oldObjectRecord;
            _changeId = changeId;
        }

        /// <summary>
        /// The base layout CIs plus the template and template view types; only changes to one of
        /// these are handled at all.
        /// </summary>
        private static readonly List<string> LayoutRelatedCis = new List<string>()
        {
            "PDRContentWidgetTypeBase",
            "PDRContentWidgetTypeDialog",
            "PDRContentWidgetTypeEmail",
            "PDRContentWidgetTypeLandingPage",
            "PDRContentWidgetTypeList",
            "PDRContentWidgetTypeObjectDetails",
            "PDRContentWidgetTypeWizard",
            "PDRContentWidgetTypeWidget",
            "PDRControlDescriptorType",
            "PDRContentWidgetTemplateType",
            "PDRContentWidgetTemplateViewType",
        };

        /// <summary>
        /// Case-insensitive match, so "pdrcontentwidgettypelist" is handled; a null name matches
        /// nothing because string.Equals with a null argument returns false.
        /// </summary>
        public bool CanHandledChange(string schemaName)
        {
            return LayoutRelatedCis.Exists(s => s.Equals(schemaName, StringComparison.InvariantCultureIgnoreCase));
        }

        public int Priority => 1;

        // The observer passes the changes under the interface's element names; they are the same
        // values in the same order.
        void IUpdateChangeCollector.AddFragmentChanges(IEnumerable<(Guid Id, List<string> Attributes, int ChangeType, string SchemaName, Guid? Owner, int? Lcid, string DisplayExpression)> fragmentChanges) => AddFragmentChanges(fragmentChanges);

        /// <summary>
        /// Elements convert by position: the interface's Id, InnerAttribute, OuterAttribute,
        /// ChangeType and SchemaName arrive as SourceRecordId, RelatedRecordId, RelationFragmentId,
        /// ChangeType and RelationName, so SchemaName is what the relation-name checks compare.
        /// </summary>
        void IUpdateChangeCollector.AddRelationChanges(IEnumerable<(Guid Id, Guid InnerAttribute, Guid OuterAttribute, int ChangeType, string SchemaName)> relationChanges) => AddRelationChanges(relationChanges);

        /// <summary>
        /// Replaces rather than appends, so only the latest batch takes part in Collect; a null
        /// argument makes AddRange throw.
        /// </summary>
        public void AddFragmentChanges(IEnumerable<(Guid SourceRecordId, List<string> ChangedAttributes, int ChangeType, string FragmentCi, Guid? FragmentId, int? FragmentVersion, string SchemaName)> fragmentChanges)
        {
            _fragmentChanges.Clear();
            _fragmentChanges.AddRange(fragmentChanges);
        }

        public void AddRelationChanges(IEnumerable<(Guid SourceRecordId, Guid RelatedRecordId, Guid RelationFragmentId, int ChangeType, string RelationName)> relationChanges)
        {
            _relationChanges.Clear();
            _relationChanges.AddRange(relationChanges);
        }

        /// <summary>
        /// Returns the same list instance, so a later Collect clears and refills what an earlier
        /// caller still holds.
        /// </summary>
        public IList<ConfigurationProjectChangeBase> GetChanges()
        {
            return _result;
        }

        public void Collect(ConfigurationProjectContracts.ConfigurationProject project = null)
        {
            // Cleared first so that an early return leaves no entries from the previous change.
            _result.Clear();

            // Creating a template yields no entries at all; the short-circuit keeps
            // IsTemplateCreation from reading a null _schemaName.
            if (!CanHandledChange(_schemaName) || IsTemplateCreation)
            {
                return;
            }

            // A null CI comes back when a created template view carries no template reference, and
            // then nothing is reported.
            var (baseCi, id) = GetBaseObject();
            if (baseCi == null)
            {
                return;
            }

            // A created template view gets no Create entry here; it is reported below as a view
            // sub-change with operation Create instead.
            if (_changeType == ConfigurationProjectChangeOperation.Create && !IsTemplateViewCreation)
            {
                _result.Add(new ConfigurationProjectChange
                {
                    SchemaName = baseCi,
                    ObjectId = id,
                    ObjectIds = id.ToString(),
                    Operation = ConfigurationProjectChangeOperation.Create
                });
            }

            // Template and template view deletes get no Delete entry: a view delete is reported as
            // a view sub-change, and a template delete ends with no entry because it is neither a
            // view nor an Update.
            if (_changeType == ConfigurationProjectChangeOperation.Delete
                && !_schemaName.Equals(TemplateViewType, StringComparison.InvariantCultureIgnoreCase)
                && !_schemaName.Equals(TemplateType, StringComparison.InvariantCultureIgnoreCase))
            {
                // The display name is requested for the changed object's own CI and change id, not
                // for the base object.
                var objectNames = _objectService.GetObjectsDisplayStrings(
                    new[] { new ObjectDescriptor { EntityType = _schemaName, ObjectId = _changeId } });
                // If no display string comes back, objectName keeps its default and the entry is
                // still added.
                objectNames.TryGetValue(_changeId, out var objectName);
                _result.Add(new ConfigurationProjectChange
                {
                    SchemaName = baseCi,
                    ObjectId = id,
                    Operation = ConfigurationProjectChangeOperation.Delete,
                    ObjectName = objectName
                });
            }
            // Template views take this path for every operation; the other CIs only reach the
            // detail collectors on Update.
            if (_schemaName.Equals(TemplateViewType, StringComparison.InvariantCultureIgnoreCase))
            {
                CollectTemplateViewChanges(baseCi, id);
            }
            else if (_changeType == ConfigurationProjectChangeOperation.Update)
            {
                // Each collector adds at most one Update entry, so one update can yield up to
                // three entries for the same base object.
                CollectPropertyChanges(baseCi, id);
                CollectAudienceChanges(baseCi, id);
                CollectLocalizationChanges(baseCi, id);
            }
        }

        /// <summary>
        /// Reads the Value of one localization string row by id; returns null unless exactly one
        /// row matches, which the caller then skips as blank.
        /// </summary>
        private string GetLocalizationStringValue(Guid id)
        {
            var values = _dbProvider.GetData(LayoutObjectHelper.PdrLocalizationStringClass, "Value", $"ID='{id}'",
                rows => ConvertHelper.ParseString(rows["Value"], string.Empty));
            return values.Length == 1 ? values[0] : null;
        }

        /// <summary>
        /// Gets the localization string CI value and owner.
        /// </summary>
        /// <param name="id">The row identifier.</param>
        /// <returns>The CI value and owner.</returns>
        private (string Value, Guid Owner) GetLocalizationStringCiValue(Guid id)
        {
            // Reads Value and Owner of one translation row; zero or several matches give (null,
            // Guid.Empty), which the caller skips.
            var values = _dbProvider.GetData(LayoutObjectHelper.PdrLocalizationStringCiClass, "Value, Owner",
                $"ID='{id}'", 
                rows => (ConvertHelper.ParseString(rows["Value"], string.Empty), (Guid)rows["Owner"]));
            return values.Length == 1 ? values[0] : (null, Guid.Empty);
        }

        /// <summary>
        /// Gathers localization sub-changes in two passes, base strings then translations, and
        /// reports them together as one Update entry only if either pass found a non-blank value.
        /// </summary>
        private void CollectLocalizationChanges(string schemaName, Guid id)
        {
            var changes = new List<(string LocalizationString, Guid ChangeId, ConfigurationProjectChangeOperation ChangeType)>();
            foreach (var fragmentChange in _fragmentChanges.Where(c =>
                c.FragmentCi.Equals("PDRLocalizationStringClass", StringComparison.InvariantCultureIgnoreCase)))
            {
                // For a deleted fragment the value only survives in the old record, so that record
                // is read; otherwise the changed record is.
                var templateCustomRecord = fragmentChange.ChangeType == (int)ConfigurationProjectChangeOperation.Delete
                    ? _oldObjectRecord as ContentWidgetTemplateRecord
                    : _changedObjectRecord as ContentWidgetTemplateRecord;
                string localizationString = null;
                if (templateCustomRecord == null)
                {
                    // Template custom fragment has been deleted, get the value from the database
                    localizationString = GetLocalizationStringValue(fragmentChange.SourceRecordId);
                }
                else
                {
                    // get value from changed or deleted record (old)
                    if (templateCustomRecord.LocalizationStrings.Contains(fragmentChange.SourceRecordId))
                    {
                        // The value is taken from the fragment in the in-memory record; when the
                        // id is absent, localizationString stays null and the change is skipped.
                        var customLocalizationStringFragment = templateCustomRecord.LocalizationStrings[fragmentChange.SourceRecordId];
                        localizationString = customLocalizationStringFragment.Value;
                    }
                }

                // Blank or missing values add nothing, so a change whose text cannot be found is
                // dropped silently.
                if (string.IsNullOrWhiteSpace(localizationString))
                {
                    continue;
                }

                // The sub-change keeps the fragment's own operation, cast from its integer change
                // type.
                changes.Add((localizationString, fragmentChange.SourceRecordId, (ConfigurationProjectChangeOperation)fragmentChange.ChangeType));
            }

            // Translation pass: each hit needs both a text and a non-empty owner, which is used as
            // the language code.
            foreach (var fragmentChange in _fragmentChanges.Where(c =>
                c.FragmentCi.Equals("PDRLocalizationStringClass-CI", StringComparison.InvariantCultureIgnoreCase)))
            {
                var templateCustomRecord = fragmentChange.ChangeType == (int)ConfigurationProjectChangeOperation.Delete
                    ? _oldObjectRecord as ContentWidgetTemplateRecord
                    : _changedObjectRecord as ContentWidgetTemplateRecord;
                string localizationString = null;
                var localizationStringsLanguageCode = Guid.Empty;
                if (templateCustomRecord == null)
                {
                    // Template custom fragment has been deleted, get the value from the database
                    var (ciValue, ciOwner) = GetLocalizationStringCiValue(fragmentChange.SourceRecordId);
                    localizationString = ciValue;
                    localizationStringsLanguageCode = ciOwner;
                }
                else
                {
                    // get value from changed or deleted record (old)
                    if (templateCustomRecord.LocalizationStringTranslations.Rows.Contains(fragmentChange.SourceRecordId))
                    {
                        // Rows.Contains and Rows.Find both look up by the table's primary key, and
                        // Contains guards Find so a missing row leaves both values unset.
                        var row = templateCustomRecord.LocalizationStringTranslations.Rows.Find(fragmentChange.SourceRecordId);
                        localizationString = row["Value"] as string;
                        localizationStringsLanguageCode = (Guid)row["Owner"];
                    }
                }

                // A translation without an owner is skipped even when it has text.
                if (string.IsNullOrWhiteSpace(localizationString) || localizationStringsLanguageCode == Guid.Empty)
                {
                    continue;
                }

                // Unlike the first pass, the sub-change id here is the owner rather than the row
                // id, and the operation is always Update.
                changes.Add((localizationString, localizationStringsLanguageCode, ConfigurationProjectChangeOperation.Update));
            }

            if (changes.Any())
            {
                var change = new ConfigurationProjectChange
                {
                    SchemaName = schemaName,
                    ObjectId = id,
                    Operation = ConfigurationProjectChangeOperation.Update
                };

                // Every collected string becomes one Localization sub-change under a single Update
                // entry for the base object.
                change.AddSubChanges(changes.Select(a => new ConfigurationProjectLocalizationChangeDetails
                {
                    AffectedArtifactType = ChangeAffectedArtifactType.Localization,
                    ObjectId = a.ChangeId,
                    Data = a.LocalizationString,
                    Operation = a.ChangeType
                }));
                _result.Add(change);
            }
        }

        /// <summary>
        /// Collects changed property names and attribute ids from attribute edits, template custom
        /// diffs and two known relations, then reports them as one Update entry.
        /// </summary>
        private void CollectPropertyChanges(string schemaName, Guid id)
        {
            var changes = new List<(string Name, Guid ObjectId)>();

            var layoutSchemaHelper = new LayoutSchemaHelper(_schemaService);
            // Allowed properties come from the changed CI in _schemaName, not from the base CI
            // passed in; for a template update that is the template type's property list.
            var allowedAttributes = layoutSchemaHelper.GetProperties(_schemaName);

            // Only fragment changes of type 1 that name at least one attribute are examined here.
            foreach (var fragmentChange in _fragmentChanges.Where(c =>c.ChangeType == 1 && c.ChangedAttributes.Any()))
            {
                // Each attribute name is resolved in the fragment's own data definition, then kept
                // only if its id is among the allowed properties.
                var dd = _schemaService.GetDataDefinitionByName(fragmentChange.FragmentCi);
                changes.AddRange(
                    fragmentChange.ChangedAttributes.Select(fragmentChangeAttribute => dd.AttributeTable[fragmentChangeAttribute])
                        .Where(schemaAttribute => allowedAttributes.Any(a => a.Id == schemaAttribute.ID))
                        .Select(schemaAttribute => (schemaAttribute.Name, schemaAttribute.ID)));
            }

            foreach (var fragmentChange in _fragmentChanges.Where(c =>
                c.FragmentCi.Equals("PDRContentWidgetTemplateCustom", StringComparison.InvariantCultureIgnoreCase)))
            {
                // Skipped when the record is not a template record, as with base layout types.
                var contentWidgetTemplateRecord = fragmentChange.ChangeType == (int)ConfigurationProjectChangeOperation.Delete
                    ? _oldObjectRecord as ContentWidgetTemplateRecord
                    : _changedObjectRecord as ContentWidgetTemplateRecord;
                if (contentWidgetTemplateRecord == null)
                {
                    continue;
                }

                // The custom fragment is looked up by the change's source id in the chosen record.
                var templateCustomFragment = contentWidgetTemplateRecord.TemplateCustoms[fragmentChange.SourceRecordId];
                // A non-empty diff means that property changed, and it is reported under a fixed
                // name and attribute id.
                if (!string.IsNullOrEmpty(templateCustomFragment.DataModelExtentionDiff))
                {
                    changes.Add((LayoutObjectHelper.PdrContentWidgetTemplateClassBaseDataModelExtention,
                        new Guid("220B9D11-1C62-E511-6082-F079595B3EC7")));
                }

                if (!string.IsNullOrEmpty(templateCustomFragment.NonVisualControlsDiff))
                {
                    changes.Add((LayoutObjectHelper.PdrContentWidgetTemplateClassBaseNonVisualControls,
                        new Guid("9EB45B8B-D5B9-E511-8582-F079595B457A")));
                }
            }

            // Each matching relation change adds its own entry, so two changes on the application
            // relation give two "Applications" sub-changes.
            foreach (var relationChange in _relationChanges)
            {
                var relationName = relationChange.RelationName;
                if (relationName.Equals("SchemaRelation-PDRContentWidgetClassBase2PDRApplicationClassBase", StringComparison.InvariantCultureIgnoreCase))
                {
                    changes.Add(("Applications", _schemaService.GetDataDefinitionByName(LayoutObjectHelper.PdrContentWidgetClassBase).AttributeTable["Applications"].ID));
                }

                if (relationName.Equals("SchemaRelation-PDRControlDescriptorClassBase2PDRControlDescriptorClassBase", StringComparison.InvariantCultureIgnoreCase))
                {
                    changes.Add(("InheritControls", _schemaService.GetDataDefinitionByName("PDRControlDescriptorClassBase").AttributeTable["InheritControls"].ID));
                }
            }

            if (changes.Any())
            {
                var change = new ConfigurationProjectChange
                {
                    SchemaName = schemaName,
                    ObjectId = id,
                    Operation = ConfigurationProjectChangeOperation.Update
                };

                // Every property sub-change is reported as Update, whatever the fragment or
                // relation change type was.
                change.AddSubChanges(changes.Select(a => new ConfigurationProjectLayoutViewChangeDetails
                {
                    AffectedArtifactType = ChangeAffectedArtifactType.Properties,
                    ObjectId = a.ObjectId,
                    Data = a.Name,
                    Operation = ConfigurationProjectChangeOperation.Update,
                }));

                _result.Add(change);
            }
        }

        /// <summary>
        /// Reports at most one Audience sub-change when any changed attribute is an audience
        /// property or any changed relation is an audience relation.
        /// </summary>
        private void CollectAudienceChanges(string schemaName, Guid id)
        {
            var layoutSchemaHelper = new LayoutSchemaHelper(_schemaService);
            var allowedAttributes = layoutSchemaHelper.GetAudienceClassProperties(false);
            var audienceRelations = layoutSchemaHelper.GeAudienceClassRelationNames();
            bool audienceChanged = false;
            bool audienceRelationsChanged = false;

            // Uses the same type-1 filter and attribute lookup as CollectPropertyChanges, but
            // stops at the first allowed attribute because only a yes or no is needed.
            foreach (var fragmentChange in _fragmentChanges.Where(c => c.ChangeType == 1 && c.ChangedAttributes.Any()))
            {
                var dd = _schemaService.GetDataDefinitionByName(fragmentChange.FragmentCi);
                if (fragmentChange.ChangedAttributes.Select(fragmentChangeAttribute => dd.AttributeTable[fragmentChangeAttribute])
                    .Where(schemaAttribute => allowedAttributes.Any(a => a.Id == schemaAttribute.ID))
                    .Select(schemaAttribute => (schemaAttribute.Name, schemaAttribute.ID)).Any())
                {
                    audienceChanged = true;
                    break;
                }
            }
            
            foreach (var relationChange in _relationChanges)
            {
                var relationName = relationChange.RelationName;
                // Compared as given against the helper's relation names, unlike the
                // case-insensitive CI checks elsewhere.
                if (audienceRelations.Contains(relationName))
                {
                    audienceRelationsChanged = true;
                    break;
                }
            }

            if (audienceChanged || audienceRelationsChanged)
            {
                var change = new ConfigurationProjectChange
                {
                    SchemaName = schemaName,
                    ObjectId = id,
                    Operation = ConfigurationProjectChangeOperation.Update
                };

                // The sub-change has no object id; its text is the localized "Audience" resource
                // string.
                change.AddSubChange(new ConfigurationProjectAudienceChangeDetails
                {
                    AffectedArtifactType = ChangeAffectedArtifactType.Audience,
                    Operation = ConfigurationProjectChangeOperation.Update,
                    Data = GRM.GetString(typeof(ConfigurationProjectValidation), "Audience"),
                });
                _result.Add(change);
            }
        }

        /// <summary>
        /// Reports a template view change as one View sub-change, named by the view title, under an
        /// Update entry for the base object.
        /// </summary>
        private void CollectTemplateViewChanges(string schemaName, Guid id)
        {
            var change = new ConfigurationProjectChange
            {
                SchemaName = schemaName,
                ObjectId = id,
                Operation = ConfigurationProjectChangeOperation.Update
            };
            // The changed record is preferred; when it is not a template view record, as for a
            // delete, the old record is used.
            var contentWidgetTemplateViewRecord = _changedObjectRecord as ContentWidgetTemplateViewRecord ??
                                                  _oldObjectRecord as ContentWidgetTemplateViewRecord;
            var viewTitle = contentWidgetTemplateViewRecord?.View.Title;
            // Without a title nothing is added and the prepared entry is discarded.
            if (viewTitle == null)
            {
                return;
            }

            change.AddSubChange(
                new ConfigurationProjectLayoutViewChangeDetails
                {
                    AffectedArtifactType = ChangeAffectedArtifactType.View,
                    Data = viewTitle,
                    ObjectId = _changeId,
                    Operation =
                        _changeType switch
                        {
                            ConfigurationProjectChangeOperation.Create => ConfigurationProjectChangeOperation.Create,
                            ConfigurationProjectChangeOperation.Update => ConfigurationProjectChangeOperation.Update,
                            ConfigurationProjectChangeOperation.Delete => ConfigurationProjectChangeOperation.Delete,
                            _ => throw new ArgumentOutOfRangeException()
                        }
                });

            _result.Add(change);
        }

        /// <summary>
        /// Both checks are true only for creation, and compare the CI case-insensitively.
        /// </summary>
        private bool IsTemplateCreation => _changeType == ConfigurationProjectChangeOperation.Create && _schemaName.Equals(TemplateType, StringComparison.InvariantCultureIgnoreCase);
        private bool IsTemplateViewCreation => _changeType == ConfigurationProjectChangeOperation.Create && _schemaName.Equals(TemplateViewType, StringComparison.InvariantCultureIgnoreCase);

        /// <summary>
        /// Base layout types map to themselves with the change id; a template resolves through the
        /// repository by its id, and anything else is treated as a template view. The first list is
        /// matched case-insensitively, as is the template check earlier in Collect.
        /// </summary>
        private (string BaseCi, Guid Id) GetBaseObject() =>
            _layoutBaseCis.Any(s => s.Equals(_schemaName, StringComparison.InvariantCultureIgnoreCase))
                ? (_schemaName, _changeId)
                : _schemaName.Equals(TemplateType, StringComparison.InvariantCultureIgnoreCase) ? GetBaseObjectFromTemplateType() : GetBaseObjectFromTemplateViewType();

        /// <summary>
        /// Finds the layout type owning a template view: on creation through the template fragment
        /// id held in the new record, otherwise through the repository by the view's change id.
        /// </summary>
        private (string BaseCi, Guid Id) GetBaseObjectFromTemplateViewType()
        {
             if (_changeType == ConfigurationProjectChangeOperation.Create)
            {
                var contentWidgetTemplateViewRecord = _changedObjectRecord as ContentWidgetTemplateViewRecord;
                // No view record, or a view with no template, gives a null CI, which makes Collect
                // return without entries.
                if (contentWidgetTemplateViewRecord == null || !contentWidgetTemplateViewRecord.View.Template.HasValue)
                {
                    return (null, Guid.Empty);
                }

                return _configurationProjectRepository.GetLayoutTypeFromTemplateFragmentId(contentWidgetTemplateViewRecord.View.Template.Value);
            }
            return _configurationProjectRepository.GetLayoutTypeFromTemplateView(_changeId);
        }

        /// <summary>
        /// Asks the repository for the layout type and id behind the template with the change id.
        /// </summary>
        private (string BaseCi, Guid Id) GetBaseObjectFromTemplateType()
        {
            return _configurationProjectRepository.GetLayoutTypeFromTemplate(_changeId);
        }
    }
}
