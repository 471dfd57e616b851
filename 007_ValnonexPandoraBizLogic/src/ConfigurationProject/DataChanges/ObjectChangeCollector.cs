/*
 * Turns one recorded change of a configuration object into export change entries for a
 * configuration project. A caller loads state through AddChangeProperties, AddFragmentChanges and
 * AddRelationChanges, then calls Collect and reads the entries from GetChanges. Collect only reads
 * the state those calls left in the instance fields. A create or delete becomes a single object
 * entry. An update is rebuilt from fragment and relation rows into update entries whose sub
 * changes group the modified attributes and fragment ids, and excluded or non-exportable schemas
 * yield nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Contracts.Common;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Contracts.Generic;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.DataChanges
{
    /// <summary>
    /// Collects object changes for configuration project (create, update, delete).
    /// Extracts modified attributes from fragment changes and relation changes for comprehensive change tracking.
    /// </summary>
    /// <remarks>
    /// This collector processes three types of changes:
    /// 1. Creates: The created object is added as a new object change
    /// 2. Updates: Modified attributes in fragments and relations are grouped and added as detailed updates
    /// 3. Deletes: Standalone deletions are tracked to prevent duplicates
    /// </remarks>
    public class ObjectChangeCollector : IUpdateChangeCollector
    {
        /// <summary>
        /// These five fields hold the change Collect works on. AddChangeProperties sets them and
        /// they stay until the next call, so a collector reused without a new call repeats the
        /// previous object's change.
        /// </summary>
        private string _schemaName;
        private ConfigurationProjectChangeOperation _changeType;
        private DbRecord _changedObjectRecord;
        private DbRecord _oldObjectRecord;
        private Guid _changeId;
        /// <summary>
        /// Replaced wholesale by each AddFragmentChanges or AddRelationChanges call, so rows from
        /// an earlier object never mix with the current one.
        /// </summary>
        private List<FragmentChange> _fragmentChanges = new List<FragmentChange>();
        private List<RelationChange> _relationChanges = new List<RelationChange>();
        /// <summary>
        /// A single list instance that is cleared at the start of every Collect, not reallocated.
        /// </summary>
        private readonly List<ConfigurationProjectChangeBase> _result = new List<ConfigurationProjectChangeBase>();
        /// <summary>
        /// Matched case-insensitively, so any casing of this schema name is skipped both by
        /// CanHandledChange and by Collect.
        /// </summary>
        private static readonly HashSet<string> ExcludedTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "PLSLWorkflowProcessInstanceType"
        };

        private readonly IObjectService _objectService;
        private readonly ISchemaService _schemaService;

        /// <summary>
        /// Static, so it is shared by every collector instance and remembers the last object id
        /// whose delete was recorded.
        /// </summary>
        private static Guid _lastDeletedObject;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectChangeCollector"/> class.
        /// </summary>
        /// <param name="objectService">The object service for retrieving object display strings.</param>
        /// <param name="schemaService">The schema service for querying schema metadata.</param>
        public ObjectChangeCollector(IObjectService objectService, ISchemaService schemaService)
        {
            _objectService = objectService;
            _schemaService = schemaService;
        }

        /// <summary>
        /// Clears the previous rows before adding, so only the latest batch counts. The integer
        /// change type is cast straight to the enum with no range check.
        /// </summary>
        public void AddFragmentChanges(IEnumerable<(Guid Id, List<string> Attributes, int ChangeType, string SchemaName, Guid? Owner, int? Lcid, string DisplayExpression)> fragmentChanges)
        {
            _fragmentChanges.Clear();
            _fragmentChanges.AddRange(fragmentChanges.Select(c => new FragmentChange
            {
                Id = c.Id,
                Attributes = c.Attributes,
                ChangeType = (ConfigurationProjectChangeOperation)c.ChangeType,
                SchemaName = c.SchemaName,
                Owner = c.Owner,
                Lcid = c.Lcid,
                DisplayExpression = c.DisplayExpression
            }));
        }

        /// <summary>
        /// Clears the previous rows before adding. The change type stays an integer here and is
        /// cast to the enum only when CollectRelationChanges groups the rows.
        /// </summary>
        public void AddRelationChanges(IEnumerable<(Guid Id, Guid InnerAttribute, Guid OuterAttribute, int ChangeType, string SchemaName)> relationChanges)
        {
            _relationChanges.Clear();
            _relationChanges.AddRange(relationChanges.Select(c => new RelationChange
            {
                Id = c.Id,
                InnerAttribute = c.InnerAttribute,
                OuterAttribute = c.OuterAttribute,
                ChangeType = c.ChangeType,
                SchemaName = c.SchemaName
            }));
        }

        /// <summary>
        /// Only stores the values. Nothing is computed until Collect runs, so this must be called
        /// before Collect for each change.
        /// </summary>
        public void AddChangeProperties(
            string schemaName,
            ConfigurationProjectChangeOperation changeType,
            DbRecord changedObjectRecord,
            DbRecord oldObjectRecord,
            Guid changeId)
        {
            _schemaName = schemaName;
            _changeType = changeType;
            _changeId = changeId;
            _changedObjectRecord = changedObjectRecord;
            _oldObjectRecord = oldObjectRecord;
        }

        public bool CanHandledChange(string schemaName)
        {
            return !ExcludedTypes.Contains(schemaName);
        }
        public int Priority => 100;

        /// <summary>
        /// Returns the live list rather than a copy, so a later Collect empties a list that a
        /// caller still holds.
        /// </summary>
        public IList<ConfigurationProjectChangeBase> GetChanges() => _result;

        public void Collect(Contracts.ConfigurationProject.ConfigurationProject project = null)
        {
            // Cleared first so every early return below leaves an empty result instead of the
            // previous object's entries.
            _result.Clear();
            if (string.IsNullOrWhiteSpace(_schemaName) || ExcludedTypes.Contains(_schemaName))
            {
                return;
            }
            // Check protection level - export only objects whose protection level allows export
            var schema = _schemaService.GetType(_schemaName);
            // Only schemas whose protection level is exactly Exportable produce entries; any other
            // level returns with the result empty.
            if (schema.ProtectionLevel != ProtectionLevel.Exportable)
            {
                return;
            }

            switch (_changeType)
            {
                case ConfigurationProjectChangeOperation.Create:
                    HandleCreate();
                    break;
                case ConfigurationProjectChangeOperation.Update:
                    // Both run for an update and each adds its own entry, so one updated object
                    // can yield two ConfigurationProjectObjectChange items for the same id.
                    CollectPropertyChanges(_schemaName, _changeId);
                    CollectRelationChanges(_schemaName, _changeId);
                    break;
                case ConfigurationProjectChangeOperation.Delete:
                    // Because the field is static, this skips a delete whose id matches the last
                    // delete recorded by any instance. Deleting A, then A again, records A once,
                    // but A, B, A records A twice.
                    if((_lastDeletedObject == _changeId))
                    {
                        return;
                    }
                    HandleDelete();
                    break;
            }
        }
        private void HandleCreate()
        {
            // A create is reported as the whole object with no property detail; the timestamp is
            // local time.
            var objectCreateChange = new ConfigurationProjectObjectChange
            {
                SchemaName = _schemaName,
                ObjectId = _changeId,
                ObjectIds = _changeId.ToString(),
                Operation = ConfigurationProjectChangeOperation.Create,
                Date = DateTime.Now
            };

            // Special case for PDRActionType
            if (_schemaName == "PDRActionType")
            {
                // For this schema only, the create entry also carries a relation-data update sub
                // change naming the applications relation, so that relation is exported with the
                // new object.
                objectCreateChange.AddSubChange(new ConfigurationProjectObjectRelationChangeDetails
                {
                    AffectedArtifactType = ConfigurationProjectChangeAffectedArtifactType.RelationData,
                    Operation = ConfigurationProjectChangeOperation.Update,
                    Data = "PDRActionClassBase.Applications",
                    Date = DateTime.Now
                });
            }

            _result.Add(objectCreateChange);
        }

        private void HandleDelete()
        {
            // When no display string comes back for the id, TryGetValue leaves typeName null and
            // the entry has no ObjectName.
            _objectService.GetObjectsDisplayStrings(new[] { new ObjectDescriptor { EntityType = _schemaName, ObjectId = _changeId } }).TryGetValue(_changeId, out var typeName);

            _result.Add(new ConfigurationProjectObjectChange
            {
                SchemaName = _schemaName,
                ObjectId = _changeId,
                ObjectIds = _changeId.ToString(),
                Operation = ConfigurationProjectChangeOperation.Delete,
                ObjectName = typeName,
                Date = DateTime.Now
            });

            // Recorded only after the entry is added, so the check in Collect suppresses only an
            // immediately repeated delete of this id.
            _lastDeletedObject = _changeId;
        }
        private void CollectPropertyChanges(string schemaName, Guid id)
        {
            var attributes = new List<PropertyChangeAttribute>();
            // Without a configuration item for the schema, no property entry is produced; relation
            // changes are still collected separately.
            var schemaItem = _schemaService.GetConfigurationItemByName(schemaName);
            if (schemaItem == null)
            {
                return;
            }
            var mandatoryDataDefs = schemaItem?.GetMandatoryDataDefinitionIds() ?? Array.Empty<Guid>();
            var hasModifiedFragments = _fragmentChanges.Any(c => c.ChangeType == ConfigurationProjectChangeOperation.Update);
            var objectHasModifiedFragments = mandatoryDataDefs.Count() < schemaItem.GetDataDefinitionIds().Count();
            // Updated fragments contribute one entry per modified attribute. Created or deleted
            // fragments contribute one entry for the whole fragment, and other change types are
            // ignored.
            foreach (var fragmentChange in _fragmentChanges)
            {
                // Extract which attributes were modified in the fragment
                switch (fragmentChange.ChangeType)
                {
                    case ConfigurationProjectChangeOperation.Update:
                        ExtractAttributeChanges(attributes, mandatoryDataDefs, fragmentChange);
                        break;
                    case ConfigurationProjectChangeOperation.Delete:
                    case ConfigurationProjectChangeOperation.Create:
                        ExtractSinglePropertyChange(attributes, fragmentChange.SchemaName, fragmentChange.Id, fragmentChange.ChangeType);
                        break;
                }
            }

            // Distinct relies on PropertyChangeAttribute's value equality, so entries equal in all
            // six properties collapse to one.
            var distinctAttributes = attributes.Distinct().ToArray();
            if (!distinctAttributes.Any())
            {
                return;
            }

            var objectChange = new ConfigurationProjectObjectChange
            {
                SchemaName = schemaName,
                ObjectId = id,
                ObjectIds = id.ToString(),
                Operation = ConfigurationProjectChangeOperation.Update,
                FullExport = false
            };

            // Each attribute either merges into an existing ObjectIds sub change or creates a new
            // sub change. For example, deleted fragments A then B of schema X produce one Delete
            // sub change with DataItems A, B.
            foreach (var attribute in distinctAttributes)
            {
                if (attribute.ChangeType == ConfigurationProjectChangeOperation.Delete || attribute.ChangeType == ConfigurationProjectChangeOperation.Create)
                {
                    // Created and deleted fragments group by schema and operation only, not by
                    // ObjectId, so every fragment of one schema with the same operation shares a
                    // single sub change.
                    var idsSubChange = objectChange.SubChange?.FirstOrDefault(c => c.AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.ObjectIds && c.SchemaName == attribute.SchemaName && c.Operation == attribute.ChangeType);

                    if (idsSubChange != null)
                    {
                        var di = idsSubChange.DataItems;
                        int i = 0;
                        // DataItems is rebuilt as a new array one slot longer, with the existing
                        // ids cast back to Guid and the new id appended last.
                        var tmp = new Guid[1 + di.Length];
                        foreach (var item in di)
                        {
                            var val = (Guid)item;
                            tmp[i] = val;
                            i++;
                        }
                        tmp[i] = attribute.Id;
                        idsSubChange.DataItems = tmp;
                        continue;
                    }

                }
                // When no matching Create or Delete sub change exists yet, control falls through,
                // skips this update-only block, and reaches the creation of a new sub change
                // below.
                if (attribute.IsPartOfFragment && attribute.ChangeType == ConfigurationProjectChangeOperation.Update)
                {
                    // Updated optional fragments also group by data definition id (FragmentId), so
                    // fragments of the same definition share one sub change.
                    var idsSubChange = objectChange.SubChange?.FirstOrDefault(c => c.ObjectId == attribute.FragmentId && c.AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.ObjectIds && c.SchemaName == attribute.SchemaName && c.Operation == attribute.ChangeType);

                    if (idsSubChange != null)
                    {
                        var di = idsSubChange.DataItems;
                        // Every modified attribute of one fragment carries the same fragment id,
                        // so after the first attribute the id is already listed. This check keeps
                        // it from being added once per attribute.
                        if (di.Any(item => (Guid)item == attribute.Id))
                        {
                            continue;
                        }
                        int i = 0;
                        var tmp = new Guid[1 + di.Length];

                        foreach (var item in di)
                        {
                            var val = (Guid)item;
                            tmp[i] = val;
                            i++;
                        }
                        tmp[i] = attribute.Id;
                        idsSubChange.DataItems = tmp;
                        continue;
                    }
                }
                // Fragment entries record the fragment ids under the data definition, with Data
                // set to the schema name. Mandatory attributes record a Property change whose Data
                // is "Schema.Attribute", for example "Person.Name", and which has no data items.
                var propertyChange = new ConfigurationProjectObjectPropertyChangeDetails
                {
                    AffectedArtifactType = attribute.IsPartOfFragment ?
                        ConfigurationProjectChangeAffectedArtifactType.ObjectIds :
                        ConfigurationProjectChangeAffectedArtifactType.Property,
                    SchemaName = attribute.SchemaName,
                    ObjectId = attribute.IsPartOfFragment ? attribute.FragmentId : attribute.Id,
                    Data = attribute.IsPartOfFragment ? attribute.SchemaName ?? string.Empty : attribute.SchemaName + "." + attribute.AttributeName,
                    DataItems = attribute.IsPartOfFragment ? new[] { attribute.Id } : Array.Empty<Guid>(),
                    Operation = attribute.ChangeType,
                    Date = DateTime.Now,
                    FullExport = false
                };

                // Property details take the attribute id as their id, while fragment groupings get
                // a fresh id on each run.
                propertyChange.SetNewID(attribute.IsPartOfFragment ? Guid.NewGuid() : attribute.Id);

                objectChange.AddSubChange(propertyChange);
            }

            _result.Add(objectChange);
        }
        /// <summary>
        /// Extracts modified attribute names from a fragment change.
        /// Only includes attributes that were actually modified in this fragment.
        /// Uses the fragment's Attributes property which contains only modified attribute names.
        /// </summary>
        /// <param name="attributes">The list to add extracted attributes to.</param>
        /// <param name="mandatoryDataDefinitions">The mandatory data definition ids of the object type.</param>
        /// <param name="fragmentChange">The fragment change to extract attributes from.</param>
        private void ExtractAttributeChanges(List<PropertyChangeAttribute> attributes, Guid[] mandatoryDataDefinitions, FragmentChange fragmentChange)
        {
            if (fragmentChange.Attributes == null || !fragmentChange.Attributes.Any())
            {
                return;
            }

            // Unknown data definitions are dropped silently rather than failing the collection.
            var schemaItem = _schemaService.GetDataDefinitionByName(fragmentChange.SchemaName);
            if (schemaItem == null)
            {
                return;
            }

            // Add each modified attribute
            bool isFragmentChange = !mandatoryDataDefinitions.Contains(schemaItem.ID);
            // A fragment whose definition is not mandatory for the object type is treated as an
            // optional fragment. Its entries carry the fragment row id and the definition id.
            // Mandatory data instead uses the schema attribute's own id with an empty FragmentId.
            attributes.AddRange(
                fragmentChange.Attributes
                .Select(attr => new { attr, schemaAttribute = schemaItem.AttributeTable[attr] })
                .Select(a => new PropertyChangeAttribute
                {
                    SchemaName = fragmentChange.SchemaName,
                    AttributeName = a.schemaAttribute.Name,
                    Id = isFragmentChange ? fragmentChange.Id : a.schemaAttribute.ID,
                    IsPartOfFragment = isFragmentChange,
                    FragmentId = isFragmentChange ? schemaItem.ID : Guid.Empty,
                    ChangeType = fragmentChange.ChangeType,
                })
            );
        }

        private void ExtractSinglePropertyChange(List<PropertyChangeAttribute> attributes, string schemaName, Guid attributeId, ConfigurationProjectChangeOperation changeType)
        {
            // A created or deleted fragment is described by its own id as both Id and FragmentId,
            // with no attribute name, so it groups as a fragment id list.
            attributes.Add(new PropertyChangeAttribute { SchemaName = schemaName, AttributeName = string.Empty, Id = attributeId, IsPartOfFragment = true, FragmentId = attributeId, ChangeType = changeType });
        }
        private void CollectRelationChanges(string schemaName, Guid id)
        {
            // Validate relation changes before processing
            var validRelationChanges = _relationChanges
                .Where(c => !string.IsNullOrWhiteSpace(c.SchemaName) &&
                           c.InnerAttribute != Guid.Empty &&
                           c.OuterAttribute != Guid.Empty)
                .ToList();

            // Rows sharing schema, change type and relation id become one group with distinct
            // inner and outer attribute ids. For example, two deleted rows of relation R with
            // outers O1 and O2 give one group with outers O1, O2.
            var groupedRelationChanges = validRelationChanges
                .GroupBy(c => (c.SchemaName, c.ChangeType, c.Id))
                .Select(g => (
                    SchemaName: g.Key.SchemaName,
                    ChangeType: (ConfigurationProjectChangeOperation)g.Key.ChangeType,
                    Id: g.Key.Id,
                    InnerAttributes: g.Select(x => x.InnerAttribute).Distinct().ToArray(),
                    OuterAttributes: g.Select(x => x.OuterAttribute).Distinct().ToArray())
                )
                .ToList();

            if (!groupedRelationChanges.Any())
            {
                return;
            }

            // Build the parent object change for all relation details
            var objectChange = new ConfigurationProjectObjectChange
            {
                SchemaName = schemaName,
                ObjectId = id,
                Operation = ConfigurationProjectChangeOperation.Update
            };

            // Once any valid group exists, the object entry is added at the end even if every
            // group is skipped here, leaving it without sub changes.
            foreach (var change in groupedRelationChanges)
            {
                // Only deleted relation changes are recorded
                if (change.ChangeType != ConfigurationProjectChangeOperation.Delete)
                {
                    continue;
                }
                // Create detail object
                var propertyChange = new ConfigurationProjectObjectPropertyChangeDetails
                {
                    AffectedArtifactType = ConfigurationProjectChangeAffectedArtifactType.Property,
                    ObjectId = id,
                    DataItems = change.OuterAttributes,
                    Data = change.SchemaName ?? string.Empty,
                    Operation = ConfigurationProjectChangeOperation.Update,
                    Date = DateTime.Now
                };
                // Each relation detail gets a new random id, so repeated collection of the same
                // change gives different detail ids.
                propertyChange.SetNewID(Guid.NewGuid());
                objectChange.AddSubChange(propertyChange);
            }
            _result.Add(objectChange);
        }

        #region Helper Classes
        /// <summary>
        /// Internal copy of one fragment row, with the change type already converted to the enum.
        /// </summary>
        private class FragmentChange
        {
            public Guid Id { get; set; }
            public List<string> Attributes { get; set; }
            public ConfigurationProjectChangeOperation ChangeType { get; set; }
            public string SchemaName { get; set; }
            public Guid? Owner { get; set; }
            public int? Lcid { get; set; }
            public string DisplayExpression { get; set; }
        }

        /// <summary>
        /// Internal copy of one relation row; rows with a blank schema or an empty attribute id are
        /// filtered out before grouping.
        /// </summary>
        private class RelationChange
        {
            public Guid Id { get; set; }
            public Guid InnerAttribute { get; set; }
            public Guid OuterAttribute { get; set; }
            public int ChangeType { get; set; }
            public string SchemaName { get; set; }
        }

        /// <summary>
        /// One modified attribute or fragment, flattened from fragment rows. Its value equality
        /// lets Distinct in CollectPropertyChanges remove duplicates.
        /// </summary>
        private class PropertyChangeAttribute : IEquatable<PropertyChangeAttribute>
        {
            public string SchemaName { get; set; }
            public string AttributeName { get; set; }
            public Guid Id { get; set; }
            public bool IsPartOfFragment { get; set; }
            public Guid FragmentId { get; set; }
            public ConfigurationProjectChangeOperation ChangeType { get; set; }
            /// <summary>
            /// All six properties must match; the strings are compared ordinally and
            /// case-sensitively.
            /// </summary>
            public bool Equals(PropertyChangeAttribute other)
            {
                if (other == null) return false;
                return SchemaName == other.SchemaName &&
                       AttributeName == other.AttributeName &&
                       Id == other.Id &&
                       IsPartOfFragment == other.IsPartOfFragment &&
                       FragmentId == other.FragmentId &&
                       ChangeType == other.ChangeType;
            }

            public override bool Equals(object obj) => Equals(obj as PropertyChangeAttribute);

            /// <summary>
            /// Combines the same six properties that Equals compares, so equal objects hash
            /// equally. The unchecked block lets the multiply and add wrap on overflow instead of
            /// throwing.
            /// </summary>
            public override int GetHashCode()
            {
                unchecked
                {
                    int hash = 17;
                    hash = hash * 23 + (SchemaName?.GetHashCode() ?? 0);
                    hash = hash * 23 + (AttributeName?.GetHashCode() ?? 0);
                    hash = hash * 23 + Id.GetHashCode();
                    hash = hash * 23 + IsPartOfFragment.GetHashCode();
                    hash = hash * 23 + FragmentId.GetHashCode();
                    hash = hash * 23 + ChangeType.GetHashCode();
                    return hash;
                }
            }
        }
        #endregion
    }
}
