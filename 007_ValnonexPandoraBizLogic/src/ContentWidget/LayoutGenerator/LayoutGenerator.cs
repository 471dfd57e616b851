using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget;
using Valnonex.Persistence.Contracts;
using Newtonsoft.Json;

namespace Valnonex.Pandora.BizLogic.ContentWidget.LayoutGenerator
{
	public class LayoutGenerator : ILayoutGeneratorService
	{
		private readonly IContentWidgetCommonService _contentWidgetCommonService;
		private readonly IContentWidgetTemplateService _contentWidgetTemplateService;
		private readonly ISchemaService _schemaService;
		private readonly IPandoraUserProfile _userProfile;
		
		/// <summary>
		/// Maps an attribute's data type to its starting dialog control. Types missing here get no
		/// control at all, because GetCiRelatedClassesContent filters on ContainsKey and
		/// GenerateControl indexes this dictionary directly. GenerateControl may still replace the
		/// name, for example with text-area, rich-text-box or enum-picker.
		/// </summary>
		private readonly Dictionary<DataType, string> _editControlsMapper = new Dictionary<DataType, string>
		{
			{ DataType.Ansistr, "edit" },
			{ DataType.Unicode, "edit" },
			{ DataType.Signed32, "numeric-edit" },
			{ DataType.Time, "date-picker" },
			{ DataType.Signed8, "numeric-edit" },
			{ DataType.Signed16, "numeric-edit" },
			{ DataType.Clob, "text-area" },
			{ DataType.Bool, "checkbox" },
			{ DataType.Unsigned32, "numeric-edit" },
			{ DataType.Guid, "edit" },
			{ DataType.Currency, "currency" },
			{ DataType.Price, "currency" }
		};
		/// <summary>
		/// Preview counterpart of the edit map, holding read-only literal controls. It has the same
		/// keys, so dialogs and previews include the same attribute types.
		/// </summary>
		private readonly Dictionary<DataType, string> _viewControlsMapper = new Dictionary<DataType, string>
		{
			{ DataType.Ansistr, "text-literal" },
			{ DataType.Unicode, "text-literal" },
			{ DataType.Signed32, "text-literal" },
			{ DataType.Time, "datetime-literal" },
			{ DataType.Signed8, "text-literal" },
			{ DataType.Signed16, "text-literal" },
			{ DataType.Clob, "text-literal" },
			{ DataType.Bool, "boolean-literal" },
			{ DataType.Unsigned32, "text-literal" },
			{ DataType.Guid, "text-literal" },
			{ DataType.Currency, "currency-literal" },
			{ DataType.Price, "currency-literal" }
		};
		
		public LayoutGenerator(
			IContentWidgetCommonService contentWidgetCommonService,
			IContentWidgetTemplateService contentWidgetTemplateService,
			ISchemaService schemaService,
			IPandoraUserProfile userProfile
		)
		{
			_contentWidgetCommonService = contentWidgetCommonService;
			_contentWidgetTemplateService = contentWidgetTemplateService;
			_schemaService = schemaService;
			_userProfile = userProfile;
		}

		/// <summary>
		/// Generate layout for Dialog Widgets
		/// </summary>
		/// <param name="uiInfo">Information about object that will be used for dialog</param>
		/// <param name="widgetId">ID of widget to that will be used for generating layout template</param>
		public void GenerateDialogLayout(GenerateUiInfo uiInfo, Guid widgetId) => GenerateLayout(uiInfo, widgetId, true);

		/// <summary>
		/// Generate layout for Preview Widgets
		/// </summary>
		/// <param name="uiInfo">Information about object that will be used for preview generation</param>
		/// <param name="widgetId">ID of widget to that will be used for generating layout template</param>
		public void GeneratePreviewLayout(GenerateUiInfo uiInfo, Guid widgetId) => GenerateLayout(uiInfo, widgetId, false);

