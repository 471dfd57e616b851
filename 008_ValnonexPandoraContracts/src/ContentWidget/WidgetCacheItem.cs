/*
 * Flattens any content widget definition into one wide, settable record that holds the union of
 * every widget kind's fields, grouped into base, list, wizard, custom, email-template and
 * dashboard sets. The ContentWidgetBase constructor copies the shared fields, then a type switch
 * on the runtime widget fills only the group for that kind and leaves every other group at its
 * default. The ContentWidgetInfo constructor runs that same copy first and then overlays
 * Controller, EntityName and ViewUrl. The record also implements ILicensedItem, and the license
 * skip flag is reachable only through that interface.
 */
using System;
using Valnonex.Contracts.Common.Security;
using Valnonex.Pandora.Contracts.ContentWidget.Widget;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Pandora.Contracts.Licensing;
using Newtonsoft.Json;

namespace Valnonex.Pandora.Contracts.ContentWidget
{
    /// <summary>
    /// One instance describes one widget of any kind, so a consumer must read WidgetType to know
    /// which property groups were filled; unfilled groups hold null, zero, false or Guid.Empty, not
    /// a marker.
    /// </summary>
    public class WidgetCacheItem : ILicensedItem
    {
        #region Base Properties

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public ContentWidgetTemplateBase Template { get; set; }
        public bool System { get; set; }
        public bool Enabled { get; set; }
        public ContentWidgetType WidgetType { get; set; }
        public CustomizationLevel CustomizationLevel { get; set; }
        public string Applications { get; set; }
        public Guid Tag { get; set; }
        public bool EnablePersonalization { get; set; }
        public bool IgnoreWorkspace { get; set; }
        public int HelpSourceType { get; set; }
        public string HelpValue { get; set; }
        /// <summary>
        /// Starts as a fresh AudienceInfo, so an item built from a null widget still has a non-null
        /// audience; the ContentWidgetBase constructor replaces it with the source's value, which
        /// may itself be null.
        /// </summary>
        public AudienceInfo Audience { get; set; } = new AudienceInfo();

        #endregion Base Properties

        #region List

        public string EntityName { get; set; }
        public string EntityDisplayName { get; set; }
        public string EntityIcon { get; set; }
        public string EntityColor { get; set; }
        public int AddActionPosition { get; set; }
        public string ViewUrl { get; set; }
        public string Controller { get; set; }
        public int Priority { get; set; }
        public int Purpose { get; set; }
        public string VisibilityCondition { get; set; }
        public bool VisibleByCondition { get; set; }
        public string IconAdd { get; set; }
        public bool MergeDisabled { get; set; }
        public bool ShowOwnership { get; set; }
        public bool ShowAsWizard { get; set; }
        public bool HideHeaderTitle { get; set; }
        public bool NotUseInCreateEditPurposes { get; set; }
        public Guid? RedFilter { get; set; }
        public Guid? YellowFilter { get; set; }
        public Guid? GreenFilter { get; set; }
        public Guid DataQueryId { get; set; }
        public string FilterExpression { get; set; }
        public int DefaultView { get; set; }
        public bool AutoRefreshInGridEnabled { get; set; }
        public bool ActivateContextInGlobalSearchByDefault { get; set; }
        public bool GridViewEnabled { get; set; }
        public bool ListViewEnabled { get; set; }
        public bool TileViewEnabled { get; set; }
        public bool BoardViewEnabled { get; set; }
        public bool BoardDragAndDropEnabled { get; set; }
        public string DefaultBoardGroupingAttribute { get; set; }
        public bool CalendarViewEnabled { get; set; }
        public string CalendarExtraDimensionImageColumn { get; set; }
        public string CalendarDefaultView { get; set; }
        public string CalendarItemColorColumn { get; set; }
        public string CalendarEventIsWholeDayColumn { get; set; }
        public string CalendarEventIsReadOnlyColumn { get; set; }
        public string CalendarEventIsBackgroundColumn { get; set; }
        public string CalendarExtraDimensionRelation { get; set; }
        public string CalendarSubjectField { get; set; }
        public string CalendarDescriptionField { get; set; }
        public string CalendarStartDateField { get; set; }
        public bool ShowDayView { get; set; }
        public bool ShowWeekView { get; set; }
        public bool ShowMonthView { get; set; }
        public bool GroupByExtraDimension { get; set; }
        public string CalendarEndDateField { get; set; }
        public bool CalendarShowHolidays { get; set; }
        /// <summary>
        /// Taken as is from a list widget; it stays null for every other widget kind.
        /// </summary>
        public ContentWidgetEntity[] Entities { get; set; }
        public bool ShowArchivedDataToggle { get; set; }

        #endregion List

        #region Wizard

        public string FinishTitle { get; set; }
        public Guid Service { get; set; }
        public Guid ServiceOperation { get; set; }
        public string DataDefinition { get; set; }
        public string ClassDisplayName { get; set; }

        #endregion Wizard

