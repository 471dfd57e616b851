/*
 * Collects the export description of one widget (its schema name, object id, one template, and the
 * template views added through AddTemplateViewId and AddRangeTemplateViewCustomization) and
 * answers permission and filter questions from that data. AllowedToCreateView and
 * AllowedToDeleteView check whether a view id is in the collected list and qualifies, with email
 * widgets limited to views keyed body-custom. GetTableCondition maps a table name to a pair: a
 * by-name flag and an optional ID filter built from the collected ids, with separate rules for dev
 * mode and email widgets. RelatedObjectsForCreation lists the template, then the views, then the
 * widget itself, and the deletion order is its reverse. Views must be added before their
 * customizations, because customizations for unknown view ids are dropped.
 */
using Valnonex.Pandora.BizLogic.ConfigurationProject.Layout.Exporter;
using Newtonsoft.Json.Schema;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valnonex.Pandora.BizLogic.ConfigurationProject.Layout
{
    public class WidgetExportInfo
    {
        public string WidgetSchemaName { get; set; }
        public Guid ObjectId { get; set; }
        public string WidgetName { get; set; }
        public bool System { get; set; }

        /// <summary>
        /// WidgetSchemaName must be set before any member that reads this, or Equals is called on
        /// null.
        /// </summary>
        private bool IsEmailDescriptor => WidgetSchemaName.Equals
                (LayoutObjectHelper.PDRContentWidgetTypeEmail,
                StringComparison.InvariantCultureIgnoreCase);

        /// <summary>
        /// Both collections are get-only and created non-null, so callers fill them in place.
        /// </summary>
        public TemplateExportInfo Template { get; } = new TemplateExportInfo();
        public List<TemplateViewExportInfo> TemplateView { get; } = new List<TemplateViewExportInfo>();

        /// <summary>
        /// Dev mode permits any id, even one not collected. Email widgets accept only a matching
        /// body-custom view and ignore Published and System. All other widgets need a published,
        /// non-system view.
        /// </summary>
        public bool AllowedToCreateView(Guid id, bool isDevMode)
        {
            if (isDevMode)
            {
                return true;
            }

            if (IsEmailDescriptor)
            {
                return TemplateView.Exists(c =>
                    c.Key.Equals("body-custom", StringComparison.InvariantCultureIgnoreCase)
                    && c.Id == id);
            }

            return TemplateView.Exists(c => c.Published && !c.System && c.Id == id);
        }

        /// <summary>
        /// Unlike creation, there is no dev-mode shortcut.
        /// </summary>
        public bool AllowedToDeleteView(Guid id)
        {
            if (IsEmailDescriptor)
            {
                return TemplateView.Exists(c => c.Id == id &&
                    c.Key.Equals("body-custom", StringComparison.InvariantCultureIgnoreCase));
            }

            return TemplateView.Exists(c => c.Published && !c.System && c.Id == id);
        }

        /// <summary>
        /// Tables with a matching rule return (false, filter) when qualifying ids exist. Most of
        /// them fall back to (true, null) when none qualify. Unlisted tables, or audience rows for
        /// other types, end as (false, null). Example: published non-system views a and b give "ID
        /// IN ('a','b')".
        /// </summary>
        public (bool isConditionByName, string whereCondition) GetTableCondition(
            string typeName, string tableName, bool isDevMode)
        {
            if (isDevMode)
            {
                return GetTableConditionDevMode(tableName);
            }

            if (IsEmailDescriptor)
            {
                // Table names are lower-cased, so matching ignores case. Email cases return early,
                // and any other table falls through to the general switch below.
                switch (tableName.ToLowerInvariant())
                {
                    case "pdrcontentwidgettemplateclassbase":
                        return (false, null);
                    case "pdrcontentwidgettemplatecustom":
                        return (true, null);
                    case "pdrcontentwidgettemplateview":
                        {
                            // Only views keyed body-custom feed the filter, whatever their
                            // Published or System flags.
                            return TemplateView.Exists(c => 
                                    c.Key.Equals("body-custom", StringComparison.InvariantCultureIgnoreCase)) 
                                ? (false, $"ID IN ('{string.Join("','", TemplateView
                                    .Where(c => c.Key.Equals("body-custom", StringComparison.InvariantCultureIgnoreCase))
                                    .Select(c => c.Id))}')") 
                                : (true, null);
                        }
                    case "pdrcontentwidgettemplateclassviewcustom":
                        return (true, null);
                    case "pdraudienceclass":
                        {
                            return TemplateView.Exists(c => 
                                    c.Key.Equals("body-custom", StringComparison.InvariantCultureIgnoreCase))
                                ? (false, $"[Expression-ObjectID] IN ('{string.Join("','", TemplateView
                                    .Where(c => c.Key.Equals("body-custom", StringComparison.InvariantCultureIgnoreCase))
                                    .Select(c => c.Id))}')")
                                : (true, null);
                        }
                    default:
                        break;
                }
            }
            switch (tableName.ToLowerInvariant())
            {
                case "pdrcontentwidgettemplateclassbase":
                    // A system widget is treated like an empty filter, (true, null). Otherwise the
                    // result is (false, null).
                    if (System)
                        return (true, null);
                    return (false, null);
                case "pdrcontentwidgettemplatecustom":
                    {
                        // Only the first user-defined, non-system customization is used, so the
                        // filter names at most one id.
                        return Template.Customization.Exists(c => c.userDefined && !c.system)
                            ? (false, string.Format("ID = '{0}'",
                                Template.Customization.First(c => c.userDefined && !c.system).id))
                            : (true, null);
                    }
                case "pdrcontentwidgettemplateview":
                    {
                        return TemplateView.Exists(c => c.Published && !c.System)
                            ? (false, $"ID IN ('{string.Join("','", TemplateView
                                .Where(c => c.Published && !c.System).Select(c => c.Id))}')")
                            : (true, null);
                    }
                case "pdrcontentwidgettemplateclassviewcustom":
                    {
                        // For each view that has a qualifying customization, the id of its first
                        // such customization is collected. View ids themselves are not used.
                        return TemplateView.Exists(v => v.Customization.Exists(c => c.userDefined && !c.system))
                            ? (false, $"ID IN ('{string.Join("','", TemplateView
                                .Where(v => v.Customization.Exists(c => c.userDefined && !c.system))
                                    .Select(v => v.Customization.First(c => c.userDefined && !c.system).id))}')")
                            : (true, null);
                    }
                case "pdraudienceclass":
                    {
                        // Equals here is case-sensitive, unlike the table-name match. For any
                        // other type the case breaks and the method returns (false, null).
                        if (typeName.Equals(LayoutObjectHelper.PdrContentWidgetTemplateViewType))
                        {
                            // Any user-defined customization counts here, including system ones,
                            // and system views qualify even when unpublished.
                            return TemplateView.Exists(c => c.Published || c.System
                                || c.Customization.Exists(cu => cu.userDefined))
                                ? (false, $"[Expression-ObjectID] IN ('{string.Join("','", TemplateView
                                    .Where(c => c.Published || c.System
                                        || c.Customization.Exists(cu => cu.userDefined))
                                        .Select(c => c.Id))}')")
                                : (true, null);
                        }
                        break;
                    }
                default:
                    break;
            }
            return (false, null);
        }

        /// <summary>
        /// Dev-mode email widgets filter on views keyed body, not body-custom. Other widgets filter
        /// on system views. Unlisted tables yield (false, null).
        /// </summary>
        private (bool isConditionByName, string whereCondition) GetTableConditionDevMode(string tableName)
        {
            switch (tableName.ToLowerInvariant())
            {
                case "pdrcontentwidgettemplateclassbase":
                    return (false, null);
                case "pdrcontentwidgettemplatecustom":
                    return (true, null);
                case "pdrcontentwidgettemplateview":
                    {
                        if (IsEmailDescriptor)
                        {
                            return TemplateView.Exists(c =>
                                c.Key.Equals("body", StringComparison.InvariantCultureIgnoreCase))
                                ? (false, $"ID IN ('{string.Join("','", TemplateView
                                    .Where(c => c.Key.Equals("body", StringComparison.InvariantCultureIgnoreCase))
                                        .Select(c => c.Id))}')")
                                : (true, null);
                        }

                        return TemplateView.Exists(c => c.System)
                            ? (false, $"ID IN ('{string.Join("','", TemplateView
                                .Where(c => c.System).Select(c => c.Id))}')")
                            : (true, null);
                    }
                case "pdrcontentwidgettemplateclassviewcustom":
                    return (true, null);
                default:
                    return (false, null);
            }
        }

        /// <summary>
        /// A lazy iterator that is re-evaluated on every enumeration. It yields the template only
        /// when its ObjectId is set, then the views in insertion order, and the widget last.
        /// </summary>
        public IEnumerable<(Guid id, string type)> RelatedObjectsForCreation
        {
            get
            {
                if (Template.ObjectId.HasValue)
                {
                    yield return (Template.ObjectId.Value, 
                        LayoutObjectHelper.PdrContentWidgetTemplateType);
                }
                foreach (var templateView in TemplateView)
                {
                    yield return (templateView.Id, 
                        LayoutObjectHelper.PdrContentWidgetTemplateViewType);
                }
                yield return (ObjectId, WidgetSchemaName);
            }
        }

        /// <summary>
        /// Reverse buffers the whole sequence and yields the widget first and the template last, so
        /// dependants come before what they depend on.
        /// </summary>
        public IEnumerable<(Guid id, string type)> RelatedObjectsForDeletion
            => RelatedObjectsForCreation.Reverse();

        public void AddTemplateViewId(Guid id, bool system, bool published, string key)
        {
            // A repeated id is ignored, so the first call's flags and key stay in place.
            if (TemplateView.TrueForAll(v => v.Id != id))
            {
                TemplateView.Add(new TemplateViewExportInfo
                {
                    Id = id,
                    System = system,
                    Published = published,
                    Key = key
                });
            }
        }

        public void AddRangeTemplateViewCustomization(
            IEnumerable<(Guid viewId, Guid viewCustomizationId,
            bool userDefined, bool system)> customizations)
        {
            foreach (var (viewId, viewCustomizationId, userDefined, system) in customizations)
            {
                // Customizations whose view is not yet collected are dropped silently. A repeated
                // customization id within a view is skipped.
                var templateView = TemplateView.Find(v => v.Id == viewId);
                if (templateView is not null &&
                    templateView.Customization.TrueForAll(c => c.id != viewCustomizationId))
                {
                    templateView.Customization.Add((viewCustomizationId,
                        userDefined, system));
                }
            }
        }
    }
}
