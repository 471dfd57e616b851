/*
 * Holds the details of one schema sub-change and renders them as JSON, deriving Data and Id from
 * the attached schema object for attribute and relation changes when they were not given.
 */
using System;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Persistence.Contracts;
using Newtonsoft.Json;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Schema
{
	public class ConfigurationProjectSchemaChangeDetails : ConfigurationProjectChangeDetails
	{
		private SchemaObject? _schemaObject;

		public SchemaObject? SchemaObject 
		{
			get => _schemaObject;
			set
			{
				_schemaObject = value;
				// Data is filled only while it is still null, and only for attribute or relation
				// changes, with the object's InternalName; once Data is set, later schema objects
				// leave it unchanged.
				Data ??= AffectedArtifactType is ConfigurationProjectChangeAffectedArtifactType.DataDefinitionAttribute or ConfigurationProjectChangeAffectedArtifactType.DataDefinitionRelation
					? _schemaObject?.InternalName
					: null;
			}
		}

		/// <summary>
		/// Enums are emitted as ints. Data falls back to the InternalName for attribute and
		/// relation changes, otherwise to the OperationDetails text. Id is null unless it is
		/// non-empty or comes from an AttributeSchema or RelationSchema.
		/// </summary>
		public override object GetJsonData =>
			new
			{
				AffectedArtifactType = (int)AffectedArtifactType,
				OperationDetails = OperationDetails.GetValueOrDefault(),
				Operation = (int)Operation,
				Data = Data ?? (AffectedArtifactType is ConfigurationProjectChangeAffectedArtifactType.DataDefinitionAttribute or ConfigurationProjectChangeAffectedArtifactType.DataDefinitionRelation ? SchemaObject?.InternalName : OperationDetails?.ToString()),
				Id = Id != Guid.Empty ? (Guid?)Id : 
					(AffectedArtifactType is ConfigurationProjectChangeAffectedArtifactType.DataDefinitionAttribute or ConfigurationProjectChangeAffectedArtifactType.DataDefinitionRelation &&
					 (SchemaObject is AttributeSchema or RelationSchema)) ? SchemaObject?.Id : null
			};
	}
}
