/*
 * Turns configuration project changes into export payloads and appends them to one shared
 * StreamWriter. Each Save method drops Guid.Empty ids, derives the relations to include from the
 * change details, picks ExportOptions from what changed, asks the IExportManager for bytes and
 * writes them out. Create and delete payloads are decoded as UTF-8 text and written through the
 * writer. Fragment and update payloads go as raw bytes to the underlying stream, between flushes,
 * so they land after any buffered text. GetCreateObjectDataSet returns a DataSet instead of
 * writing.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using talnerex.SPS.DataLayer.Schema.Internal;
using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using System.Collections.Generic;
using talnerex.SPS.DataLayer.Schema;
using Valnonex.Pandora.Contracts.Entity;


namespace Valnonex.Pandora.BizLogic.ConfigurationProject.DataChanges.Exporter
{
    public class ObjectExporter
    {
        private readonly ISchemaService _schemaService;
        /// <summary>
        /// Text writes and raw BaseStream writes share this writer, so output order depends on the
        /// flushes around the byte writes.
        /// </summary>
        private readonly StreamWriter _writer;
        private readonly IExportManager _exportManager;

        public ObjectExporter(StreamWriter writer, ISchemaService schemaService, IExportManager exportManager)
        {
            _schemaService = schemaService;
            _exportManager = exportManager;
            _writer = writer;
            // The flag is set on the manager that was passed in and is not reset here.
            _exportManager.CustomizationProjectContext = true;
        }

        internal void SaveCreateObject(string typeName, Guid[] objectIds, IEnumerable<ConfigurationProjectChangeDetails> changeSubChange, Guid projectId)
        {
            // Returns without writing when the type is blank, there are no ids, or every id is
            // Guid.Empty.
            if (string.IsNullOrWhiteSpace(typeName) || !objectIds.Any() || objectIds.All(o => o == Guid.Empty))
                return;

            var includedRelations = GetIncludedRelations(typeName, changeSubChange);
            // Related binaries are requested only when at least one relation is included.
            // Otherwise only material data is exported.
            var exportOptions = includedRelations.Any() ? ExportOptions.WithRelatedBinary : ExportOptions.Material;

            var objectsToExport = objectIds
                .Where(id => id != Guid.Empty)
                .Select(id => new EntityObject
                {
                    ObjectId = id, TypeName = typeName
                }).ToArray();

            // An empty relation map is passed as null rather than as an empty dictionary.
            var exportedData = _exportManager.ExportXml(objectsToExport, exportOptions, false,
                new[] { "PDRApplicationClassBase.NavigationItem" }, includedRelations.Any() ? includedRelations : null,
                projectId);

            _writer.Write(Encoding.UTF8.GetString(exportedData));
        }

        /// <summary>
        /// Returns whether any bytes were written, together with the included relations that carry
        /// explicit ids.
        /// </summary>
        internal (bool exportSuccessful, Dictionary<string, Guid[]> relations) SaveCreateFragments(Guid objectId, string typeName, IEnumerable<ConfigurationProjectChangeDetails> changeSubChange)
        {
            if (string.IsNullOrWhiteSpace(typeName) || !changeSubChange.Any() ||
                changeSubChange.All(o => o.ObjectId == Guid.Empty))
                return (false, new Dictionary<string, Guid[]>());

            var includedRelations = GetIncludedRelations(typeName, changeSubChange);

            var exportOptions = includedRelations.Any() ? ExportOptions.WithRelatedBinary : ExportOptions.Material;

            // Each data item of a change with an ObjectId and non-blank Data that is not an
            // included relation becomes one fragment, attached to the objectId argument. For
            // example, Data "Order.Lines" with items [a, b] gives two fragments.
            var fragments = changeSubChange.Where(c =>
                    c.ObjectId != Guid.Empty && c.DataItems != null && c.DataItems.Any()
                    && !string.IsNullOrWhiteSpace(c.Data) && !includedRelations.Select(s => s.Key).Contains(c.Data))
                .SelectMany(c => c.DataItems,
                    (parent, dataItem) => new EntityFragment { Id = dataItem, ObjectId = objectId, EntityType = parent.Data })
                .ToArray();
            // This call always requests meta data with related binaries and passes the relation
            // map even when it is empty.
            var exportedData = _exportManager.ExportXml(new EntityObject {ObjectId = objectId, TypeName = typeName},
                fragments, ExportOptions.Meta | ExportOptions.WithRelatedBinary,
                includedRelations);

            if (exportedData != null && exportedData.Length > 0)
            {
                // Flushing first keeps earlier text ahead of these bytes. The second flush pushes
                // the bytes out.
                _writer.Flush();
                _writer.BaseStream.Write(exportedData, 0, exportedData.Length);
                _writer.Flush();
            }

            // Only relations with at least one id are returned, so {"A.B": [], "C.D": [x]} yields
            // just "C.D".
            return (exportedData != null && exportedData.Length > 0, includedRelations.Where(r => r.Value?.Any() == true).ToDictionary(k => k.Key, v => v.Value) ?? new Dictionary<string, Guid[]>());
        }

        /// <summary>
        /// Returns true only when a payload was written.
        /// </summary>
        internal bool SaveUpdateObject(string typeName, Guid[] objectIds, IEnumerable<ConfigurationProjectChangeDetails> changeSubChange, Guid projectId)
        {
            if (string.IsNullOrWhiteSpace(typeName) || !objectIds.Any() || objectIds.All(o => o == Guid.Empty))
                return false;

            var includedRelations = GetIncludedRelations(typeName, changeSubChange);
            // Names of changed properties, leaving out any that are already handled as included
            // relations.
            var affectedProperties = changeSubChange.Where(c =>
                c.AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.Property &&
                !string.IsNullOrWhiteSpace(c.Data) &&
                !includedRelations.Select(s => s.Key).Contains(c.Data)).Select(c => c.Data).ToArray();
            // Fragment changes are grouped by Data, and their ids are merged without duplicates.
            // Changes on "X.Y" with [a, b] and [b, c] give [a, b, c].
            var affectedRelationsMulti = changeSubChange
                .Where(c =>
                    c.AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.Fragments &&
                    !string.IsNullOrWhiteSpace(c.Data)).Where(c => c.DataItems?.Any() == true).GroupBy(c => c.Data)
                .ToDictionary(g => g.Key, g => g.SelectMany(c => c.DataItems).Distinct().ToArray());
            bool hasAnyChildren = changeSubChange.Any(c => c.FullExport);
            // Any included relation forces Full. Otherwise, property or fragment changes give
            // Partial unless some change asks for FullExport, and everything else falls back to
            // Material.
            var exportOptions = includedRelations.Any() ? ExportOptions.Full :
                (affectedProperties.Any() || affectedRelationsMulti.Any()) && !hasAnyChildren ? ExportOptions.Partial : ExportOptions.Material;

            // Row properties are in the form of Container.AttributeName
            var splitedProperties = affectedProperties.Any() ? affectedProperties
                .Select(input =>
                {
                    var split = input.Split('.');
                    // "Order.Name" becomes ("Order", "Name") and "Name" becomes ("Name", "").
                    // Segments after the second are dropped, so "A.B.C" becomes ("A", "B").
                    return split.Length >= 2 ? (split[0], split[1]) : (split[0], string.Empty);
                }).ToArray() : Array.Empty<(string, string)>();

            // Without property or fragment changes nothing is written and false is returned, even
            // when relations are included.
            if (affectedProperties.Any() || affectedRelationsMulti.Any())
            {
                // Every exported object shares the same Properties array and Fragments dictionary.
                var objectsToExport = objectIds
                    .Where(id => id != Guid.Empty)
                    .Select(id => new EntityPropertyObject
                    {
                        ObjectId = id,
                        TypeName = typeName,
                        Properties = splitedProperties,
                        Fragments = affectedRelationsMulti
                    }).ToArray();

                var exportedData = _exportManager.ExportXml(objectsToExport, exportOptions, false,
                    new[] { "PDRApplicationClassBase.NavigationItem" },
                    includedRelations.Any() ? includedRelations : null, projectId);
                if (exportedData != null && exportedData.Length > 0)
                {
                    _writer.Flush();
                    _writer.BaseStream.Write(exportedData, 0, exportedData.Length);
                    _writer.Flush();
                    return true;
                }
            }

            return false;
        }

        internal DataSet GetCreateObjectDataSet(string typeName, Guid? objectId, IEnumerable<ConfigurationProjectChangeDetails> changeSubChange,
            out Dictionary<string, Guid[]> includedRelations)
        {
            // On a blank type or a missing or empty id, both the result and the out map are null.
            if (string.IsNullOrWhiteSpace(typeName) || !objectId.HasValue || objectId == Guid.Empty)
            {
                includedRelations = null;
                return null;
            }

            includedRelations = GetIncludedRelations(typeName, changeSubChange);
            // Without relations this uses Partial, whereas SaveCreateObject uses Material.
            var exportOptions = includedRelations.Any() ? ExportOptions.WithRelatedBinary : ExportOptions.Partial;

            return _exportManager.ExportToDataSet(
                new[]
                {
                    new EntityObject { ObjectId = objectId.GetValueOrDefault(), TypeName = typeName },
                }, exportOptions, false, new[] { "PDRApplicationClassBase.NavigationItem" },
                includedRelations.Any() ? includedRelations : null);
        }

        /// <summary>
        /// Builds a map from relation name to the ids to export, where an empty array means the
        /// relation is included without explicit ids.
        /// </summary>
        private Dictionary<string, Guid[]> GetIncludedRelations(string typeName, IEnumerable<ConfigurationProjectChangeDetails> changeSubChange)
        {
            var relation = new Dictionary<string, Guid[]>();

            foreach (var child in changeSubChange.Where(c =>
                c.AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.RelationMetaInformation))
            {
                // RelationMetaInformation Data is a ';'-separated list such as "A.B;C.D". Each
                // name is added once, with no ids.
                foreach (var relationName in child.Data.Split(';'))
                {
                    if (!relation.ContainsKey(relationName))
                    {
                        relation.Add(relationName, Array.Empty<Guid>());
                    }
                }
            }

            // A property change with items adds its ids only if the name is not already present.
            // So if meta info lists "A.B" first, a later "A.B" property change with [x] still
            // leaves it empty.
            foreach (var changeItem in changeSubChange.Where(c => c.AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.Property && c.DataItems?.Any() == true))
            {
                if (!relation.ContainsKey(changeItem.Data))
                {
                    relation.Add(changeItem.Data, changeItem.DataItems);
                }
            }

            // Audience relations are added only when none of the changes is a Create.
            if (!changeSubChange.Any(c => c.Operation == ConfigurationProjectChangeOperation.Create))
            {
                AddAudienceInfoRelations(typeName, relation);
            }

            return relation;
        }

        private void AddAudienceInfoRelations(string typeName, Dictionary<string, Guid[]> includedRelation)
        {
            // All objects that are targets for a Classification Object should also have its cross-relations exported.
            var sourceMetaInfo = _schemaService.GetConfigurationItemByName(typeName);
            // Only types whose configuration item lists PDRAudienceClass among its related classes
            // get these relations.
            if (sourceMetaInfo != null && sourceMetaInfo.RelatedClasses.Contains("PDRAudienceClass"))
            {
                // Every OneToMany attribute of PDRAudienceClass becomes a name like
                // "PDRAudienceClass.<attribute>".
                var relationName = _schemaService
                        .GetDataDefinitionByName("PDRAudienceClass").AttributeTable
                        .Where(a => a.ImplementedRelation is
                        { RelationClass: ObjectRelationType.OneToMany })
                        .Select(a => $"PDRAudienceClass.{((ISchemaItem)a).Name}");

                foreach (var name in relationName)
                {
                    if (!includedRelation.ContainsKey(name))
                    {
                        includedRelation.Add(name, Array.Empty<Guid>());
                    }
                }
            }
        }

        internal void SaveDeleteFragments(string typeName, Guid objectId, ConfigurationProjectChangeDetails[] changeDetails, Dictionary<string, Guid[]> relations)
        {
            // Since && binds tighter than ||, this returns on a blank type, or when no change has
            // an ObjectId and the relation map is also empty.
            if (string.IsNullOrWhiteSpace(typeName) || (!changeDetails.Any() ||
                changeDetails.All(o => o.ObjectId == Guid.Empty)) && !relations.Any()) return;

            // Unlike created fragments, each deleted fragment takes the ObjectId of its own
            // change.
            var deletedFragments = changeDetails.Where(c =>
                    c.ObjectId != Guid.Empty && c.DataItems != null && c.DataItems.Any())
                .SelectMany(c => c.DataItems,
                    (parent, dataItem) => new EntityFragment { Id = dataItem, ObjectId = parent.ObjectId ?? Guid.Empty, EntityType = parent.Data })
                .ToArray();

            var exportedData = _exportManager.MakeDeleteFragments(new EntityObject { ObjectId = objectId, TypeName = typeName },
                deletedFragments, relations ?? new Dictionary<string, Guid[]>());

            if (exportedData != null && exportedData.Length > 0)
            {
                _writer.Flush();
                _writer.BaseStream.Write(exportedData, 0, exportedData.Length);
                _writer.Flush();
            }
        }

        internal void SaveDeleteObject(string typeName, Guid[] objectIds, string skipCondition = null)
        {
            if (string.IsNullOrWhiteSpace(typeName) || !objectIds.Any() || objectIds.All(o => o == Guid.Empty))
                return;

            var objectsToDelete = objectIds
                .Where(id => id != Guid.Empty)
                .Select(id => new EntityObject
                {
                    ObjectId = id, TypeName = typeName
                }).ToArray();

            // Empty ids are already removed above, so the manager receives only real object
            // references.
            var exportedDataDeleted = _exportManager.MakeDelete(objectsToDelete);
            if (exportedDataDeleted != null && exportedDataDeleted.Length > 0)
            {
                // The delete payload is written as UTF-8 text, the same way SaveCreateObject
                // writes.
                _writer.Write(Encoding.UTF8.GetString(exportedDataDeleted));
            }
        }
    }
}
