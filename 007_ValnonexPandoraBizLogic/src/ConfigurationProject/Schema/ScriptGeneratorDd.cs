/*
 * Turns one data definition change into XML schema scripts. CalcDependenciesInternal records what
 * the change creates and depends on, and GetScripts yields the definition script followed by one
 * script per relation sub-change. GetUninstallScripts yields their reverse counterparts, and
 * GetFinalScripts yields creation scripts for relations that a new or fully exported definition
 * registered. Every script is produced by starting a new writer, running an exporter on it and
 * flushing before CurrentStream is wrapped. The two relation maps are instance state that links
 * GetScripts to GetFinalScripts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.BizLogic.ConfigurationProject.Schema.Exporter;
using Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Persistence.Contracts;
using talnerex.SPS.DataLayer.Schema;
using talnerex.SPS.DataLayer.Schema.Internal;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Schema
{
	// generates all creation scripts for one version of data definition.
	internal class ScriptGeneratorDd : ScriptGeneratorBase<ConfigurationProjectDdChange>
	{
		/// <summary>
		/// Maps a relation id to the id of the change that owns its final creation script; a
		/// relation has one owner, the change that registered it last.
		/// </summary>
		private readonly Dictionary<Guid, Guid> _relationIdToChangeId = new Dictionary<Guid, Guid>();
		/// <summary>
		/// Reverse of _relationIdToChangeId, listing the relation ids each change owns;
		/// RegisterRelationScriptsForNewDd updates both together so they stay consistent.
		/// </summary>
		private readonly Dictionary<Guid, List<Guid>> _changeIdToRelationIds = new Dictionary<Guid, List<Guid>>();

		public ScriptGeneratorDd(Hosting.Contracts.IDependencyResolver resolver) : base(resolver)
		{
		}

		/// <summary>
		/// Fills the change's Creates and DependsOn lists from the current data definition and its
		/// attribute sub-changes; deletions record nothing.
		/// </summary>
		protected override void CalcDependenciesInternal()
		{
			if(_change.Operation == ConfigurationProjectChangeOperation.Delete) 
				return; // deletion scripts do not have dependencies

			var dd = SchemaService.GetDataDefinitionByName(_change.SchemaName);
			var affectedAttributes = dd.AttributeTable.ToArray();

			// Example: on a partial update whose sub-changes create attribute A and update
			// attribute B, Creates gets A, while DependsOn gets the definition and B.
			if(_change.Operation== ConfigurationProjectChangeOperation.Create || _change.FullExport)
			{
				// if the data definition is new, then it means that all attributes are new
				_change.Creates.Add(ChangeObjectDescriptor.CreateForSchemaDd(dd.ID));
			}
			else
			{
				// for existing data definitions, we depend on the schema change and create the attributes that were added
				_change.DependsOn.Add(ChangeObjectDescriptor.CreateForSchemaDd(dd.ID));
				var addedAttrs = new HashSet<Guid>(
					_change.SubChange.Where(s => s.AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.DataDefinitionAttribute && s.Operation == ConfigurationProjectChangeOperation.Create).Select(s => s.Id));

				// Only attributes present in the definition's table and marked as created remain;
				// created ids missing from the table are dropped.
				affectedAttributes = affectedAttributes.Where(a => addedAttrs.Contains(a.ID)).ToArray();

				var updatedAttrs = new HashSet<Guid>(
					_change.SubChange.Where(s => s.AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.DataDefinitionAttribute && s.Operation == ConfigurationProjectChangeOperation.Update).Select(s => s.Id));
				foreach(var attrId in updatedAttrs)
					_change.DependsOn.Add(ChangeObjectDescriptor.CreateForSchemaAttribute(attrId));
			}

			foreach (var attribute in affectedAttributes)
				_change.Creates.Add(ChangeObjectDescriptor.CreateForSchemaAttribute(attribute.ID));

			// The pickup attribute behind each of these attributes becomes a dependency of the
			// change.
			var pickupDependentAttributes = GetPickupDependentAttributes(affectedAttributes);

			foreach (var attr in pickupDependentAttributes)
			{
				var desc = ChangeObjectDescriptor.CreateForSchemaAttribute(attr.PickupAttributeId);
				_change.DependsOn.Add(desc);
			}
		}

		/// <summary>
		/// This is an iterator, so nothing runs until it is enumerated, and later steps, including
		/// relation registration, run only as enumeration proceeds.
		/// </summary>
		public override IEnumerable<SchemaChangeScript> GetScripts()
		{
			var isPickup = SchemaService.PickupExists(_change.SchemaName);

			// A false result means a partial update with no attribute-level change; the definition
			// script is skipped, but relation scripts are still produced.
			if (PrepareDdScript())
			{
				// XmImportCreation applies to every Update, including a full export; Create and
				// Delete use None.
				yield return new SchemaChangeScript(CurrentStream, isPickup ? SchemaScriptType.Pickup : SchemaScriptType.DataDefinition,
					ScriptName, _change.Operation == ConfigurationProjectChangeOperation.Update ? SchemaScriptMode.XmImportCreation : SchemaScriptMode.None, ChangeObjectType.Schema);
			}

			// Relations must be registered here for GetFinalScripts to yield anything for this
			// change.
			RegisterRelationScriptsForNewDd();

			var relationChangeDetails = _change.SubChange.Where(c => c.AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.DataDefinitionRelation);
			foreach (var relationChangeDetail in relationChangeDetails)
			{
				PrepareRelationScript(relationChangeDetail);
				// The name is the detail's Data plus a suffix chosen by operation, e.g. Data
				// "Rel1" with Create gives "Rel1_create"; deletions use mode None.
				yield return new SchemaChangeScript(
					CurrentStream,
					SchemaScriptType.DataDefinitionRelation,
					relationChangeDetail.Data + relationChangeDetail.Operation switch
					{
						ConfigurationProjectChangeOperation.Update when !relationChangeDetail.FullExport => "_update",
						ConfigurationProjectChangeOperation.Update when relationChangeDetail.FullExport => "_create",
						ConfigurationProjectChangeOperation.Create => "_create",
						ConfigurationProjectChangeOperation.Delete => "_delete",
						_ => throw new ArgumentOutOfRangeException()
					},
					relationChangeDetail.Operation == ConfigurationProjectChangeOperation.Delete ? SchemaScriptMode.None : SchemaScriptMode.XmImportCreation,
					ChangeObjectType.Schema);
			}
		}

		/// <summary>
		/// Mirrors GetScripts for uninstalling, skipping protected objects; it registers no
		/// relations.
		/// </summary>
		public override IEnumerable<SchemaChangeScript> GetUninstallScripts()
		{
			// A null ObjectId becomes Guid.Empty for the protection checks.
			var classId = _change.ObjectId.GetValueOrDefault();
			// A protected class that is not customizable yields no uninstall scripts at all.
			if(ProtectedObjectsChecker.IsClassProtected(classId) && !ProtectedObjectsChecker.IsClassCustomizable(classId)) // custom class (pickup or dd) is customizable
				yield break;
			var isPickup = SchemaService.PickupExists(_change.SchemaName);

			// The definition script is named ScriptName plus "_uninstall", e.g.
			// "Orders_update_uninstall", and its mode follows the install operation.
			if (PrepareUninstallDdScript())
			{
				yield return new SchemaChangeScript(CurrentStream,
					isPickup ? SchemaScriptType.Pickup : SchemaScriptType.DataDefinition,
					ScriptName + "_uninstall",
					_change.Operation == ConfigurationProjectChangeOperation.Update
						? SchemaScriptMode.XmImportCreation
						: SchemaScriptMode.None,
					ChangeObjectType.Schema);
			}

			var relationChangeDetails = _change.SubChange.Where(c => c.AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.DataDefinitionRelation);
			foreach (var relationChangeDetail in relationChangeDetails)
			{
				if(ProtectedObjectsChecker.IsRelationProtected(relationChangeDetail.Id))
					continue;
				// Relation details with no uninstall counterpart are skipped.
				var relationChangeDetailUninstall = relationChangeDetail.GetUninstallChange();
				if (relationChangeDetailUninstall == null)
					continue;

				PrepareRelationScript(relationChangeDetailUninstall);
				// The script is built from the uninstall detail, but the name suffix follows the
				// install operation while the mode follows the uninstall operation, so the two can
				// disagree.
				yield return new SchemaChangeScript(CurrentStream,
					SchemaScriptType.DataDefinitionRelation,
					relationChangeDetail.Data + relationChangeDetail.Operation switch
					{
						ConfigurationProjectChangeOperation.Update when !relationChangeDetail.FullExport => "_update_uninstall",
						ConfigurationProjectChangeOperation.Update when relationChangeDetail.FullExport => "_create_uninstall",
						ConfigurationProjectChangeOperation.Create => "_create_uninstall",
						ConfigurationProjectChangeOperation.Delete => "_delete_uninstall",
						_ => throw new ArgumentOutOfRangeException()
					},
					relationChangeDetailUninstall.Operation == ConfigurationProjectChangeOperation.Delete
						? SchemaScriptMode.None
						: SchemaScriptMode.XmImportCreation,
					ChangeObjectType.Schema);
			}
		}

		/// <summary>
		/// Records every external relation of a created or fully exported definition as owned by
		/// the current change, taking ownership from any change that registered it before.
		/// </summary>
		private void RegisterRelationScriptsForNewDd()
		{
			if(_change.Operation == ConfigurationProjectChangeOperation.Delete ||
				(_change.Operation == ConfigurationProjectChangeOperation.Update && !_change.FullExport))
				return;

			var dd = SchemaService.GetDataDefinitionByName(_change.SchemaName);

			// Relations from internal schemas and those reached through attributes of Transaction
			// classes are excluded.
			var relations = dd.RelatedAttributesTable
				.Where(a => !a.ImplementedRelation.IsInternalSchema && a.BelongsToSchemaObjectClass.ClassType != ObjectClassType.Transaction)
				.Select(a => a.ImplementedRelation);

			foreach(var relation in relations)
			{
				// When a relation is already registered, it is removed from its previous owner's
				// list before reassignment. If the same relation appears twice for one change, it
				// is removed and re-added, so the list holds it once.
				if (_relationIdToChangeId.ContainsKey(relation.ID))
				{
					_changeIdToRelationIds[_relationIdToChangeId[relation.ID]].Remove(relation.ID);
					_relationIdToChangeId[relation.ID] = _change.Id;
				}
				else
				{
					_relationIdToChangeId.Add(relation.ID, _change.Id);
				}
				
				if (!_changeIdToRelationIds.ContainsKey(_change.Id))
				{
					_changeIdToRelationIds.Add(_change.Id, new List<Guid>());
				}

				_changeIdToRelationIds[_change.Id].Add(relation.ID);
			}
		}

		/// <summary>
		/// Yields one relation creation script per relation this change still owns after all
		/// registrations.
		/// </summary>
		public override IEnumerable<SchemaChangeScript> GetFinalScripts()
		{
			if (_changeIdToRelationIds.ContainsKey(_change.Id))
			{
				foreach (var relationId in _changeIdToRelationIds[_change.Id])
				{
					var relation = SchemaService.GetRelationById(relationId);

					InitNewXmlWriter();
					var relationExporter = new RelationExporter(Writer);
					relationExporter.SaveCreateSchema(relation);
					Writer.Flush();

					// ForcedScriptNumber carries the change's major, minor and build numbers for
					// these scripts.
					yield return new SchemaChangeScript(CurrentStream,
						SchemaScriptType.Relation,
						relation.Name + "_create",
						SchemaScriptMode.None, ChangeObjectType.Schema)
					{
						ForcedScriptNumber = (_change.SchemaScriptMajor, _change.SchemaScriptMinor, _change.SchemaScriptBuild)
					};
				}
			}
		}

		/// <summary>
		/// Writes one relation script into a new writer; apart from a deletion, the relation must
		/// exist or an ArgumentException is thrown.
		/// </summary>
		private void PrepareRelationScript(ConfigurationProjectChangeDetails relationChangeDetail)
		{
			IRelation relation = null;
			if (relationChangeDetail.Operation != ConfigurationProjectChangeOperation.Delete)
			{
				relation = SchemaService.GetRelationById(relationChangeDetail.Id);
				if (relation is null)
				{
					throw new ArgumentException($"Cannot generate script for relation with id {relationChangeDetail.Id}, no relation found with this id.");
				}
			}

			InitNewXmlWriter();
			var relationExporter = new RelationExporter(Writer);
			switch (relationChangeDetail.Operation)
			{
				// A partial update exports only the differences described by the detail, while a
				// full export or a create writes the whole relation.
				case ConfigurationProjectChangeOperation.Update when !relationChangeDetail.FullExport:
					relationExporter.SaveUpdateSchema(relation, relationChangeDetail);
					break;
				case ConfigurationProjectChangeOperation.Update when relationChangeDetail.FullExport:
				case ConfigurationProjectChangeOperation.Create:
					relationExporter.SaveCreateSchema(relation);
					break;
				case ConfigurationProjectChangeOperation.Delete:
					// Deletion needs no live relation, only the id and the Data value.
					relationExporter.SaveDeletion(relationChangeDetail.Id, relationChangeDetail.Data);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
			Writer.Flush();
		}

		/// <summary>
		/// Writes the definition script and returns whether it holds a schema change. The writer is
		/// started and flushed even when it returns false.
		/// </summary>
		private bool PrepareDdScript()
		{
			var haveSchemaChange = true;
			IDataDefinition dd = null;
			if (_change.Operation != ConfigurationProjectChangeOperation.Delete)
			{
				dd = SchemaService.GetDataDefinitionByName(_change.SchemaName);
				if (dd is null)
				{
					throw new ArgumentException("Cannot generate script for data definition " + _change.SchemaName + ", no data definition found with this name.");
				}
			}

			InitNewXmlWriter();
			var ddExporter = new DataDefinitionExporter(Writer);

			switch (_change.Operation)
			{
				case ConfigurationProjectChangeOperation.Update when !_change.FullExport:
					// Returns false when every sub-change is a relation or the definition itself,
					// or when there are none. A single attribute change makes it true.
					if (_change.SubChange.Any(c => c.AffectedArtifactType != ConfigurationProjectChangeAffectedArtifactType.DataDefinitionRelation &&
						c.AffectedArtifactType != ConfigurationProjectChangeAffectedArtifactType.SchemaDataDefinition))
					{
						ddExporter.SaveUpdateSchema(dd, _change.SubChange);
					}
					else
					{
						haveSchemaChange = false;
					}
					break;
				case ConfigurationProjectChangeOperation.Update when _change.FullExport:
				case ConfigurationProjectChangeOperation.Create:
					ddExporter.SaveCreateSchema(dd);
					break;
				case ConfigurationProjectChangeOperation.Delete:
					// Deletion uses ObjectId and SchemaName, so the definition need not exist
					// anymore.
					ddExporter.SaveDeletion(_change.ObjectId, _change.SchemaName);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
			Writer.Flush();
			return haveSchemaChange;
		}

		/// <summary>
		/// Writes the definition's uninstall script and returns true only if one was actually
		/// produced.
		/// </summary>
		private bool PrepareUninstallDdScript()
		{
			// either schema or attribute or relation has been changed
			var haveUninstallWork = false;
			// get original data definition
			IDataDefinition? dd = null;
			if (_change.Operation != ConfigurationProjectChangeOperation.Delete)
			{
				dd = SchemaService.GetDataDefinitionByName(_change.SchemaName);
				if (dd is null)
				{
					throw new ArgumentException("Cannot generate script for data definition " + _change.SchemaName + ", no data definition found with this name.");
				}
			}

			InitNewXmlWriter();
			var ddExporter = new DataDefinitionExporter(Writer);
			var classId = _change.ObjectId.GetValueOrDefault();

			switch (_change.Operation)
			{
				case ConfigurationProjectChangeOperation.Update when !_change.FullExport:
					// Relation changes, changes to the definition itself and changes to protected
					// attributes (checked by class id and Data) are removed before the rest are
					// turned into their uninstall counterparts.
					var changedDetails = ConfigurationProjectChangeDetails.GetUninstallChangesFromInstallChanges(_change.SubChange.Where(c => c.AffectedArtifactType != ConfigurationProjectChangeAffectedArtifactType.DataDefinitionRelation &&
						c.AffectedArtifactType != ConfigurationProjectChangeAffectedArtifactType.SchemaDataDefinition &&
						!(c.AffectedArtifactType == ConfigurationProjectChangeAffectedArtifactType.DataDefinitionAttribute && ProtectedObjectsChecker.IsAttributeProtected(classId, c.Data)))).ToArray();

					// With nothing left to reverse, no script is produced.
					if (changedDetails.Length == 0)
						break;

					ddExporter.SaveUpdateSchema(dd, changedDetails);
					haveUninstallWork = true;
					break;
				case ConfigurationProjectChangeOperation.Update when _change.FullExport:
				case ConfigurationProjectChangeOperation.Create:
					// there is no way to 'delete' them, we could only 'update' them on uninstall, but it makes not sense.
					if(ProtectedObjectsChecker.IsClassProtected(classId)) // protected pickup or dd can't be deleted
						break;

					ddExporter.SaveDeletion(_change.ObjectId, _change.SchemaName);
					haveUninstallWork = true;
					break;
				case ConfigurationProjectChangeOperation.Delete:
					// A deleted definition is not restored on uninstall.
					break; // do nothing
				default:
					throw new ArgumentOutOfRangeException();
			}
			Writer.Flush();

			return haveUninstallWork;
		}

		/// <summary>
		/// SchemaName plus a suffix chosen by operation, e.g. "Orders" gives "Orders_update" for a
		/// partial update, while a full export or a create gives "Orders_create".
		/// </summary>
		private string ScriptName
		{
			get 
			{
				var scriptName = _change.SchemaName;
				var prefix = _change.Operation switch
				{
					ConfigurationProjectChangeOperation.Update when !_change.FullExport => "_update",
					ConfigurationProjectChangeOperation.Update when _change.FullExport => "_create",
					ConfigurationProjectChangeOperation.Create => "_create",
					ConfigurationProjectChangeOperation.Delete => "_delete",
					_ => throw new ArgumentOutOfRangeException()
				};

				return scriptName + prefix;
			}
		}
	}
}
