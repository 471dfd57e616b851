/*
 * Builds every localization string with its translations and, for strings owned by a template, the
 * widgets that use that template. The translations and the widget map are each read once, before
 * the string rows. Each row is then matched to them by record id and object id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>
    /// Localization strings: rows of PDRLocalizationStringClass (the object is the template the
    /// string belongs to, none for a global string), translated in PDRLocalizationStringClass-CI.
    /// </summary>
    public class LocalizationStringRepository : RepositoryBase, ILocalizationStringRepository
    {
        public LocalizationStringRepository(IDbProvider dbProvider) : base(dbProvider)
        {
        }

        public IEnumerable<LocalizationItem> GetAllStringsAndTranslations()
        {
            var translations = TranslationTable.Read(DbProvider, LocalizationItemString.DataClassName, LocalizationItemString.DataAttributeName);
            var widgetsByTemplate = WidgetsByTemplate();
            return Sql("SELECT ID, [Expression-ObjectID] AS ObjectId, Value, FrontendKey FROM PDRLocalizationStringClass").Rows.Cast<DataRow>()
                .Select(r =>
                {
                    // A null object becomes Guid.Empty; RelatedWidgets stays null when no widget
                    // map entry exists for the object.
                    var objectId = r.IsNull("ObjectId") ? Guid.Empty : (Guid)r["ObjectId"];
                    return new LocalizationItemString
                    {
                        RecordId = (Guid)r["ID"],
                        ObjectId = objectId,
                        FrontendKey = r.IsNull("FrontendKey") ? null : (string)r["FrontendKey"],
                        Translations = TranslationTable.Of(translations, (Guid)r["ID"], r.IsNull("Value") ? null : (string)r["Value"]),
                        RelatedWidgets = widgetsByTemplate.TryGetValue(objectId, out var widgets) ? widgets : null,
                    };
                })
                .ToArray();
        }

        /// <summary>The widgets (with their kind) of each template (PDRContentWidgetClassBase.Template).</summary>
        private Dictionary<Guid, Dictionary<Guid, ContentWidgetType>> WidgetsByTemplate()
        {
            var result = new Dictionary<Guid, Dictionary<Guid, ContentWidgetType>>();
            // Without the widget table or its Template column the map is empty, so every string
            // gets null RelatedWidgets.
            if (!Stubs.Data.SqlDb.TableExists("PDRContentWidgetClassBase") || !Stubs.Data.SqlDb.Columns("PDRContentWidgetClassBase").Contains("Template", StringComparer.OrdinalIgnoreCase))
                return result;
            foreach (DataRow row in Sql("SELECT [Expression-ObjectID] AS Widget, Template FROM PDRContentWidgetClassBase WHERE Template IS NOT NULL").Rows)
            {
                var template = (Guid)row["Template"];
                // Widgets are grouped by template, and a widget listed twice keeps one entry.
                if (!result.TryGetValue(template, out var widgets)) result[template] = widgets = new Dictionary<Guid, ContentWidgetType>();
                var widget = (Guid)row["Widget"];
                // Each widget costs one type-name lookup to get its kind.
                widgets[widget] = WidgetType(widget);
            }
            return result;
        }

        /// <summary>The kind of a widget from its object type (PDRContentWidgetType&lt;Kind&gt;).</summary>
        private ContentWidgetType WidgetType(Guid widgetId)
        {
            var typeName = GetObjectTypeName(widgetId) ?? "";
            // Every occurrence of the PDRContentWidgetType prefix is removed, and the rest is
            // parsed as the kind, e.g. PDRContentWidgetTypeX gives X when that member exists.
            // Unknown or missing names give Base.
            return Enum.TryParse(typeName.Replace("PDRContentWidgetType", ""), out ContentWidgetType type) ? type : ContentWidgetType.Base;
        }
    }
}
