/*
 * Layout change records build their identifiers and JSON payloads from these classes. A layout
 * change joins its schema name and object id, and on Create it emits the payloads of its
 * sub-changes. Each detail class builds its identifier by appending its own part to its parent's
 * identifier. When Id is empty, each detail class decides from the affected artifact type whether
 * the payload's Id falls back to ObjectId, to the schema object's id, or to null.
 */
using Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Persistence.Contracts.ChangeSession;
using Valnonex.Persistence.Contracts;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Layout.Exporter
{
    /// <summary>
    /// Every instance is tagged with the Layout artifact type, whichever constructor is used. The
    /// parameterless one passes Guid.Empty as the id.
    /// </summary>
    public class ConfigurationProjectLayoutChange : ConfigurationProjectChangeBase
    {
        public ConfigurationProjectLayoutChange()
            : base(Guid.Empty)
        {
            ArtifactType = ConfigurationProjectChangeArtifactType.Layout;
        }

        public ConfigurationProjectLayoutChange(Guid id)
            : base(id)
        {
            ArtifactType = ConfigurationProjectChangeArtifactType.Layout;
        }

        /// <summary>
        /// For example, schema "Contact" and object g give "Contact|g".
        /// </summary>
        public override string Identifier => SchemaName + "|" + ObjectId;

        public override object GetJsonData
        {
            get
            {
                switch (Operation)
                {
                    case ConfigurationProjectChangeOperation.Create:
                        // The payload is an array with one entry per sub-change, taken from each
                        // sub-change's own GetJsonData. With no sub-changes it is null, not an
                        // empty array.
                        return SubChange.Any()
                            ? SubChange.Select(c => c.GetJsonData).ToArray()
                            : null;

                    case ConfigurationProjectChangeOperation.Update:
                    case ConfigurationProjectChangeOperation.Delete:
                        return null;
                    default:
                        // Any operation other than Create, Update or Delete throws here.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
    }

    public class ConfigurationProjectLocalizationChangeDetails : ConfigurationProjectChangeDetails
    {
        /// <summary>
        /// With a parent identifier "P" and an empty Id, this gives "P|" followed by ObjectId.
        /// Without a parent there is no prefix at all.
        /// </summary>
        public override string Identifier => (Parent == null ? "" : Parent.Identifier + "|") + (Id == Guid.Empty ? ObjectId : Id).ToString();

        public override object GetJsonData
        {
            get
            {

                // Id falls back to ObjectId only for Localization artifacts. Any other artifact
                // with an empty Id serializes a null Id.
                return new
                {
                    AffectedArtifactType = (int) AffectedArtifactType,
                    OperationDetails = OperationDetails.GetValueOrDefault(),
                    Operation = (int) Operation,
                    Data,
                    Id = Id == Guid.Empty ? (AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.Localization ? ObjectId : null) : (Guid?) Id
                };
            }
        }
    }

    public class ConfigurationProjectLayoutViewChangeDetails : ConfigurationProjectChangeDetails
    {
        /// <summary>
        /// Id is used when it is set. Otherwise ObjectId is used for MenuItem and Container
        /// artifacts, and null for every other type.
        /// </summary>
        private Guid? EffectiveId
        {
            get
            {
                if (Id != Guid.Empty)
                {
                    return Id;
                }

                return AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.MenuItem || AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.Container
                    ? ObjectId
                    : (Guid?) null;
            }
        }

        /// <summary>
        /// Containers leave out the Data segment. With parent "P", Data "Grid" and an EffectiveId
        /// of g, a non-container gives "P|Grid|g" and a container gives "P|g". A null EffectiveId
        /// adds nothing.
        /// </summary>
        public override string Identifier => (Parent == null ? "" : Parent.Identifier + "|")
                                             + (AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.Container ? "" : Data + "|")
                                             + EffectiveId;

        public override object GetJsonData
        {
            get
            {
                return new
                {
                    AffectedArtifactType = (int) AffectedArtifactType,
                    OperationDetails = OperationDetails.GetValueOrDefault(),
                    Operation = (int) Operation,
                    Data,
                    Id = EffectiveId
                };
            }
        }
    }

    internal class ConfigurationProjectPropertyChangeDetails : ConfigurationProjectChangeDetails
    {
        private Valnonex.Persistence.Contracts.SchemaObject _schemaObject;

        /// <summary>
        /// The setter fills Data only while Data is still null, so a Data value set beforehand is
        /// kept. For ButtonBarButton and Attribute artifacts it uses the schema object's internal
        /// name. For any other type Data stays null.
        /// </summary>
        public Valnonex.Persistence.Contracts.SchemaObject SchemaObject
        {
            get { return _schemaObject; }
            set
            {
                _schemaObject = value;
                if (Data == null)
                {
                    var schemaName = AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.ButtonBarButton || AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.Attribute
                        ? _schemaObject?.InternalName
                        : null;

                    Data = schemaName;
                }
            }
        }

        public override object GetJsonData
        {
            get
            {
                var isSchemaObjectArtifact = AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.ButtonBarButton || AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.Attribute;

                // A null Data falls back to the schema object's internal name for ButtonBarButton
                // and Attribute artifacts, and to OperationDetails as text otherwise. An empty Id
                // becomes ObjectId for MenuItem artifacts, or the schema object's id when it is an
                // attribute or relation schema. Anything else gives null.
                return new
                {
                    AffectedArtifactType = (int) AffectedArtifactType,
                    OperationDetails = OperationDetails.GetValueOrDefault(),
                    Operation = (int) Operation,
                    DataItems,
                    Data = Data ?? (isSchemaObjectArtifact ? SchemaObject?.InternalName : OperationDetails?.ToString()),
                    Id = Id == Guid.Empty
                        ? (AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.MenuItem ? ObjectId : isSchemaObjectArtifact && (SchemaObject is AttributeSchema || SchemaObject is RelationSchema) ? SchemaObject?.Id : null)
                        : (Guid?) Id
                };
            }
        }
    }
}