		/// <summary>
		/// Common logic for Layout generation
		/// </summary>
		/// <param name="uiInfo">Information about object</param>
		/// <param name="widgetId">ID of widget to that will be used for generating layout template</param>
		/// <param name="forDialog">Indicates <paramref name="widgetId"/> for Nodial or Preview widgets</param>
		private void GenerateLayout(GenerateUiInfo uiInfo, Guid widgetId, bool forDialog)
		{
			// Only configuration items get a generated layout, and the caller can opt out with
			// NotGenerateLayoutTemplate. In both cases nothing is read or written.
			if (uiInfo.DataEntityType != "ci" || uiInfo.NotGenerateLayoutTemplate)
			{
				return;
			}

			// Empty placeholder container for non-visual controls, at full width (flex 12) in row
			// 0, column 0.
			var nonVisualControls = GenerateLayoutItem("mx-layout-container", "layout-container-nonvisual", 1, Array.Empty<LayoutItem>(), new Dictionary<string, object>
			{
				{ "positionRow", 0 },
				{ "sizeX", 1 },
				{ "sizeY", 1 },
				{ "positionCol", 0 },
				{ "flex", 12 },
				{ "ng-if", true }
			});
				
			// Id and TemplateId are copied from the widget's current template, so the generated
			// content is sent under the same identifiers.
			var widgetDto = _contentWidgetCommonService.GetWidgetTemplate(widgetId);
			// The single view is built from the attribute container, and the data model extensions
			// are stored as a JSON string rather than an object.
			var contentWidgetTemplateInfo = new ContentWidgetTemplateInfo
			{
				Id = widgetDto.Template.Id,
				TemplateId = widgetDto.Template.TemplateId,
				WidgetId = widgetId,
				WidgetType = forDialog ? ContentWidgetType.EntityDialog : ContentWidgetType.EntityPreview,
				CustomizationLevel = CustomizationLevel.TemplateOnly,
				Localizations = Array.Empty<Contracts.Internationalization.LocalizationString>(),
				NonVisualControls = nonVisualControls,
				Translations = Array.Empty<Contracts.Internationalization.LocalizationInfoItem>(),
				DataModelExtensions = JsonConvert.SerializeObject(GetDataModelExtensions(widgetId, uiInfo.ConfigurationItem)),
				Views = new []
				{
					GenerateViewPage(GetCiRelatedClassesContent(uiInfo.ConfigurationItem, forDialog), forDialog)
				}
			};

			var updatedWidgetInfo = _contentWidgetTemplateService.Update(contentWidgetTemplateInfo);
			// If Update returns null, the locally built info is published instead, so Publish
			// always receives a template.
			_contentWidgetTemplateService.Publish(updatedWidgetInfo ?? contentWidgetTemplateInfo);
		}

