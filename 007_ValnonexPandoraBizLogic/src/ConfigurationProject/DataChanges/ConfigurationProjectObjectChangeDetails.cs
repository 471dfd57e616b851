/*
 * Three change-detail types, each building through GetJsonData the anonymous object that describes
 * one configuration project change, and each choosing its own subset of properties. Enums are cast
 * to int, and the nullable OperationDetails becomes its default value when unset. The property
 * variant also derives Data from its SchemaObject, both when that object is assigned and again as
 * a fallback when the JSON is built.
 */
using System;
using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.Contracts.Extension;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Newtonsoft.Json;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.DataChanges
{
    /// <summary>
    /// Carries Data, Id and DataItems together, so one entry can describe several fragments.
    /// </summary>
    internal class ConfigurationProjectObjectMultifragmentChangeDetails : ConfigurationProjectChangeDetails
    {
        public override object GetJsonData => new
        {
            AffectedArtifactType = (int)AffectedArtifactType,
            OperationDetails = OperationDetails.GetValueOrDefault(),
            Operation = (int)Operation,
            Data = Data,
            Id = Id,
            DataItems = DataItems
        };
    }

    internal class ConfigurationProjectObjectPropertyChangeDetails : ConfigurationProjectChangeDetails
    {
        private SchemaObject _schemaObject;
        // add here to handle data changes on attributes (app/field bundle)
        public SchemaObject SchemaObject
        {
            get { return _schemaObject; }
            set
            {
                _schemaObject = value;
                // An explicit Data always wins: assigning SchemaObject fills Data only while it is
                // still null, and a later assignment never overwrites it.
                if (Data == null)
                {
                    // Only attribute and relation-attribute changes take the schema object's
                    // InternalName; for any other artifact type Data stays null.
                    var data = AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.DataDefinitionAttribute || AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.RelationAttribute ? _schemaObject?.InternalName : null;
                    Data = data;
                }
            }
        }

        /// <summary>
        /// Data falls back first to the InternalName for attribute types, then to the enum name of
        /// OperationDetails, else null. An empty Id is replaced by ObjectId for a DataDefinition,
        /// or by the schema object's Id when an attribute-type change holds an AttributeSchema or
        /// RelationSchema, and otherwise becomes null.
        /// </summary>
        public override object GetJsonData => new
        {
            AffectedArtifactType = (int)AffectedArtifactType,
            OperationDetails = OperationDetails.GetValueOrDefault(),
            Operation = (int)Operation,
            DataItems = DataItems,
            Data = Data ?? (AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.DataDefinitionAttribute || AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.RelationAttribute ? SchemaObject?.InternalName : OperationDetails != null ? OperationDetails.ToString() : null) ,
            Id = Id == Guid.Empty ? AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.DataDefinition ? ObjectId : (AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.DataDefinitionAttribute || AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.RelationAttribute) && (SchemaObject is AttributeSchema || SchemaObject is RelationSchema) ? SchemaObject?.Id : null : Id
        };
    }

    /// <summary>
    /// Emits no Id or DataItems, only the kind of change and Data.
    /// </summary>
    public class ConfigurationProjectObjectRelationChangeDetails : ConfigurationProjectChangeDetails
    {
        public override object GetJsonData => new
        {
            AffectedArtifactType = (int)AffectedArtifactType,
            OperationDetails = OperationDetails.GetValueOrDefault(),
            Operation = (int)Operation,
            Data = Data
        };
    }
}