        #region Custom

        public Guid ControlDescriptorId { get; set; }

        #endregion Custom

        #region Additional

        public LocalizationDataAttribute[] FinishTitleLocalizations { get; set; }
        public bool CanDelete { get; set; }
        public bool IsMultiFragment { get; set; }
        /// <summary>
        /// Implemented explicitly, so it is visible only through an ILicensedItem reference, and
        /// neither constructor sets it; it stays false unless set through the interface.
        /// </summary>
        bool ILicensedItem.SkipLicenseChecking { get; set; }
        public bool Archived { get; set; }

        /// <summary>
        /// Flag for lite list rendering, to prevent perfomance issue.
        /// </summary>
        public bool LoadOnlyFilteredData { get; set; }

        public Guid Signature { get; set; }

        public bool UseInvariantCulture { get; set; }

        #endregion Additional

        #region EmailTemplate EmailTemplateProperties

        /// <summary>
        /// The constructors fill this and SkinId only for a document template widget; every other
        /// kind leaves both null.
        /// </summary>
        public ContentWidgetEmailProperty[] Properties { get; set; }
        public Guid? SkinId { get; set; }

        #endregion EmailTemplate EmailTemplateProperties

        #region Constructors

        /// <summary>
        /// Chains to the ContentWidgetBase constructor first, so the shared fields and the type
        /// switch are set before this body runs; a null argument returns early in both bodies and
        /// leaves an item with only defaults.
        /// </summary>
        public WidgetCacheItem(ContentWidgetInfo contentWidgetInfo) : this((ContentWidgetBase)contentWidgetInfo)
        {
            if (contentWidgetInfo == null)
            {
                return;
            }

            // Runs after the chained copy, so any EntityName the switch set is replaced by
            // contentWidgetInfo.Entity, even when that is null.
            Controller = contentWidgetInfo.Controller;
            EntityName = contentWidgetInfo.Entity;
            ViewUrl = contentWidgetInfo.ViewUrl;
        }

