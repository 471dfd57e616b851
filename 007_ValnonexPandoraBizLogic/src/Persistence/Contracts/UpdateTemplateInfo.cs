/*
 * Carries what one template save has to write: the object, template and widget IDs with the widget
 * type, two text columns, a flag for whether the template row itself changed, and separate Changes
 * sets for customizations, localization strings, translations and views.
 */
using System;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget;
using Valnonex.Pandora.Contracts.Internationalization;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>The changes of one template to store: the template row, its views, customizations and strings.</summary>
    public class UpdateTemplateInfo
    {
        public Guid ObjectId { get; set; }
        public Guid TemplateId { get; set; }
        public ContentWidgetType WidgetType { get; set; }
        public Guid WidgetId { get; set; }
        public string NonVisualControls { get; set; }
        public string DataModelExtensions { get; set; }
        public bool TemplateHasChanges { get; set; }
        public Changes<TemplateCustomization> TemplateCustomizations { get; set; }
        public Changes<LocalizationString> Localizations { get; set; }
        public Changes<LocalizationInfoItem> Translations { get; set; }
        public Changes<ContentWidgetViewInfo> Views { get; set; }
    }
}
