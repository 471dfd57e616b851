/*
 * Checks a single layout-widget change before it is applied, and returns IsValid true only when no
 * error message was set. Validate admits a change when its type is LayoutWidget or
 * LayoutWidgetStatic, or when its schema name resolves to one of SupportedWidgetTypes. It then
 * requires a non-empty Id before dispatching on the operation. Static changes are checked against
 * localization-string rows and other widgets against rows of their type's main class, both through
 * the database provider. Partial updates carry a JSON array of change items in Data, and
 * ValidateChangeItem checks each one until the first failure.
 */
using System;
using System.Linq;
using Valnonex.Common.Json;
using Valnonex.Pandora.BizLogic.ConfigurationProject.Layout.Exporter;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Pandora.Contracts.ConfigurationProject.Layout;
using Valnonex.Persistence.Contracts;

// ReSharper disable once CheckNamespace
namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Validation
{
	public class LayoutChangeValidation
	{
		private readonly ISchemaService _schemaService;
		private readonly IDbProvider _dbProvider;
		/// <summary>
		/// Built from the same schema service and used only to list a widget type's properties.
		/// </summary>
		private readonly LayoutSchemaHelper _layoutObjectHelper;

		/// <summary>
		/// Widget type ids that make a change acceptable by schema name alone; ValidateDelete also
		/// requires every non-static deletion to match one of them.
		/// </summary>
		public static readonly Guid[] SupportedWidgetTypes = new[]
		{
			new Guid("1F01EEAD-C12E-E511-7382-BC5FF41A70C0"),	// PDRContentWidgetTemplateRelatedCITableType
			new Guid("2E14947D-E01F-E511-9282-60D819B5CE8F"),	// PDRAnnouncementContentWidgetType
			new Guid("798C9416-8DBE-E511-82BA-00248CFE5192"),	// PDRAssetAssistantContentWidgetType
			new Guid("B14A1212-4A68-E511-7882-BC5FF41A70C0"),	// PDRContentWidgetTemplateChartsRelatedCIType
			new Guid("AA33A9AA-EE3D-EF11-47BE-C403A89C6909"),	// PDRContentWidgetTemplateApprovalsViewType
			new Guid("10F83C75-1375-E611-DA9B-847BEB134555"),	// PDRContentWidgetKnowledgeArticleType
			new Guid("211BCE13-6172-E511-CD80-005056AF4337"),	// PDRContentWidgetTemplateTabMenuType
			new Guid("754AF65C-544A-E511-9F82-60D819B5CE8F"),	// PDRContentWidgetExplorerType
			new Guid("9013811A-E4D4-E711-B582-F079595B457A"),	// PDRLinkListContentWidgetType
			new Guid("10D7630F-1B62-E511-6082-F079595B3EC7"),	// PDRContentWidgetTemplateGeneralListViewType
			new Guid("A7D73401-B3D5-E711-1187-7824AF394F88")	// PDRUpdateStatusWidgetType
		};

		/// <summary>
		/// Type name whose main-class table holds the view objects checked for View items.
		/// </summary>
		private const string PdrContentWidgetTemplateViewType = "PDRContentWidgetTemplateViewType";
		/// <summary>
		/// Table queried for localization strings, both by plain ID and by ID attached to a widget
		/// template type.
		/// </summary>
		private const string PdrLocalizationStringClass = "PDRLocalizationStringClass";

		public LayoutChangeValidation(ISchemaService schemaService, IDbProvider dbProvider)
		{
			_schemaService = schemaService;
			_dbProvider = dbProvider;
			_layoutObjectHelper = new LayoutSchemaHelper(_schemaService);
		}

		public ConfigurationProjectValidationResult Validate(ConfigurationProjectChange change)
		{
			// Starts invalid, so a null change returns failure with no message.
			var result = new ConfigurationProjectValidationResult { IsValid = false };

			if (change == null)
				return result;

			var operation = (ConfigurationProjectChangeOperation)change.Operation;
			var type = (ConfigurationProjectChangeArtifactType)change.Type;

			// The && chain checks TypeExists before GetTypeIdByName is called. A LayoutWidget or
			// LayoutWidgetStatic type passes without any schema lookup at all.
			if ((type == ConfigurationProjectChangeArtifactType.LayoutWidget ||
			     type == ConfigurationProjectChangeArtifactType.LayoutWidgetStatic) ||
			    (!string.IsNullOrWhiteSpace(change.SchemaName) &&
			     _schemaService.TypeExists(change.SchemaName) &&
			     SupportedWidgetTypes.Contains(_schemaService.GetTypeIdByName(change.SchemaName))))

			{
				// Every operation, Delete included, needs an Id here; an empty Id skips the
				// dispatch and falls through to the messages below.
				if (change.Id != null && change.Id != Guid.Empty)
				{
					switch (operation)
					{
						case ConfigurationProjectChangeOperation.Add:
							return ValidateAdd(change);

						case ConfigurationProjectChangeOperation.Update:
							return ValidateUpdate(change);

						case ConfigurationProjectChangeOperation.Delete:
							return ValidateDelete(change);

						default:
							return new ConfigurationProjectValidationResult
							{
								IsValid = false,
								ErrorMessage = ConfigurationProjectValidation.GetString("LayoutChangeOperationNotDefined")
							};
					}
				}

				// A static widget's Id names a global string, so its message does not mention the
				// schema name.
				if (type == ConfigurationProjectChangeArtifactType.LayoutWidgetStatic)
				{
					result.ErrorMessage = ConfigurationProjectValidation.GetString("LayoutWidgetGlobalStringIdEmpty");
				}
				else
				{
					result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("LayoutWidgetIdEmptyNotDefined"), change.SchemaName);
				}
			}
			else
			{
				result.ErrorMessage = ConfigurationProjectValidation.GetString("LayoutWidgetTypeEmptyNotSupported");
			}

			return result;
		}

		private ConfigurationProjectValidationResult ValidateAdd(ConfigurationProjectChange change)
		{
			var result = new ConfigurationProjectValidationResult { IsValid = false };

			var type = (ConfigurationProjectChangeArtifactType)change.Type;
			if (type == ConfigurationProjectChangeArtifactType.LayoutWidgetStatic)
			{
				// Validate has already required a non-empty Id, so GetValueOrDefault yields that
				// Id.
				if (!GlobalStringExists(change.Id.GetValueOrDefault()))
				{
					result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("LayoutWidgetGlobalStringNotExist"), change.Id);
				}
			}
			else
			{
				if (!ObjectExists(change.SchemaName, change.Id.GetValueOrDefault()))
				{
					result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("LayoutWidgetNotExist"), change.SchemaName, change.Id);
				}
			}

			result.IsValid = string.IsNullOrWhiteSpace(result.ErrorMessage);
			return result;
		}

		/// <summary>
		/// Resolves the type by name, queries its main class's table for rows whose ID equals
		/// objectId, and reports whether any came back. An unknown type name returns false without
		/// querying the database. Being virtual, the lookup can be replaced by a derived class.
		/// </summary>
		protected virtual bool ObjectExists(string typeName, Guid objectId)
		{
			var type = _schemaService.GetType(typeName);
			if (type == null)
				return false;
			// The Guid is interpolated in its default hyphenated lowercase form inside quotes, for
			// example ID = '3f2504e0-4f89-11d3-9a0c-0305e82c3301'.
			var objectsCount = _dbProvider.GetData(type.MainClass.InternalName, "ID",
				$"ID = '{objectId}'").Rows.Count;

			return objectsCount > 0;
		}

		/// <summary>
		/// Like GlobalStringExists but also requires UsedInTypePDRContentWidgetTemplateType to be
		/// non-null, so a row with that column empty is not found.
		/// </summary>
		protected virtual bool LocalStringExists(Guid id)
		{
			return FragmentExists(PdrLocalizationStringClass,
				$"ID = '{id}' AND UsedInTypePDRContentWidgetTemplateType IS NOT NULL");
		}

		protected virtual bool GlobalStringExists(Guid id)
		{
			return FragmentExists(PdrLocalizationStringClass, $"ID = '{id}'");
		}

		/// <summary>
		/// Counts rows of dataTable matching whereExpression, selecting only the ID column; a
		/// single match counts as existing.
		/// </summary>
		private bool FragmentExists(string dataTable, string whereExpression)
		{
			var objectsCount = _dbProvider.GetData(dataTable, "ID", whereExpression).Rows.Count;

			return objectsCount > 0;
		}

		/// <summary>
		/// A static widget only needs its global string to exist, and Data is not read. Other
		/// widgets on a full export pass with no checks. Otherwise Data must parse to at least one
		/// item, the widget object must exist, and every item must pass ValidateChangeItem.
		/// </summary>
		private ConfigurationProjectValidationResult ValidateUpdate(ConfigurationProjectChange change)
		{
			var result = new ConfigurationProjectValidationResult { IsValid = false };

			if (change == null)
				return result;

			var type = (ConfigurationProjectChangeArtifactType)change.Type;
			if (type == ConfigurationProjectChangeArtifactType.LayoutWidgetStatic)
			{
				if (!GlobalStringExists(change.Id.GetValueOrDefault()))
				{
					result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("LayoutWidgetGlobalStringNotExist"), change.Id);
				}
			}
			else
			{
				if (!change.FullExport)
				{
					// Missing Data and JSON that deserializes to null both become an empty array
					// and fail as an update with no changes.
					var items = string.IsNullOrEmpty(change.Data)
						? Array.Empty<ConfigurationProjectChangeItem>()
						: change.Data.FromJson<ConfigurationProjectChangeItem[]>() ?? Array.Empty<ConfigurationProjectChangeItem>();

					if (items.Length == 0)
					{
						result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("LayoutUpdateNoChanges"), change.SchemaName);
					}
					else
					{
						// The widget type must be valid even in partial update, otherwise the reference in the layout structure can lead to errors.
						if (!ObjectExists(change.SchemaName, change.Id.GetValueOrDefault()))
						{
							result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("LayoutWidgetNotExist"), change.SchemaName, change.Id);

						}
						else
						{
							// Each item's result replaces the running one, so the first failing
							// item's message is returned and later items are not checked.
							foreach (var item in items)
							{
								result = ValidateChangeItem(change.SchemaName, item);
								if(!result.IsValid) break;
							}
						}
					}
				}
			}

			// A full export of a non-static widget writes no message, so it comes out valid here.
			result.IsValid = string.IsNullOrWhiteSpace(result.ErrorMessage);
			return result;
		}

		/// <summary>
		/// Checks one update item against the widget type named by widgetTypeName, where item.Data
		/// carries the item's name and item.Id its object id. View and Resources items accept any
		/// operation but skip the existence check on Delete. WidgetProperty and Audience items
		/// accept only Update, and any other item type is rejected.
		/// </summary>
		private ConfigurationProjectValidationResult ValidateChangeItem(string widgetTypeName,
			ConfigurationProjectChangeItem item)
		{
			var result = new ConfigurationProjectValidationResult { IsValid = false };
			var type = (ConfigurationProjectChangeAffectedArtifactType)item.Type;
			var op = (ConfigurationProjectChangeOperation)item.Operation;

			switch (type)
			{
				case ConfigurationProjectChangeAffectedArtifactType.View:
					{
						if (string.IsNullOrWhiteSpace(item.Data))
						{
							result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("LayoutViewNameEmpty"), item.Data);
							break;
						}

						if (item.Id == null || item.Id == Guid.Empty)
						{
							result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("LayoutViewIdEmpty"), item.Data);
							break;
						}

						// OdmContentView* view types should be validated.
						if (op != ConfigurationProjectChangeOperation.Delete &&
						    !ObjectExists(PdrContentWidgetTemplateViewType, item.Id.GetValueOrDefault()))
						{
							result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("LayoutWidgetViewNotExist"),
								item.Data, item.Id);
							break;
						}
					}
					break;

				// Widget localization
				case ConfigurationProjectChangeAffectedArtifactType.Resources:
					{
						// A deletion may leave Data blank, but the Id is still required for every
						// operation.
						if (op != ConfigurationProjectChangeOperation.Delete &&
						    string.IsNullOrWhiteSpace(item.Data))
						{
							result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("LayoutWidgetLocalizationEmpty"), widgetTypeName);
							break;
						}

						if (item.Id == null || item.Id == Guid.Empty)
						{
							result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("LayoutWidgetLocalizationIdEmpty"),
								widgetTypeName, item.Data);
							break;
						}

						if (op != ConfigurationProjectChangeOperation.Delete &&
						    !LocalStringExists(item.Id.GetValueOrDefault()))
						{
							result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("LayoutWidgetLocalizationNotExist"),
								item.Data, item.Id);
							break;
						}
					}
					break;
				case ConfigurationProjectChangeAffectedArtifactType.WidgetProperty:
					{
						if (op == ConfigurationProjectChangeOperation.Update)
						{
							if (string.IsNullOrWhiteSpace(item.Data))
							{
								result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("LayoutWidgetPropertyNameEmpty"), widgetTypeName);
								break;
							}

							if (item.Id == null || item.Id == Guid.Empty)
							{
								result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("LayoutWidgetPropertyIdEmpty"), item.Data);
								break;
							}

							var properties = _layoutObjectHelper.GetProperties(widgetTypeName);
							// TrueForAll is true on an empty array, so a widget type with no
							// properties rejects every property item; otherwise the item's Id must
							// equal some property's Id.
							var notExists = Array.TrueForAll(properties, prop => prop.Id != item.Id);
							if (notExists)
							{
								result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("LayoutWidgetPropertyNotExist"),
									widgetTypeName, item.Data);
								break;
							}
						}
						else
						{
							result.ErrorMessage = ConfigurationProjectValidation.GetString("LayoutWidgetPropertyNotSupportedOperation");
							break;
						}
					}
					break;
				case ConfigurationProjectChangeAffectedArtifactType.Audience:
					{
						if (op == ConfigurationProjectChangeOperation.Update)
						{
							// Ids of every type that uses the audience class; the widget's type id
							// must be among them.
							var audienceSchemas =
								_schemaService.ClassUsedInTypes("PDRAudienceClass").ToList();

							// The widget is not a valid audience schema.
							if (!audienceSchemas.Contains(_schemaService.GetTypeIdByName(widgetTypeName)))
							{
								result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("LayoutAudienceNotSupported"), widgetTypeName);
								break;
							}
						}
						else
						{
							result.ErrorMessage = ConfigurationProjectValidation.GetString("LayoutAudienceNotSupportedOperation");
							break;
						}
					}
					break;
				default:
					// Any other affected-artifact type, including values outside the enum, is
					// rejected with the no-changes message.
					result.ErrorMessage = ConfigurationProjectValidation.GetString("LayoutUpdateNoChanges");
					break;
			}

			result.IsValid = string.IsNullOrWhiteSpace(result.ErrorMessage);
			return result;
		}

		/// <summary>
		/// Static widgets always pass here. Others need a non-empty Id and a schema name that
		/// resolves to a supported widget type. A LayoutWidget change that Validate admitted on its
		/// type alone therefore still fails if its schema is not in SupportedWidgetTypes.
		/// </summary>
		private ConfigurationProjectValidationResult ValidateDelete(ConfigurationProjectChange change)
		{
			var result = new ConfigurationProjectValidationResult { IsValid = false };

			var type = (ConfigurationProjectChangeArtifactType) change.Type;
			if (type != ConfigurationProjectChangeArtifactType.LayoutWidgetStatic)
			{
				if (change.Id == null || change.Id == Guid.Empty)
				{
					result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("LayoutWidgetIdEmptyNotDefined"), change.SchemaName);
				}
				else if (!_schemaService.TypeExists(change.SchemaName) ||
				         !SupportedWidgetTypes.Contains(_schemaService.GetTypeIdByName(change.SchemaName)))
				{
					result.ErrorMessage = string.Format(ConfigurationProjectValidation.GetString("LayoutWidgetTypeEmptyNotSupported"), change.SchemaName);
				}
			}

			result.IsValid = string.IsNullOrWhiteSpace(result.ErrorMessage);
			return result;
		}
	}
}
