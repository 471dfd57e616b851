/*
 * Converts a cached widget record into the contract objects handed out by the content widget
 * layer. ToContentWidgetInfo flattens every widget type into one ContentWidgetInfo summary.
 * ToContentWidgetBase picks a concrete ContentWidgetBase subclass from WidgetType, fills only the
 * fields that subclass carries, then copies a shared set of base properties onto it. Both methods
 * only read the cache item. Any reference-type value they assign directly is shared between the
 * item and the result.
 */
using System;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget;
using Valnonex.Pandora.Contracts.ContentWidget.Widget;

namespace Valnonex.Pandora.BizLogic.ContentWidget.Cache {
    internal static class WidgetCacheExtensions {

        /// <summary>
        /// Expects a non-null item, because its members are read directly. ToContentWidgetBase is
        /// the method that accepts null.
        /// </summary>
        public static ContentWidgetInfo ToContentWidgetInfo(this WidgetCacheItem widgetCacheItem) {
            // Template is always a fresh ContentWidgetTemplateInfo carrying only Id and
            // CustomizationLevel, so a missing template gives Id Guid.Empty and
            // CustomizationLevel.None rather than null. CanDelete is forced true whenever Service
            // is Guid.Empty. For example, an item with an empty Service and CanDelete false still
            // reports true, while an item with a non-empty Service reports its own flag.
            // EntityName is exposed here as Entity.
            return new ContentWidgetInfo() {
                Id = widgetCacheItem.Id,
                IconAdd = widgetCacheItem.IconAdd,
                MergeDisabled = widgetCacheItem.MergeDisabled,
                Name = widgetCacheItem.Name,
                System = widgetCacheItem.System,
                EnablePersonalization = widgetCacheItem.EnablePersonalization,
                IgnoreWorkspace = widgetCacheItem.IgnoreWorkspace,
                Tag = widgetCacheItem.Tag,
                Audience = widgetCacheItem.Audience,
                Template = new ContentWidgetTemplateInfo {
                    Id = widgetCacheItem.Template?.Id ?? Guid.Empty,
                    CustomizationLevel = widgetCacheItem.Template?.CustomizationLevel ?? CustomizationLevel.None,
                },
                WidgetType = widgetCacheItem.WidgetType,
                Applications = widgetCacheItem.Applications,
                HelpSourceType = widgetCacheItem.HelpSourceType,
                HelpValue = widgetCacheItem.HelpValue,
                ViewUrl = widgetCacheItem.ViewUrl,
                Controller = widgetCacheItem.Controller,
                Priority = widgetCacheItem.Priority,
                Purpose = widgetCacheItem.Purpose,
                Entity = widgetCacheItem.EntityName,
                EntityDisplayName = widgetCacheItem.EntityDisplayName,
                EntityIcon = widgetCacheItem.EntityIcon,
                EntityColor = widgetCacheItem.EntityColor,
                AddActionPosition = widgetCacheItem.AddActionPosition,
                ShowOwnership = widgetCacheItem.ShowOwnership,
                ShowAsWizard = widgetCacheItem.ShowAsWizard,
                HideHeaderTitle = widgetCacheItem.HideHeaderTitle,
                NotUseInCreateEditPurposes = widgetCacheItem.NotUseInCreateEditPurposes,
                CanDelete = widgetCacheItem.Service == Guid.Empty || widgetCacheItem.CanDelete,
                VisibleByCondition = widgetCacheItem.VisibleByCondition,
                VisibilityCondition = widgetCacheItem.VisibilityCondition,
                DataQueryId = widgetCacheItem.DataQueryId,
                Entities = widgetCacheItem.Entities,
                FilterExpression = widgetCacheItem.FilterExpression,
                Enabled = widgetCacheItem.Enabled,
                ActivateContextInGlobalSearchByDefault = widgetCacheItem.ActivateContextInGlobalSearchByDefault
            };
        }
        
