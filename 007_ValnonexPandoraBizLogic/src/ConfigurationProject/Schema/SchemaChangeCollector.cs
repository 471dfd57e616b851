/*
 * Compares a new schema object against its previous version and turns the difference into at most
 * one change record of the configuration project. The constructor fixes the operation, then
 * Collect calls AcceptVisitor, which dispatches to one Visit method. That method creates the
 * top-level change in _change and, for updates, calls the matching CollectUpdates overload to
 * attach detail sub-changes. The overloads route property differences through
 * AddChangeDetailsUpdate, which relies on _change already being set. GetChanges is read afterwards
 * and yields the collected change only when it reports content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Valnonex.Pandora.BizLogic.ConfigurationProject.Layout.Exporter;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Schema
{
	public class SchemaChangeCollector : ISchemaObjectVisitor, IChangeCollector
	{
		/// <summary>
		/// Before Collect, or after visiting a plain schema object or an attribute, _change is null
		/// and an empty list comes back. A change that reports no content is dropped as well.
		/// </summary>
		public IList<ConfigurationProjectChangeBase> GetChanges()
		{
			return _change != null && _change.HasContent ? new List<ConfigurationProjectChangeBase> { _change } : new List<ConfigurationProjectChangeBase>();
		}

		public SchemaChangeCollector(SchemaObject newSchemaObject, SchemaObject oldSchemaObject, SchemaChangeType changeType)
		{
			_newSchemaObject = newSchemaObject;
			_oldSchemaObject = oldSchemaObject;
			// Replicated is treated as an ordinary update, so it takes the same comparison path.
			// Any other enum value fails here at construction rather than later during Collect.
			_changeType = changeType switch
			{
				SchemaChangeType.Add => ConfigurationProjectChangeOperation.ADD,
				SchemaChangeType.Update => ConfigurationProjectChangeOperation.UPDATE,
				SchemaChangeType.Replicated => ConfigurationProjectChangeOperation.UPDATE,
				SchemaChangeType.Delete => ConfigurationProjectChangeOperation.DELETE,
				_ => throw new ArgumentOutOfRangeException(nameof(changeType), changeType, null),
			};
		}

		/// <summary>
		/// Without a new object there is nothing current to visit, so the old object is visited
		/// instead, which is the delete path. At least one of the two objects must be non-null.
		/// </summary>
		public void Collect(Valnonex.Pandora.Contracts.ConfigurationProject.ConfigurationProject? project = null)
		{
			if (_newSchemaObject == null)
			{
				_oldSchemaObject.AcceptVisitor(this);
			}
			else
			{
				_newSchemaObject.AcceptVisitor(this);
			}
		}

		/// <summary>
		/// Plain schema objects and attributes produce no top-level change, so _change stays null
		/// for them. Attribute differences are gathered instead while comparing their owning class.
		/// </summary>
		public void VisitSchemaObject(SchemaObject schemaObject)
		{
		}

		public void VisitAttributeSchema(AttributeSchema attributeSchema)
		{
		}

		/// <summary>
		/// A relation is recorded as an update of the data class on its left side, identified by
		/// that class's name and id, whatever the operation. The relation's own add or delete
		/// becomes a sub-change underneath it.
		/// </summary>
		public void VisitRelationSchema(RelationSchema relationSchema)
		{
			SchemaObjectInfo info = relationSchema.ClassLeft;

			_change = new ConfigurationProjectDdChange
			{
				SchemaName = info.InternalName,
				Operation = ConfigurationProjectChangeOperation.UPDATE,
				ObjectId = info.Id,
			};

			switch (_changeType)
			{
				case ConfigurationProjectChangeOperation.UPDATE:
					// The previous version is passed on as a relation, so updating a relation
					// expects the old object to be one too.
					CollectUpdates(relationSchema, _oldSchemaObject as RelationSchema);
					break;

				case ConfigurationProjectChangeOperation.ADD:
					_change.AddSubChange(new ConfigurationProjectSchemaChangeDetails
					{
						AffectedArtifactType = ConfigurationProjectChangeAffectedArtifactType.RELATIONSHIP_TYPE,
						Operation = ConfigurationProjectChangeOperation.ADD,
						SchemaObject = relationSchema
					});
					break;

				case ConfigurationProjectChangeOperation.DELETE:
					_change.AddSubChange(new ConfigurationProjectSchemaChangeDetails
					{
						AffectedArtifactType = ConfigurationProjectChangeAffectedArtifactType.RELATIONSHIP_TYPE,
						Operation = ConfigurationProjectChangeOperation.DELETE,
						SchemaObject = relationSchema
					});
					break;

				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		public void VisitObjectClassSchema(ObjectClassSchema objectClassSchema)
		{
			// Guid.Empty becomes a null ObjectId, so a class without an assigned id carries no
			// identifier in the change.
			_change = new ConfigurationProjectDdChange
			{
				SchemaName = objectClassSchema.InternalName,
				Operation = _changeType,
				ObjectId = objectClassSchema.Id == Guid.Empty ? null : objectClassSchema.Id,
			};

			if (_changeType == ConfigurationProjectChangeOperation.UPDATE)
			{
				// The change must exist before CollectUpdates runs, because every detail is
				// attached to _change.
				CollectUpdates(objectClassSchema);
			}
		}

		public void VisitObjectTypeSchema(ObjectTypeSchema objectTypeSchema)
		{
			// Object types yield a CI change rather than a DD change. The id is normalised the
			// same way as for classes.
			_change = new ConfigurationProjectCiChange
			{
				SchemaName = objectTypeSchema.InternalName,
				Operation = _changeType,
				ObjectId = objectTypeSchema.Id == Guid.Empty ? null : objectTypeSchema.Id,
			};

			if (_changeType == ConfigurationProjectChangeOperation.UPDATE)
			{
				CollectUpdates(objectTypeSchema);
			}
		}

		private void CollectUpdates(RelationSchema newRelationSchema, RelationSchema oldRelationSchema)
		{
			// The old relation may be stored from the opposite side. If its right class is the new
			// left class and its right attribute name equals the new left attribute name, old left
			// and right values are swapped before comparing. Example: old relation A to B with
			// right attribute x, new relation B to A with left attribute x; then old
			// DisplayNameRight is compared with new DisplayNameLeft.
			bool isSameDirection = oldRelationSchema.ClassRight.Id == newRelationSchema.ClassLeft.Id && oldRelationSchema.AttributeNameRight == newRelationSchema.AttributeNameLeft;
			string oldLeftDisplayName = isSameDirection ? oldRelationSchema.DisplayNameRight : oldRelationSchema.DisplayNameLeft;
			string oldRightDisplayName = isSameDirection ? oldRelationSchema.DisplayNameLeft : oldRelationSchema.DisplayNameRight;
			string oldLeftDescription = isSameDirection ? oldRelationSchema.DescriptionRight : oldRelationSchema.DescriptionLeft;
			string oldRightDescription = isSameDirection ? oldRelationSchema.DescriptionLeft : oldRelationSchema.DescriptionRight;
			string oldLeftDisplayExpression = isSameDirection ? oldRelationSchema.DisplayExpressionRight : oldRelationSchema.DisplayExpressionLeft;
			string oldRightDisplayExpression = isSameDirection ? oldRelationSchema.DisplayExpressionLeft : oldRelationSchema.DisplayExpressionRight;

			// Display names count only when the current culture passes IsDefaultLanguage.
			// EnableHistory is not per side, so it is compared directly. Any single differing
			// field yields one BASIC_INFOMATION_SET detail; relations get no finer flags.
			if (newRelationSchema.DescriptionLeft != oldLeftDescription ||
				newRelationSchema.DescriptionRight != oldRightDescription ||
				newRelationSchema.EnableHistory != oldRelationSchema.EnableHistory ||
				(IsDefaultLanguage() && newRelationSchema.DisplayNameLeft != oldLeftDisplayName) ||
				(IsDefaultLanguage() && newRelationSchema.DisplayNameRight != oldRightDisplayName) ||
				newRelationSchema.DisplayExpressionLeft != oldLeftDisplayExpression ||
				newRelationSchema.DisplayExpressionRight != oldRightDisplayExpression
			)
			{
				AddChangeDetailsUpdate(newRelationSchema, () => true, ConfigurationProjectChangeOperationDetails.BASIC_INFOMATION_SET);
			}
		}

		private void CollectUpdates(ObjectClassSchema newClassSchema)
		{
			// Throws when the previous version is not also a class, so the pairing below can rely
			// on both attribute lists.
			if (_oldSchemaObject is not ObjectClassSchema oldClassSchema)
			{
				throw new ArgumentException("Original SchemaObject must be of same type like new SchemaObject");
			}

			CollectCommonUpdates(newClassSchema, oldClassSchema);
			// Adds a detail only when history was toggled. Name, description, protection, display
			// name and expression were already handled by CollectCommonUpdates.
			AddChangeDetailsUpdate(newClassSchema, () => oldClassSchema.EnableHistory != newClassSchema.EnableHistory, ConfigurationProjectChangeOperationDetails.BASIC_INFOMATION_SET | ConfigurationProjectChangeOperationDetails.VERSION_HISTORY_ACTIVATION);

			// Finding added attributes
			var addedAttributesChanges = newClassSchema.Attributes
				.Where(ca => oldClassSchema.Attributes.All(ia => ia.Id != ca.Id))
				.Select(addedAttribute => new ConfigurationProjectSchemaChangeDetails
				{
					AffectedArtifactType = ConfigurationProjectChangeAffectedArtifactType.ATTRIBUTE_TYPE,
					Operation = ConfigurationProjectChangeOperation.ADD,
					SchemaObject = addedAttribute,
				});

			// Finding deleted attributes
			var deletedAttributesChanges = oldClassSchema.Attributes
				.Where(ia => newClassSchema.Attributes.All(ca => ia.Id != ca.Id))
				.Select(deletedAttribute => new ConfigurationProjectSchemaChangeDetails
				{
					AffectedArtifactType = ConfigurationProjectChangeAffectedArtifactType.ATTRIBUTE_TYPE,
					Operation = ConfigurationProjectChangeOperation.DELETE,
					SchemaObject = deletedAttribute,
				});

			// Attributes are matched by Id alone, so a renamed attribute with an unchanged Id
			// counts as updated, not as one delete plus one add.
			_change!.AddSubChanges(addedAttributesChanges);
			_change!.AddSubChanges(deletedAttributesChanges);

			// Finding updated attributes
			var updatedAttributesChanges = oldClassSchema.Attributes
				.Select(ia => new
				{
					Original = ia,
					Current = newClassSchema.Attributes.FirstOrDefault(ca => ia.Id == ca.Id)
				})
				.Where(a => a.Current != null);

			// Only attributes present on both sides reach the per-attribute comparison, where
			// overload resolution picks the AttributeSchema version.
			foreach (var a in updatedAttributesChanges)
			{
				CollectUpdates(a.Current!, a.Original);
			}
		}

		private void CollectUpdates(AttributeSchema newAttributeSchema, AttributeSchema oldAttributeSchema)
		{
			// Flags accumulate with bitwise OR. One attribute therefore yields a single detail
			// whose OperationDetails combine every kind of difference found.
			ConfigurationProjectChangeOperationDetails operationDetails = default;

			if (oldAttributeSchema.Description != newAttributeSchema.Description ||
				oldAttributeSchema.ProtectionLevel != newAttributeSchema.ProtectionLevel ||
				(IsDefaultLanguage() && oldAttributeSchema.DisplayName != newAttributeSchema.DisplayName))
			{
				operationDetails = ConfigurationProjectChangeOperationDetails.BASIC_INFOMATION_SET;
			}

			if (newAttributeSchema.EnableHistory != oldAttributeSchema.EnableHistory)
			{
				operationDetails |= ConfigurationProjectChangeOperationDetails.VERSION_HISTORY_ACTIVATION;
			}

			// An empty new default is normalised to null before comparing. Clearing a default that
			// was null before therefore counts as no change: new "" against old null gives null
			// equal to null.
			var newDefaultValue = !string.IsNullOrEmpty(newAttributeSchema.DefaultValue) ? newAttributeSchema.DefaultValue : null;
			if (newDefaultValue != oldAttributeSchema.DefaultValue)
			{
				operationDetails |= ConfigurationProjectChangeOperationDetails.BASIC_INFOMATION_SET_MANDATORY | ConfigurationProjectChangeOperationDetails.DEFAULT_VALUE_1;
			}

			// Length is compared only when the old attribute's datatype is String or Blob. Double
			// is checked for scale and precision further down, and both checks set the same flag.
			if ((oldAttributeSchema.Datatype == DataType.String || oldAttributeSchema.Datatype == DataType.Blob)
				 && oldAttributeSchema.Length != newAttributeSchema.Length)
			{
				operationDetails |= ConfigurationProjectChangeOperationDetails.LENGTH_PRECISION_VALUE;
			}

			if (oldAttributeSchema.AllowNull != newAttributeSchema.AllowNull)
			{
				operationDetails |= ConfigurationProjectChangeOperationDetails.MINIMUM_MAXIMUM_VALUE;
			}

			if (oldAttributeSchema.Datatype == DataType.Double && (oldAttributeSchema.Scale != newAttributeSchema.Scale || oldAttributeSchema.Precision != newAttributeSchema.Precision))
			{
				operationDetails |= ConfigurationProjectChangeOperationDetails.LENGTH_PRECISION_VALUE;
			}

			if (oldAttributeSchema.LanguageDependent != newAttributeSchema.LanguageDependent)
			{
				operationDetails |= ConfigurationProjectChangeOperationDetails.LANGUAGE_DEPENDENT_ACTIVATION;
			}

			if (newAttributeSchema.ContainsHtml != oldAttributeSchema.ContainsHtml)
			{
				operationDetails |= ConfigurationProjectChangeOperationDetails.HTML_ACTIVATION;
			}

			// Nothing is added when no flag was set, which keeps unchanged attributes out of the
			// change.
			if (operationDetails != default)
			{
				AddChangeDetailsUpdate(newAttributeSchema, () => true, operationDetails);
			}
		}

		private void CollectUpdates(ObjectTypeSchema newTypeSchema)
		{
			// Throws when the previous version is not also an object type, because every
			// comparison below reads oldTypeSchema.
			if (_oldSchemaObject is not ObjectTypeSchema oldTypeSchema)
			{
				throw new ArgumentException("Original SchemaObject must be of same type like new SchemaObject");
			}

			// Finding added related classes
			var addedRelations = newTypeSchema.RelatedClasses.Where(ca => oldTypeSchema.RelatedClasses.All(ia => ia.Id != ca.Id)).Select(
				addedClass =>
				{
					var change = new ConfigurationProjectSchemaChangeDetails
					{
						AffectedArtifactType = ConfigurationProjectChangeAffectedArtifactType.RELATED_CLASS,
						Operation = ConfigurationProjectChangeOperation.ADD,
						Data = addedClass.InternalName
					};

					// The related class id is attached through SetNewID, alongside the internal
					// name held in Data.
					change.SetNewID(addedClass.Id);

					return change;
				}
			);

			// Finding deleted related classes
			var deletedRelations = oldTypeSchema.RelatedClasses.Where(ia => newTypeSchema.RelatedClasses.All(ca => ia.Id != ca.Id)).Select(
				deletedClass =>
				{
					var change = new ConfigurationProjectSchemaChangeDetails
					{
						AffectedArtifactType = ConfigurationProjectChangeAffectedArtifactType.RELATED_CLASS,
						Operation = ConfigurationProjectChangeOperation.DELETE,
						Data = deletedClass.InternalName
					};

					change.SetNewID(deletedClass.Id);

					return change;
				}
			);

			_change!.AddSubChanges(addedRelations);
			_change!.AddSubChanges(deletedRelations);
			CollectCommonUpdates(newTypeSchema, _oldSchemaObject);

			// Numbering is judged by the prefix, and a null, empty or whitespace prefix counts as
			// no numbering. Old "A" with new " " deactivates. Old none with new "B" activates.
			// Both set with different digits or prefix is a numbering change. Both empty leaves
			// opDetails at default, so the first AddChangeDetailsUpdate below adds nothing.
			var oldPrefix = oldTypeSchema.AutoNumbering?.Prefix;
			var newPrefix = newTypeSchema.AutoNumbering?.Prefix;
			var oldHasNulPrefix = string.IsNullOrWhiteSpace(oldPrefix);
			var newHasNulPrefix = string.IsNullOrWhiteSpace(newPrefix);
			var opDetails = default(ConfigurationProjectChangeOperationDetails);

			if (!oldHasNulPrefix && newHasNulPrefix)
			{
				opDetails = ConfigurationProjectChangeOperationDetails.OBJECT_NUMBERING_DEACTIVATION | ConfigurationProjectChangeOperationDetails.PREFIX;
			}
			else if (!newHasNulPrefix)
			{
				if (oldHasNulPrefix)
				{
					opDetails = ConfigurationProjectChangeOperationDetails.OBJECT_NUMBERING_ACTIVATION | ConfigurationProjectChangeOperationDetails.PREFIX;
				}
				else if (newTypeSchema.AutoNumbering!.Digits != oldTypeSchema.AutoNumbering!.Digits || newPrefix != oldPrefix)
				{
					opDetails = ConfigurationProjectChangeOperationDetails.OBJECT_NUMBERING | ConfigurationProjectChangeOperationDetails.PREFIX;
				}
			}

			AddChangeDetailsUpdate(newTypeSchema, () => opDetails != default, opDetails);
			// History reports only switching on: turning EnableHistory off adds no detail here.
			// Archive cleanup below follows the same pattern.
			AddChangeDetailsUpdate(newTypeSchema, () => !oldTypeSchema.EnableHistory && newTypeSchema.EnableHistory, ConfigurationProjectChangeOperationDetails.VERSION_HISTORY_ACTIVATION | ConfigurationProjectChangeOperationDetails.VERSION_HISTORY);
			AddChangeDetailsUpdate(newTypeSchema, () => oldTypeSchema.HistoryExpression != newTypeSchema.HistoryExpression, ConfigurationProjectChangeOperationDetails.VERSION_HISTORY | ConfigurationProjectChangeOperationDetails.VERSION_HISTORY_DEFINITION);
			AddChangeDetailsUpdate(newTypeSchema, () => oldTypeSchema.StateGroup != newTypeSchema.StateGroup, ConfigurationProjectChangeOperationDetails.WORKFLOW_NIVEAU | ConfigurationProjectChangeOperationDetails.WORKFLOW_NIVEAU_DEFINITION);
			// Null and empty state class or attribute names are treated alike by coalescing both
			// to an empty string.
			AddChangeDetailsUpdate(newTypeSchema, () => (oldTypeSchema.StateClassName ?? "") != (newTypeSchema.StateClassName ?? "") || (oldTypeSchema.StateAttributeName ?? "") != (newTypeSchema.StateAttributeName ?? ""), ConfigurationProjectChangeOperationDetails.WORKFLOW | ConfigurationProjectChangeOperationDetails.WORKFLOW_DEFINITION);
			AddChangeDetailsUpdate(newTypeSchema, () => oldTypeSchema.Icon != newTypeSchema.Icon, ConfigurationProjectChangeOperationDetails.ICON_SET | ConfigurationProjectChangeOperationDetails.ICON);
			AddChangeDetailsUpdate(newTypeSchema, () => oldTypeSchema.SupportMultipleCurrencies != newTypeSchema.SupportMultipleCurrencies, ConfigurationProjectChangeOperationDetails.MEHRWAEHRUNGS_ACTIVATION | ConfigurationProjectChangeOperationDetails.SUPPORT_MULTIPLE_CURRENCIES);
			AddChangeDetailsUpdate(newTypeSchema, () => oldTypeSchema.AddActionPosition != newTypeSchema.AddActionPosition, ConfigurationProjectChangeOperationDetails.ADD_POSITION_ACTIVATION | ConfigurationProjectChangeOperationDetails.ADD_POSITION);
			AddChangeDetailsUpdate(newTypeSchema, () => oldTypeSchema.Color != newTypeSchema.Color, ConfigurationProjectChangeOperationDetails.COLOR_SET | ConfigurationProjectChangeOperationDetails.COLOR);
			AddChangeDetailsUpdate(newTypeSchema, () => !oldTypeSchema.ArchiveCleanupEnabled && newTypeSchema.ArchiveCleanupEnabled, ConfigurationProjectChangeOperationDetails.ARCHIVE_CLEANUP_ACTIVATION | ConfigurationProjectChangeOperationDetails.ARCHIVE_CLEANUP_DEFINITION);
			AddChangeDetailsUpdate(newTypeSchema, () => oldTypeSchema.ArchiveCleanupExpression != newTypeSchema.ArchiveCleanupExpression, ConfigurationProjectChangeOperationDetails.ARCHIVE_CLEANUP_DEFINITION | ConfigurationProjectChangeOperationDetails.ARCHIVE_CLEANUP);
		}

		private void CollectCommonUpdates(SchemaObject newSchemaObject, SchemaObject oldSchemaObject)
		{
			// Each check adds its own detail, so several changed fields produce several
			// sub-changes, unlike attributes, which merge their flags into one. The display name
			// here is compared regardless of the current culture.
			AddChangeDetailsUpdate(newSchemaObject, () => oldSchemaObject.InternalName != newSchemaObject.InternalName, ConfigurationProjectChangeOperationDetails.INTERN_NAME_CHANGE_1);
			AddChangeDetailsUpdate(newSchemaObject, () => oldSchemaObject.Description != newSchemaObject.Description, ConfigurationProjectChangeOperationDetails.BASIC_INFOMATION_SET | ConfigurationProjectChangeOperationDetails.NO_SHOW);
			AddChangeDetailsUpdate(newSchemaObject, () => oldSchemaObject.ProtectionLevel != newSchemaObject.ProtectionLevel, ConfigurationProjectChangeOperationDetails.BASIC_INFOMATION_SET | ConfigurationProjectChangeOperationDetails.NOT_CHANGEABLE);
			AddChangeDetailsUpdate(newSchemaObject, () => oldSchemaObject.DisplayName != newSchemaObject.DisplayName, ConfigurationProjectChangeOperationDetails.BASIC_INFOMATION_SET | ConfigurationProjectChangeOperationDetails.ALIAS);
			AddChangeDetailsUpdate(newSchemaObject, () => oldSchemaObject.DisplayExpression != newSchemaObject.DisplayExpression, ConfigurationProjectChangeOperationDetails.BASIC_INFOMATION_SET | ConfigurationProjectChangeOperationDetails.DISPLAY);
		}

		private void AddChangeDetailsUpdate(SchemaObject schemaObject, Func<bool>? comparer, ConfigurationProjectChangeOperationDetails operationDetails)
		{
			// A null comparer means the detail is added unconditionally. Otherwise the lambda runs
			// immediately, so it sees the values at call time.
			if (comparer != null && !comparer())
			{
				return;
			}

			// Classes and object types share the DATA_CLASS artifact type, and any other schema
			// object type throws.
			var affectedArtifactType = schemaObject switch
			{
				AttributeSchema => ConfigurationProjectChangeAffectedArtifactType.ATTRIBUTE_TYPE,
				ObjectClassSchema => ConfigurationProjectChangeAffectedArtifactType.DATA_CLASS,
				ObjectTypeSchema => ConfigurationProjectChangeAffectedArtifactType.DATA_CLASS,
				RelationSchema => ConfigurationProjectChangeAffectedArtifactType.RELATIONSHIP_TYPE,
				_ => throw new ArgumentOutOfRangeException(nameof(schemaObject)),
			};

			_change!.AddSubChange(new ConfigurationProjectPropertyChangeDetails
			{
				OperationDetails = operationDetails,
				AffectedArtifactType = affectedArtifactType,
				Operation = ConfigurationProjectChangeOperation.UPDATE,
				SchemaObject = schemaObject
			});
		}

		private static bool IsDefaultLanguage()
		{
			// The culture matches when its own LCID or its parent's is 9, so a regional culture
			// under that neutral culture also counts. The current thread's culture is read on each
			// call.
			return Thread.CurrentThread.CurrentCulture.LCID == 9 || Thread.CurrentThread.CurrentCulture.Parent.LCID == 9;
		}

		private readonly SchemaObject _newSchemaObject;
		/// <summary>
		/// Set by the Visit methods and null until then. CollectUpdates and AddChangeDetailsUpdate
		/// assume it is already set.
		/// </summary>
		private ConfigurationProjectChangeBase? _change;
		private readonly SchemaObject _oldSchemaObject;
		/// <summary>
		/// Operation derived from the SchemaChangeType in the constructor. Relations use it only to
		/// choose their branch, since their top-level change is an update.
		/// </summary>
		private readonly ConfigurationProjectChangeOperation _changeType;
	}
}