		/// <summary>
		/// Build Layout Items for Control Items
		/// </summary>
		/// <param name="ciName">InternalName of Configuration Item</param>
		/// <param name="forDialog"><see langword="true"/> for Nodial Widgets and <see langword="false"/> for Preview Widgets</param>
		/// <returns>Layout Item</returns>
		private LayoutItem GetCiRelatedClassesContent(string ciName, bool forDialog)
		{
			// ciName is the configuration item's internal name. Its type info supplies the base
			// class and the related classes whose attributes become controls.
			var ciInfo = _schemaService.GetType(ciName);

			var schemaObjectAttrList = new List<LayoutAttributeSchemaWrapper>();

			// base class attributes
			
			var baseClassInfo = _schemaService.GetClass(ciInfo.BaseClass.InternalName);
			// Base-class attributes come first, so they get the lowest control indexes. Each
			// wrapper keeps its class's internal name, which later forms the middle part of the
			// binding path and of the control name.
			schemaObjectAttrList.AddRange(baseClassInfo.Attributes.Select(attr => new LayoutAttributeSchemaWrapper(ciInfo.BaseClass.InternalName, attr)));
			// Only relations of type ReferenceFieldSource or BaseFieldSource become pickers or
			// links; other relations are dropped.
			schemaObjectAttrList.AddRange(baseClassInfo.Relations
				.Where(r => r.RelationType == RelationType.ReferenceFieldSource || r.RelationType == RelationType.BaseFieldSource)
				.Select(attr => new LayoutAttributeSchemaWrapper(ciInfo.BaseClass.InternalName, attr)));

			// related classes attributes

			var relatedClasses = ciInfo.RelatedClasses
				.Where(rc => rc.Id != ciInfo.BaseClass.Id && rc.Cardinality == Cardinality.OneToOne && rc.InternalName != "SPSCommonClassBase")
				.Select(rc => rc.InternalName);

			// Related classes are taken only when they are one-to-one, are not the base class
			// itself (matched by Id) and are not SPSCommonClassBase. The query is lazy, so it runs
			// here, in the order RelatedClasses gives.
			foreach (var internalName in relatedClasses)
			{
				var relatedClassInfo = _schemaService.GetClass(internalName);
				schemaObjectAttrList.AddRange(relatedClassInfo.Attributes.Select(attr => new LayoutAttributeSchemaWrapper(internalName, attr)));
				// Same relation filter as for the base class, written as a switch.
				schemaObjectAttrList.AddRange(relatedClassInfo.Relations.Where((RelationSchema r) =>
				{
					switch (r.RelationType)
					{
						case RelationType.ReferenceFieldSource:
						case RelationType.BaseFieldSource:
							return true;
						default:
							return false;
					}
				}).Select((RelationSchema attr) => new LayoutAttributeSchemaWrapper(internalName, attr)));
			}

			// The new grid has flex sizing and no direction. Rows are added below only when some
			// attribute needs them.
			var grid = new LayoutGrid();
			var childrenLayoutItems = new List<LayoutItem>();

			// Either variable may stay null when no item of its kind exists, which is why the cell
			// lookups below use ?.
			LayoutGridRow shortsRow = null;
			LayoutGridCell longsCell = null;

			// create a row with two cells to store short attributes
			if (schemaObjectAttrList.Exists(attrWrap => !(attrWrap.Attribute?.Datatype == DataType.Clob) && !(attrWrap.Attribute?.Length > 499)))
			{
				// An item counts as short unless it is Clob or longer than 499. Relations have no
				// Attribute, so both null comparisons are false and relations always land in the
				// short row, which gets two flexible cells.
				shortsRow = grid.AddRow(LayoutGridFlex.Flex);
				shortsRow.AddCell(LayoutGridFlex.Flex);
				shortsRow.AddCell(LayoutGridFlex.Flex);
			}

			// create cell to store long attributes
			if (schemaObjectAttrList.Exists(attrWrap => attrWrap.Attribute?.Datatype == DataType.Clob || attrWrap.Attribute?.Length > 499))
			{
				// All long attributes share one fixed-size row holding a single flexible cell,
				// placed below the short row.
				longsCell = grid.AddRow(LayoutGridFlex.FixedSize).AddCell(LayoutGridFlex.Flex);
			}

			// Activating index Count (2) is clamped to the last cell, index 1, so the first
			// ActivateNextCell wraps to cell 0. Short controls then go to cells 0, 1, 0, 1 and
			// form two columns.
			shortsRow?.ActivateCell(shortsRow.Cells.Count());

			// Relations always pass, while attributes pass only when the mode's map has their
			// type, so the lookup in GenerateControl cannot miss. idx counts filtered items only.
			// The conditional calls ActivateNextCell only for short items, so long items do not
			// disturb the alternation; this relies on Select running in list order inside
			// AddRange.
			childrenLayoutItems.AddRange(schemaObjectAttrList
				.Where(attrWrap => attrWrap.IsRelation || (forDialog ? _editControlsMapper.ContainsKey(attrWrap.Attribute.Datatype) : _viewControlsMapper.ContainsKey(attrWrap.Attribute.Datatype)))
				.Select((attrWrap, idx) => GenerateControl(attrWrap, idx, ciInfo.InternalName, (attrWrap.Attribute?.Datatype == DataType.Clob || attrWrap.Attribute?.Length > 499) ? longsCell : shortsRow?.ActivateNextCell(), forDialog)));

			// The grid is serialized only after every control has been assigned. Each control
			// points to its cell through layout-grid-cell-id, which holds the cell's Id.
			var gridLayoutItem = GenerateLayoutItem("mx-layout-grid", "layout-grid0", 13, childrenLayoutItems.ToArray(), new Dictionary<string, object>
			{
				{ "cells-definition", grid.ToJsonObject() }
			});

			// sizeY divides by 2 as integers before dividing by 1.25. For 7 controls, 7 / 2 = 3
			// and 3 / 1.25 = 2.4, rounded up to 3; for 1 control the result is 0.
			var attributesContainerItem = GenerateLayoutItem("mx-layout-container", "layout-container0", 1, new[] { gridLayoutItem }, new Dictionary<string, object>
			{
				{ "positionRow", 0 },
				{ "mode", "layout_container_mode_panel" },
				{ "hide-if-empty", false },
				{ "sizeX", 10 },
				{ "sizeY", Convert.ToInt32(Math.Ceiling(childrenLayoutItems.Count / 2 / 1.25)) }
			});

			return attributesContainerItem;
		}

