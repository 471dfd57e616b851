/*
 * Builds workflow-facing schema views from an ISchemaService: configuration item types with their
 * related classes, plain class lists, single schema objects by ID, and per-class attribute sets
 * filtered by a target parameter type. Type and class lists and per-data-definition N-to-M
 * attribute arrays are kept in optional caches created from the cache provider. When there is no
 * provider every call rebuilds its result from the schema service. Any schema change notification
 * empties all three caches, so the next read rebuilds them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using Valnonex.Common;
using Valnonex.Common.Collections;
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Schema;
using Valnonex.Persistence.Contracts;
using talnerex.SPS.DataLayer.Schema;
using talnerex.SPS.DataLayer.Schema.Internal;

namespace Valnonex.DWP.Workflows.BizLogic.Schema
{
    /// <inheritdoc cref="ISchemaChangeObserver" />
    public partial class SchemaAttributeService : ISchemaAttributeService, ISchemaChangeObserver
    {
        /// <summary>
        /// Source of every schema lookup in this class, hidden from the debugger's variable view.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ISchemaService _schemaService;

        /// <summary>
        /// Holds a single entry, under SchemaConfigurationItemsCacheKey, containing the full type
        /// list built by GetAllTypes.
        /// </summary>
        private readonly ICollectionCache<string, SchemaConfigurationItem[]> _schemaConfigurationItemsCache;

        /// <summary>
        /// Holds a single entry, under SchemaDataDefinitionsCacheKey, containing the class list
        /// built by GetAllClasses.
        /// </summary>
        private readonly ICollectionCache<string, SchemaDataDefinition[]> _schemaDataDefinitionsCache;

        /// <summary>
        /// Keyed by data definition ID; holds only the right-side N-to-M attributes from
        /// GetN2MRelationAttributes, not the full attribute sets.
        /// </summary>
        private readonly ICollectionCache<Guid, SchemaAttribute[]> _schemaDdAttributesCache;

        /// <summary>
        /// ClearCache removes entries by these same keys, so a key written by a getter and the key
        /// removed on change must stay identical.
        /// </summary>
        private const string SchemaConfigurationItemsCacheKey = "SchemaConfigurationItems";
        private const string SchemaDataDefinitionsCacheKey = "SchemaDataDefinitionRelations";

        /// <inheritdoc />
        public SchemaAttributeService(ISchemaService schemaService, ICacheProvider cacheProvider)
        {
            _schemaService = schemaService;
            // With a null cacheProvider all three caches stay null, and every getter falls back to
            // computing its result on each call.
            _schemaConfigurationItemsCache = cacheProvider?.Create<string, SchemaConfigurationItem[]>("SchemaConfigurationItemsCache");
            _schemaDataDefinitionsCache = cacheProvider?.Create<string, SchemaDataDefinition[]>("SchemaDataDefinitionsCache");
            _schemaDdAttributesCache = cacheProvider?.Create<Guid, SchemaAttribute[]>("SchemaDDAttributesCache");
        }

        /// <inheritdoc />
        public SchemaConfigurationItem[] GetTypes()
        {
            // GetAllTypes is passed as the factory for the cached entry; a null from the cache
            // becomes an empty array, but the uncached path returns GetAllTypes' result unchanged.
            return _schemaConfigurationItemsCache != null
                ? _schemaConfigurationItemsCache.AddOrGetExisting(SchemaConfigurationItemsCacheKey, GetAllTypes)
                  ?? Array.Empty<SchemaConfigurationItem>()
                : GetAllTypes();
        }

        /// <inheritdoc />
        public SchemaDataDefinition[] GetClasses()
        {
            // Same pattern as GetTypes, using GetAllClasses for the cached class list.
            return _schemaDataDefinitionsCache != null
                ? _schemaDataDefinitionsCache.AddOrGetExisting(SchemaDataDefinitionsCacheKey, GetAllClasses)
                  ?? Array.Empty<SchemaDataDefinition>()
                : GetAllClasses();
        }

        /// <inheritdoc />
        public SchemaObject GetSchemaObjectOrDefault(Guid objectId)
        {
            // A relation ID is tried first; only when no relation matches is the ID treated as an
            // attribute of some class.
            RelationSchema relationSchema = _schemaService.GetRelation(objectId);
            if (relationSchema != null) return relationSchema;

            var classSchema = _schemaService.GetClassById(_schemaService.GetClassIdByAttributeId(objectId));
            if (classSchema == null) return null;

            // Search order is class attributes, then relations by left attribute, then by right
            // attribute, then the raw data definition attribute table wrapped as
            // AttributeSchemaInternalExtended; SingleOrDefault throws if one stage has more than
            // one match.
            var schemaObject = (SchemaObject)classSchema.Attributes.SingleOrDefault(a => a.Id == objectId)
                               ?? classSchema.Relations.SingleOrDefault(a => a.AttributeLeft.Id == objectId)
                               ?? classSchema.Relations.SingleOrDefault(a => a.AttributeRight.Id == objectId)
                               ?? _schemaService.GetDataDefinitionById(classSchema.Id)?.AttributeTable.Where(a => a.ID == objectId)
                                   .Select(a => (SchemaObject)new AttributeSchemaInternalExtended(a as ObjectAttribute))
                                   .SingleOrDefault();

            return schemaObject;
        }

        /// <inheritdoc />
        public SchemaRelation GetRelation(Guid relationId)
        {
            // Only relation schemas yield a result, so an ID that resolves to a plain attribute
            // returns null here.
            var schemaObject = GetSchemaObjectOrDefault(relationId) as RelationSchema;
            if (schemaObject == null) return null;
            // RelationTargetClass is null when the relation has no right-hand class.
            return new SchemaRelation {Id = schemaObject.Id, RelationTargetClass = schemaObject.ClassRight?.InternalName};
        }

        /// <inheritdoc />
        public SchemaDataDefinition[] GetClassAttributes(string baseClass, SchemaAttributeRequest schemaRequest)
        {
            // The name is first read as a configuration item; if none exists, the related classes
            // of every type using it as a class are gathered, which can repeat classes.
            var ciSchema = _schemaService.GetConfigurationItemByName(baseClass);

            // A PandoraException is thrown only when both lookups return null; an existing but
            // unused class gives an empty array instead.
            var ddSchemaArray = ciSchema?.RelatedClasses.ToArray()
                                ?? _schemaService.ClassUsedInTypes(baseClass)?.SelectMany(t => _schemaService.GetConfigurationItemById(t).RelatedClasses).ToArray()
                                ?? throw new PandoraException($"Schema Class: {baseClass} does not exist!");

            if (ddSchemaArray.Length == 0) { return Array.Empty<SchemaDataDefinition>(); }

            // An undefined TargetType is accepted only with a TargetClass and is then rewritten on
            // the caller's request object, e.g. TargetType 999 with TargetClass set becomes
            // (int)ParameterDataType.String.
            if (schemaRequest.TargetType.HasValue && !Enum.IsDefined(typeof(ParameterDataType), schemaRequest.TargetType.Value))
            {
                if (schemaRequest.TargetClass.IsNullOrEmpty()) throw new PandoraException($"Wrong target type: {schemaRequest.TargetType.Value}");
                schemaRequest.TargetType = (int)ParameterDataType.String;
            }

            // Distinct removes classes repeated by the type-based fallback; each class then gets
            // cached N-to-M attributes, left-side N-to-one attributes and directly bound (side
            // None) attributes.
            var schemaDataDefinitions = ddSchemaArray.Distinct()
                .Select(ddSchema => new {ddSchema, n2MAttributes = GetN2MRelationAttributesFromCache(ddSchema)})
                .Select(a => new {a, nToOneAttributes = GetAttributes(schemaRequest.TargetType, a.ddSchema, AttributeRelationSide.Left)})
                .Select(a => new {a, directlyBoundAttributes = GetAttributes(schemaRequest.TargetType, a.a.ddSchema, AttributeRelationSide.None)})
                .Select(a =>
                {
                    var ciSchemaSchemaDataDefinition = new SchemaDataDefinition
                    {
                        Id = a.a.a.ddSchema.ID,
                        Name = a.a.a.ddSchema.Name,
                        DisplayName = a.a.a.ddSchema.CurrentCultureDisplayName,
                        Cardinality = (int?)ciSchema?.GetCardinality(a.a.a.ddSchema.ID)
                    };
                    // The three attribute groups are merged and sorted by Name, so group origin is
                    // not kept in the output order.
                    ciSchemaSchemaDataDefinition.Attributes = (a.a.nToOneAttributes.Concat(a.a.a.n2MAttributes).Concat(a.directlyBoundAttributes)).OrderBy(o => o.Name).ToArray();
                    return ciSchemaSchemaDataDefinition;
                });

            return schemaDataDefinitions.ToArray();
        }

        /// <inheritdoc />
        public SchemaItem[] GetItems()
        {
            // Types come before classes in the result, each tagged with its SchemaItemType; both
            // lists come through the caches when present.
            List<SchemaItem> items = new List<SchemaItem>();
            items.AddRange(GetTypes().Select(x => new SchemaItem(x) {Type = SchemaItemType.SchemaConfigurationItem}));
            items.AddRange(GetClasses().Select(x => new SchemaItem(x) {Type = SchemaItemType.SchemaDataDefinition}));

            return items.ToArray();
        }
        

        #region Observer Methods

        /// <summary>
        /// Every change type clears all caches; no selective invalidation is attempted from the
        /// changed objects.
        /// </summary>
        void ISchemaChangeObserver.SchemaChanged(SchemaObject schemaObject, SchemaObject updatedSchemaObject, SchemaChangeType changeType) => ClearCache();

        void ISchemaChangeObserver.UpdatePickupData(ObjectClassSchema classSchema, DataTable original, DataTable updated)
        {
        }

        #endregion
        
        #region Private Methods

        /// <summary>
        /// Type and class caches hold one key each, so removing that key suffices, while the
        /// attribute cache is keyed per data definition and must be cleared entirely.
        /// </summary>
        private void ClearCache()
        {
            _schemaConfigurationItemsCache?.RemoveEntry(SchemaConfigurationItemsCacheKey);
            _schemaDataDefinitionsCache?.RemoveEntry(SchemaDataDefinitionsCacheKey);
            _schemaDdAttributesCache?.Clear();
        }

        private SchemaAttribute[] GetN2MRelationAttributesFromCache(IDataDefinition ddSchema)
        {
            // Entries are independent of the target type, which is why only N-to-M attributes,
            // whose selection ignores targetType, are cached.
            return _schemaDdAttributesCache != null
                ? _schemaDdAttributesCache.AddOrGetExisting(ddSchema.ID, () => GetN2MRelationAttributes(ddSchema))
                  ?? Array.Empty<SchemaAttribute>()
                : GetN2MRelationAttributes(ddSchema);
        }

        private static SchemaAttribute[] GetN2MRelationAttributes(IDataDefinition ddSchema)
        {
            // Selects N-to-M attributes on the right relation side whose opposite attribute has a
            // virtual relation ID; a null ddSchema or AttributeTable yields an empty array.
            return ddSchema?.AttributeTable?.Where(a =>
                       a.AttributeValueType == AttributeType.NToMRelation
                       && a.AttributeRelationSide == AttributeRelationSide.Right
                       && a.RelationAttributeOtherSide?.IDForVirtualRelation != null)
                .Select(a =>
                {
                    var schemaAttribute = new SchemaAttribute()
                    {
                        Id = a.ID,
                        Name = a.Name,
                        DisplayName = a.CurrentCultureDisplayName,
                        Type = (int)ToPropertyDataType(a.AttributeValueType),
                        RelationType = (int?)a.ImplementedRelation?.RelationClass,
                    };
                    // DataDefinition names the class owning the opposite side of the relation, not
                    // the class being inspected.
                    schemaAttribute.DataDefinition = a.RelationAttributeOtherSide.BelongsToSchemaObjectClass.Name;
                    schemaAttribute.DataDefinitionDisplayName = a.RelationAttributeOtherSide.BelongsToSchemaObjectClass.CurrentCultureDisplayName;
                    return schemaAttribute;
                })
                .ToArray()
                   ?? Array.Empty<SchemaAttribute>();
        }

        /// <summary>
        /// Keeps attributes not used in type attributes and on exactly the requested side; N-to-one
        /// attributes with an implemented relation pass regardless of type, others only when their
        /// value type is in SupportedAttributes for the target type.
        /// </summary>
        private static SchemaAttribute[] GetAttributes(int? targetType, IDataDefinition ddSchema, AttributeRelationSide relationSide) => ddSchema?.AttributeTable == null
            ? Array.Empty<SchemaAttribute>()
            : ddSchema.AttributeTable
                .Select(attribute => new
                {
                    attribute,
                    hasRelatedAttribute = attribute.AttributeValueType == AttributeType.NToOneRelation && attribute.ImplementedRelation != null
                })
                .Where(t => !t.attribute.IsUsedInTypeAttribute
                            && t.attribute.AttributeRelationSide == relationSide
                            && (t.hasRelatedAttribute || SupportedAttributes((ParameterDataType?)targetType).Contains(t.attribute.AttributeValueType)))
                .Select(t => new SchemaAttribute
                {
                    Id = t.hasRelatedAttribute ? t.attribute.ImplementedRelation.ID : t.attribute.ID,
                    Name = t.attribute.Name,
                    DisplayName = t.attribute.CurrentCultureDisplayName,
                    Type = (int)ToPropertyDataType(t.attribute.AttributeValueType),
                    RelationType = (int?)t.attribute.ImplementedRelation?.RelationClass,
                    DataDefinition = t.attribute.RelationOtherSide?.MainTableName,
                    DataDefinitionDisplayName = t.attribute.RelationOtherSide?.CurrentCultureDisplayName

                })
                .ToArray();

        /// <summary>
        /// Produces only Id, Name and DisplayName; attributes and cardinality are left unset for
        /// this list.
        /// </summary>
        private SchemaDataDefinition[] GetAllClasses()
        {
            return _schemaService.GetAllClasses()
                .Select(d => new SchemaDataDefinition
                {
                    Id = d.Id,
                    Name = d.InternalName,
                    DisplayName = d.DisplayName,
                })
                .ToArray();
        }

        private SchemaConfigurationItem[] GetAllTypes()
        {
            // Each type is fetched again by internal name to obtain its base class and related
            // classes, costing one extra schema call per type, which the cache avoids on later
            // reads.
            return _schemaService.GetAllTypes()
                .Select(t => _schemaService.GetType(t.InternalName))
                .Select(t => new SchemaConfigurationItem
                {
                    Name = t.InternalName,
                    DisplayName = t.DisplayName,
                    MainClassName = t.BaseClass.InternalName,
                    RelatedClasses = t.RelatedClasses
                        .Select(r => new SchemaDataDefinition
                        {
                            Id = r.Id,
                            Name = r.InternalName,
                            DisplayName = r.DisplayName,
                            Cardinality = (int)r.Cardinality,
                            ClassType = (int)r.ClassType
                        })
                        .ToArray()
                })
                .ToArray();
        }


        /// <summary>
        /// Maps schema attribute types onto workflow parameter types, e.g. Decimal becomes Long and
        /// LongTimespan becomes Int; any type not listed falls to Text.
        /// </summary>
        private static ParameterDataType ToPropertyDataType(AttributeType attributeType)
        {
            switch (attributeType)
            {
                case AttributeType.Boolean:
                    return ParameterDataType.Integer;
                case AttributeType.Date:
                    return ParameterDataType.DateTime;
                case AttributeType.Decimal:
                    return ParameterDataType.Long;
                case AttributeType.Integer:
                    return ParameterDataType.Integer;
                case AttributeType.NToOneRelation:
                case AttributeType.NToMRelation:
                    return ParameterDataType.String;
                case AttributeType.LongTimespan:
                    return ParameterDataType.Int;
                case AttributeType.Float:
                case AttributeType.Timespan:
                    return ParameterDataType.Double;
                case AttributeType.Char:
                case AttributeType.Text:
                case AttributeType.Image:
                case AttributeType.File:
                    return ParameterDataType.Text;
                case AttributeType.Binary:
                    return ParameterDataType.Binary;
                case AttributeType.Period:
                    return ParameterDataType.Period;
                default:
                    return ParameterDataType.Text;
            }
        }

        #endregion
    }
}