        /// <summary>
        /// Returns the type-specific widget model. It returns null both for a null item and for a
        /// WidgetType not listed in the switch, so callers must handle null in either case.
        /// </summary>
        public static ContentWidgetBase ToContentWidgetBase(this WidgetCacheItem widgetCacheItem) {
            if (widgetCacheItem == null) {
                return null;
            }


            ContentWidgetBase contentWidget;
            // Each case builds its subclass and fills only the properties that subclass defines.
            // Custom and Nav share ContentWidgetDialog. The Landing type maps to
            // ContentWidgetCustom, while LandingPage maps to ContentWidgetLandingPage.
            switch (widgetCacheItem.WidgetType) {
            case ContentWidgetType.Custom:
            case ContentWidgetType.Nav:
                // The dialog copies CanDelete as stored. It does not apply the rule in
                // ToContentWidgetInfo that an empty Service makes a widget deletable. This is one
                // of the two branches, with Wizard, that copy Service.
                contentWidget = new ContentWidgetDialog {
                    Service = widgetCacheItem.Service,
                    Entity = widgetCacheItem.EntityName,
                    EntityDisplayName = widgetCacheItem.EntityDisplayName,
                    EntityIcon = widgetCacheItem.EntityIcon,
                    EntityColor = widgetCacheItem.EntityColor,
                    AddActionPosition = widgetCacheItem.AddActionPosition,
                    Priority = widgetCacheItem.Priority,
                    Purpose = widgetCacheItem.Purpose,
                    WidgetType = widgetCacheItem.WidgetType,
                    IconAdd = widgetCacheItem.IconAdd,
                    MergeDisabled = widgetCacheItem.MergeDisabled,
                    ShowOwnership = widgetCacheItem.ShowOwnership,
                    ShowAsWizard = widgetCacheItem.ShowAsWizard,
                    HideHeaderTitle = widgetCacheItem.HideHeaderTitle,
                    NotUseInCreateEditPurposes = widgetCacheItem.NotUseInCreateEditPurposes,
                    CanDelete = widgetCacheItem.CanDelete,
                    VisibilityCondition = widgetCacheItem.VisibilityCondition
                };
                break;

            case ContentWidgetType.LandingPage:
                // LandingPage carries no fields beyond the common ones set after the switch.
                contentWidget = new ContentWidgetLandingPage();
                break;

            case ContentWidgetType.List:
                // List widgets get the data query link, the filter expression, the flags for each
                // view kind with their calendar and board settings, and the red, yellow and green
                // filters. Every value is copied as stored, with no defaulting.
                contentWidget = new ContentWidgetList {
                    Entities = widgetCacheItem.Entities,
                    DataQueryId = widgetCacheItem.DataQueryId,
                    FilterExpression = widgetCacheItem.FilterExpression,
                    DefaultView = widgetCacheItem.DefaultView,
                    AutoRefreshInGridEnabled = widgetCacheItem.AutoRefreshInGridEnabled,
                    ActivateContextInGlobalSearchByDefault = widgetCacheItem.ActivateContextInGlobalSearchByDefault,
                    GridViewEnabled = widgetCacheItem.GridViewEnabled,
                    ListViewEnabled = widgetCacheItem.ListViewEnabled,
                    TileViewEnabled = widgetCacheItem.TileViewEnabled,
                    CalendarViewEnabled = widgetCacheItem.CalendarViewEnabled,
                    CalendarSubjectField = widgetCacheItem.CalendarSubjectField,
                    CalendarDescriptionField = widgetCacheItem.CalendarDescriptionField,
                    ShowDayView = widgetCacheItem.ShowDayView,
                    ShowWeekView = widgetCacheItem.ShowWeekView,
                    ShowMonthView = widgetCacheItem.ShowMonthView,
                    CalendarStartDateField = widgetCacheItem.CalendarStartDateField,
                    CalendarEndDateField = widgetCacheItem.CalendarEndDateField,
                    GroupByExtraDimension = widgetCacheItem.GroupByExtraDimension,
                    CalendarShowHolidays = widgetCacheItem.CalendarShowHolidays,
                    CalendarDefaultView = widgetCacheItem.CalendarDefaultView,
                    CalendarExtraDimensionImageColumn = widgetCacheItem.CalendarExtraDimensionImageColumn,
                    CalendarItemColorColumn = widgetCacheItem.CalendarItemColorColumn,
                    CalendarEventIsReadOnlyColumn = widgetCacheItem.CalendarEventIsReadOnlyColumn,
                    CalendarEventIsBackgroundColumn = widgetCacheItem.CalendarEventIsBackgroundColumn,
                    CalendarEventIsWholeDayColumn = widgetCacheItem.CalendarEventIsWholeDayColumn,
                    CalendarExtraDimensionRelation = widgetCacheItem.CalendarExtraDimensionRelation,
                    BoardViewEnabled = widgetCacheItem.BoardViewEnabled,
                    BoardDragAndDropEnabled = widgetCacheItem.BoardDragAndDropEnabled,
                    DefaultBoardGroupingAttribute = widgetCacheItem.DefaultBoardGroupingAttribute,
                    Archived = widgetCacheItem.Archived,
                    LoadOnlyFilteredData = widgetCacheItem.LoadOnlyFilteredData,
                    IsMultiFragment = widgetCacheItem.IsMultiFragment,
                    RedFilter = widgetCacheItem.RedFilter,
                    YellowFilter = widgetCacheItem.YellowFilter,
                    GreenFilter = widgetCacheItem.GreenFilter,
                    ShowArchivedDataToggle = widgetCacheItem.ShowArchivedDataToggle
                };
                break;

            case ContentWidgetType.Wizard:
                // The wizard branch copies Service together with its ServiceOperation,
                // DataDefinition, FinishTitle and ClassDisplayName.
                contentWidget = new ContentWidgetWizard {
                    FinishTitle = widgetCacheItem.FinishTitle,
                    Service = widgetCacheItem.Service,
                    ServiceOperation = widgetCacheItem.ServiceOperation,
                    DataDefinition = widgetCacheItem.DataDefinition,
                    ClassDisplayName = widgetCacheItem.ClassDisplayName
                };
                break;

            case ContentWidgetType.Landing:
                contentWidget = new ContentWidgetCustom {
                    ControlDescriptorId = widgetCacheItem.ControlDescriptorId,
                    Title = widgetCacheItem.Title
                };
                break;

            case ContentWidgetType.New:
                // The New type maps to WidgetInfo. Its own WidgetId is copied separately from the
                // base Id, which is set after the switch.
                contentWidget = new WidgetInfo {
                    WidgetId = widgetCacheItem.WidgetId,
                    Category = widgetCacheItem.Category,
                    CategoryName = widgetCacheItem.CategoryName,
                    Title = widgetCacheItem.Title,
                    Image = widgetCacheItem.Image,
                    MinHeight = widgetCacheItem.MinHeight,
                    MinWidth = widgetCacheItem.MinWidth,
                    Hidden = widgetCacheItem.Hidden,
                    InteractiveFilter = widgetCacheItem.InteractiveFilter,
                    DatasetRelated = widgetCacheItem.DatasetRelated
                };
                break;

            case ContentWidgetType.Template:
                // The Template type maps to ContentWidgetDocumentTemplate, which carries only the
                // skin id and the properties value.
                contentWidget = new ContentWidgetDocumentTemplate {
                    SkinId = widgetCacheItem.SkinId,
                    Properties = widgetCacheItem.Properties
                };
                break;

            default:
                // Unlisted types end up null here and are caught by the check below, so the common
                // assignments never run on a null reference.
                contentWidget = null;
                break;
            }



            if (contentWidget == null) {
                return null;
            }

            // The common base properties are set after the switch so every branch gets them once.
            // Template is assigned as stored, not reduced to Id and CustomizationLevel as in
            // ToContentWidgetInfo. WidgetType is written again here, which covers the branches
            // whose initializers do not set it.
            contentWidget.Id = widgetCacheItem.Id;
            contentWidget.Audience = widgetCacheItem.Audience;
            contentWidget.Name = widgetCacheItem.Name;
            contentWidget.Template = widgetCacheItem.Template;
            contentWidget.Applications = widgetCacheItem.Applications;
            contentWidget.Description = widgetCacheItem.Description;
            contentWidget.Tag = widgetCacheItem.Tag;
            contentWidget.System = widgetCacheItem.System;
            contentWidget.EnablePersonalization = widgetCacheItem.EnablePersonalization;
            contentWidget.IgnoreWorkspace = widgetCacheItem.IgnoreWorkspace;
            contentWidget.WidgetType = widgetCacheItem.WidgetType;
            contentWidget.HelpSourceType = widgetCacheItem.HelpSourceType;
            contentWidget.HelpValue = widgetCacheItem.HelpValue;
            contentWidget.VisibleByCondition = widgetCacheItem.VisibleByCondition;
            contentWidget.Enabled = widgetCacheItem.Enabled;

            return contentWidget;
        }
    }
    }