		/// <summary>
		/// Build <see cref="LayoutItem"/> for <paramref name="attr"/>
		/// </summary>
		/// <param name="attr">Target Schema Object</param>
		/// <param name="itemIndex">Index of schema object in list</param>
		/// <param name="rootClassName">InternalName of Root Class</param>
		/// <param name="cell">Grid Cell that will be used as layout storage</param>
		/// <param name="forDialog">Indicates target widget for generating for Nodial or Preview</param>
		private LayoutItem GenerateControl(LayoutAttributeSchemaWrapper attr, int itemIndex, string rootClassName, LayoutGridCell cell, bool forDialog)
		{
			// Attribute is null for relations, so every attrSchema access below sits in a branch
			// that only attributes reach.
			var attrSchema = attr.Attribute;

			var controlName = "";

			if (attrSchema != null)
			{
				// Starting control from the mode's map. Relations keep the empty name until it is
				// replaced below.
				controlName = forDialog ? _editControlsMapper[attrSchema.Datatype] : _viewControlsMapper[attrSchema.Datatype];
			}

			// cell is never null here, because a row of each kind exists whenever an item of that
			// kind is in the list.
			var properties = new Dictionary<string, object>
			{
				{ "label", attr.IsRelation ? attr.Relation.DisplayNameLeft : attrSchema.DisplayName },
				{ "label-position", "top" },
				{ "layout-grid-cell-id", cell.Id }
			};

			// The binding key is value unless a case below switches it to ng-model.
			var fieldValueName = "value";
			if (attr.IsRelation)
			{
				// Dialog controls use kebab-case property keys and preview controls use camelCase,
				// both here and for pickup classes.
				properties.Add(forDialog ? "entity-class-name" : "entityClassName", attr.Relation.ClassRight.InternalName);
				if (attr.Relation.RelationType == RelationType.ReferenceFieldSource)
				{
					// ReferenceFieldSource relations are marked required; BaseFieldSource
					// relations are not.
					properties.Add("required", true);
				}

				// Relations end as a picker in dialogs and as a link in previews, whatever the
				// type map gave.
				controlName = forDialog ? "object-picker" : "object-link";
			}
			else if (forDialog)
			{
				// Dialog-only attribute rules: non-nullable attributes are required, and a
				// non-empty default value is passed on.
				if (!attrSchema.AllowNull)
				{
					properties.Add("required", true);
				}
				if (!string.IsNullOrEmpty(attrSchema.DefaultValue))
				{
					properties.Add("default", attrSchema.DefaultValue);
				}
				// Pickup attributes become enum pickers before any type-specific handling, so the
				// switch does not run for them.
				if (attrSchema.IsPickup)
				{
					controlName = "enum-picker";
					properties.Add("entity-class-name", attrSchema.PickupClass.InternalName);
				}
				else
				{
					switch (attrSchema.Datatype)
					{
						case DataType.Ansistr:
							// For Ansistr, a positive Length becomes ng-maxlength. HTML content
							// takes priority over length, and above 499 characters text-area
							// replaces edit, matching the long-cell rule.
							if (attrSchema.Length > 0)
							{
								properties.Add("ng-maxlength", attrSchema.Length);
							}
							controlName = attrSchema.ContainsHtml ? "rich-text-box" : attrSchema.Length > 499 ? "text-area" : "edit";
							break;
						// Date-time and boolean controls bind through ng-model instead of value.
						// Date pickers also get display-mode full.
						case DataType.Time:
							fieldValueName = "ng-model";
							properties.Add("display-mode", "full");
							break;
						case DataType.Bool:
							fieldValueName = "ng-model";
							break;
						case DataType.Clob:
							// Clob keeps the text-area from the map unless it holds HTML.
							if (attrSchema.Length > 0)
							{
								properties.Add("ng-maxlength", attrSchema.Length);
							}

							if (attrSchema.ContainsHtml)
							{
								controlName = "rich-text-box";
							}

							break;
						case DataType.Signed8:
						case DataType.Signed16:
						case DataType.Signed32:
						case DataType.Unsigned32:
							// format is the enum member name, for example Signed32.
							properties.Add("format", Enum.GetName(typeof(DataType), attrSchema.Datatype));
							break;
					}
				}
			}
			else
			{
				// Preview rules are checked in order: an HTML Clob becomes html-literal before the
				// pickup check, a pickup becomes enum-literal, and Time gets the fullDate format
				// on its datetime-literal.
				if (attrSchema.Datatype == DataType.Clob && attrSchema.ContainsHtml)
				{
					controlName = "html-literal";
				}
				else if (attrSchema.IsPickup)
				{
					controlName = "enum-literal";
					properties.Add("entityClassName", attrSchema.PickupClass.InternalName);
				}
				else if (attrSchema.Datatype == DataType.Time)
				{
					properties.Add("format", "fullDate");
				}
			}
			
			// The binding path joins root class, data definition and field with dots. For example,
			// root Root, class Base and field Name give Root.Base.Name, while an empty root drops
			// the prefix and leaves Base.Name.
			var propertyName = attr.IsRelation ? attr.Relation.AttributeNameLeft : attrSchema.InternalName;
			properties.Add(fieldValueName, new { type = 1, value = (string.IsNullOrEmpty(rootClassName) ? "" : rootClassName + ".") + attr.DataDefinitionName + "." + propertyName });

			// Names are numbered from 1 in filtered order, so the third item, from class Base with
			// an edit control, becomes edit-Base-3 with tag mx-edit.
			return GenerateLayoutItem($"mx-{controlName}", $"{controlName}-{attr.DataDefinitionName}-{itemIndex + 1}", 4, Array.Empty<LayoutItem>(), properties);
		}