        /// <summary>
        /// Json.NET builds the item through this constructor; when the JSON has no value for the
        /// widgetBase parameter it passes null, the body returns at once, and the settable
        /// properties are then filled from the JSON itself.
        /// </summary>
        [JsonConstructor]
        public WidgetCacheItem(ContentWidgetBase widgetBase)
        {
            if (widgetBase == null)
            {
                return;
            }

            Id = widgetBase.Id;
            Name = widgetBase.Name;
            System = widgetBase.System;
            Enabled = widgetBase.Enabled;
            EnablePersonalization = widgetBase.EnablePersonalization;
            IgnoreWorkspace = widgetBase.IgnoreWorkspace;
            Tag = widgetBase.Tag;
            Audience = widgetBase.Audience;
            // Keeps only the template's Id in a new ContentWidgetTemplateInfo, whatever the source
            // template's type; a source with no template gives a non-null Template whose Id is
            // Guid.Empty, so a null check cannot detect a missing template.
            Template = new ContentWidgetTemplateInfo { Id = widgetBase.Template?.Id ?? Guid.Empty };
            WidgetType = widgetBase.WidgetType;
            Applications = widgetBase.Applications;
            CustomizationLevel = widgetBase.CustomizationLevel;
            HelpSourceType = widgetBase.HelpSourceType;
            HelpValue = widgetBase.HelpValue;
            // VisibleByCondition comes from every kind, while VisibilityCondition is filled only
            // in the dialog case below.
            VisibleByCondition = widgetBase.VisibleByCondition;

            // The runtime type picks one block. Cases are tested from top to bottom, so a type
            // that matches more than one pattern takes the first. A kind with no case, such as
            // ContentWidgetPreview, gets only the shared fields above.
            switch (widgetBase)
            {
                // Copies the view switches, the calendar column names and the red, yellow and
                // green filter ids; this case leaves EntityName, Controller and ViewUrl unset.
                case ContentWidgetList list:
                    Entities = list.Entities;
                    DataQueryId = list.DataQueryId;
                    FilterExpression = list.FilterExpression;
                    DefaultView = list.DefaultView;
                    AutoRefreshInGridEnabled = list.AutoRefreshInGridEnabled;
                    ActivateContextInGlobalSearchByDefault = list.ActivateContextInGlobalSearchByDefault;
                    GridViewEnabled = list.GridViewEnabled;
                    ListViewEnabled = list.ListViewEnabled;
                    TileViewEnabled = list.TileViewEnabled;
                    BoardViewEnabled = list.BoardViewEnabled;
                    BoardDragAndDropEnabled = list.BoardDragAndDropEnabled;
                    CalendarViewEnabled = list.CalendarViewEnabled;
                    CalendarSubjectField = list.CalendarSubjectField;
                    CalendarDescriptionField = list.CalendarDescriptionField;
                    CalendarStartDateField = list.CalendarStartDateField;
                    ShowDayView = list.ShowDayView;
                    ShowWeekView = list.ShowWeekView;
                    ShowMonthView = list.ShowMonthView;
                    GroupByExtraDimension = list.GroupByExtraDimension;
                    CalendarEndDateField = list.CalendarEndDateField;
                    CalendarShowHolidays = list.CalendarShowHolidays;
                    CalendarItemColorColumn = list.CalendarItemColorColumn;
                    CalendarEventIsReadOnlyColumn = list.CalendarEventIsReadOnlyColumn;
                    CalendarEventIsBackgroundColumn = list.CalendarEventIsBackgroundColumn;
                    CalendarEventIsWholeDayColumn = list.CalendarEventIsWholeDayColumn;
                    CalendarDefaultView = list.CalendarDefaultView;
                    CalendarExtraDimensionImageColumn = list.CalendarExtraDimensionImageColumn;
                    CalendarExtraDimensionRelation = list.CalendarExtraDimensionRelation;
                    DefaultBoardGroupingAttribute = list.DefaultBoardGroupingAttribute;
                    Archived = list.Archived;
                    LoadOnlyFilteredData = list.LoadOnlyFilteredData;
                    IsMultiFragment = list.IsMultiFragment;
                    RedFilter = list.RedFilter;
                    YellowFilter = list.YellowFilter;
                    GreenFilter = list.GreenFilter;
                    ShowArchivedDataToggle = list.ShowArchivedDataToggle;

                    break;
                // Details and dialog both map Entity to EntityName and set the same three display
                // flags; the dialog case then adds its own fields.
                case ContentWidgetObjectDetails details:
                    EntityName = details.Entity;
                    ShowOwnership = details.ShowOwnership;
                    ShowAsWizard = details.ShowAsWizard;
                    HideHeaderTitle = details.HideHeaderTitle;

                    break;
                // Fills Service as the wizard case does, but not ServiceOperation; CanDelete and
                // VisibilityCondition are set only here.
                case ContentWidgetDialog dialog:
                    EntityName = dialog.Entity;
                    ShowOwnership = dialog.ShowOwnership;
                    ShowAsWizard = dialog.ShowAsWizard;
                    HideHeaderTitle = dialog.HideHeaderTitle;
                    NotUseInCreateEditPurposes = dialog.NotUseInCreateEditPurposes;
                    EntityDisplayName = dialog.EntityDisplayName;
                    EntityIcon = dialog.EntityIcon;
                    AddActionPosition = dialog.AddActionPosition;
                    EntityColor = dialog.EntityColor;
                    Priority = dialog.Priority;
                    Purpose = dialog.Purpose;
                    IconAdd = dialog.IconAdd;
                    MergeDisabled = dialog.MergeDisabled;
                    CanDelete = dialog.CanDelete;
                    Service = dialog.Service;
                    VisibilityCondition = dialog.VisibilityCondition;

                    break;
                case ContentWidgetWizard wizard:
                    FinishTitle = wizard.FinishTitle;
                    Service = wizard.Service;
                    ServiceOperation = wizard.ServiceOperation;
                    DataDefinition = wizard.DataDefinition;
                    ClassDisplayName = wizard.ClassDisplayName;

                    break;
                // Title is also filled by the dashboard case, so its source depends on the widget
                // kind.
                case ContentWidgetCustom custom:
                    ControlDescriptorId = custom.ControlDescriptorId;
                    Title = custom.Title;

                    break;
                // Fills the dashboard group, including Title, and nothing from the list, dialog or
                // wizard groups.
                case Widget.WidgetInfo widget:
                    WidgetId = widget.WidgetId;
                    Category = widget.Category;
                    CategoryName = widget.CategoryName;
                    Title = widget.Title;
                    Image = widget.Image;
                    MinHeight = widget.MinHeight;
                    MinWidth = widget.MinWidth;
                    Hidden = widget.Hidden;
                    InteractiveFilter = widget.InteractiveFilter;
                    DatasetRelated = widget.DatasetRelated;

                    break;
                // Copies the document template's Properties array and its optional SkinId.
                case ContentWidgetDocumentTemplate documentTemplate:
                    Properties = documentTemplate.Properties;
                    SkinId = documentTemplate.SkinId;

                    break;
            }
        }

        #endregion Constructors

        #region Email

        /// <summary>
        /// Neither constructor fills the email fields; they hold values only when set afterwards,
        /// for example through the setters during JSON deserialization.
        /// </summary>
        public Guid? EmailConfiguration { get; set; }

        public string ExpressionEmailConfiguration { get; set; }

        #endregion Email

        #region Dashboard Properties

        public Guid WidgetId { get; set; }
        public Guid Category { get; set; }
        public string CategoryName { get; set; }
        public string Title { get; set; }
        public string Image { get; set; }
        public int MinHeight { get; set; }
        public int MinWidth { get; set; }
        public bool Hidden { get; set; }
        public bool InteractiveFilter { get; set; }
        public bool DatasetRelated { get; set; }

        #endregion Dashboard Properties
    }
}