		/// <summary>
		/// Build DataModelExtensions for template
		/// </summary>
		/// <param name="widgetId">Target Widget ID</param>
		/// <param name="entityName">Internal name of CI</param>
		/// <returns>Template DataModelExtensions</returns>
		private static object GetDataModelExtensions(Guid widgetId, string entityName)
		{
			// widgetId is stored as its string form, and the three lists start empty.
			return new
			{
				localVariables = Array.Empty<object>(),
				formGetter = Array.Empty<object>(),
				formSetter = Array.Empty<object>(),
				entity = entityName,
				widgetId = widgetId.ToString()
			};
		}

		/// <summary>
		/// Build ViewPageInfo for target widget
		/// </summary>
		/// <param name="attributesLayoutItem">Root Layout item that built by <see cref="GetCiRelatedClassesContent"/></param>
		/// <param name="forDialog">Indicates for Nodial or Preview Widgets</param>
		/// <returns>Widget View Page</returns>
		private ContentWidgetViewInfo GenerateViewPage(LayoutItem attributesLayoutItem, bool forDialog)
		{
			// The nesting is root container (type 2), then layout row (type 3), then the attribute
			// container.
			var container = GenerateLayoutItem("mx-layout-row", "layout-row1", 3, new[] { attributesLayoutItem });
			var rootContainer = GenerateLayoutItem("mx-layout-container", "root-container", 2, new[] { container });
			// Each call makes a new view Id. Type is 4 for dialogs and 3 for previews, and the
			// view counts as system while the user profile is in development mode.
			var viewPageInfo = new ContentWidgetViewInfo
			{
				HasChanges = true,
				Id = Guid.NewGuid(),
				Key = "GeneralView",
				Position = 0,
				System = _userProfile.IsDevelopmentMode,
				Title = "General",
				Type = forDialog ? 4 : 3,
				Template = rootContainer
			};
			return viewPageInfo;
		}

		/// <summary>
		/// Build Item for Layout template
		/// </summary>
		/// <param name="typeName">LA name of control</param>
		/// <param name="name">ngattr-name</param>
		/// <param name="controlType">configuration_control_type value</param>
		/// <param name="subItems">Inner Layout Items</param>
		/// <param name="properties">Properties for built control</param>
		/// <returns>Layout Item</returns>
		private static LayoutItem GenerateLayoutItem(string typeName, string name, int controlType, LayoutItem[] subItems, Dictionary<string, object> properties = null)
		{
			// name is always the first property, followed by the supplied ones in dictionary
			// order. A null properties argument leaves only name.
			var layoutItemProperties = new List<LayoutItemProperty>
			{
				new LayoutItemProperty("name", name)
			};

			if (properties != null)
			{
				layoutItemProperties.AddRange(properties.Select(p => new LayoutItemProperty(p.Key, p.Value)));
			}

			// Every item gets a fresh Guid and IsSystem true, and subItems is stored as given.
			return new LayoutItem
			{
				Id = Guid.NewGuid(),
				ControlName = typeName,
				IsSystem = true,
				Type = controlType,
				Name = name,
				Properties = layoutItemProperties.ToArray(),
				Items = subItems
			};
		}
	}
}
