using System;
using System.Collections.Generic;
using Valnonex.Pandora.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored content widgets of every kind (PDRContentWidgetClassBase and the classes of each kind).</summary>
    public interface IContentWidgetRepository
    {
        /// <summary>Every stored widget, with its template, audience and kind-specific settings.</summary>
        ContentWidgetBase[] GetWidgets();

        /// <summary>One widget by the ID of its PDRContentWidgetClassBase row; null when missing (or disabled and enabledOnly).</summary>
        ContentWidgetBase Get(Guid widgetId, bool enabledOnly);

        /// <summary>Titles of the quick filters (PDRDataQueryFilterClassBase) by ID.</summary>
        Dictionary<Guid, string> GetQuickFilterTitles(Guid[] filterIds);

        /// <summary>The widgets whose template holds one of the views.</summary>
        Guid[] GetWidgetsByViewIds(Guid[] viewIds);

        ObjectInfo Copy(Guid widgetId, string name, string typeName, bool isCopyAudience, bool isDisableOriginal, int priority, Guid? ownerId);

        MergeCustomizationsInfo GetCustomizationsInfo(Guid widgetId);

        void UpdateMergedCustomizations(Guid widgetId, UpdateMergeCustomizationsInfo info);

        /// <summary>The users that hold a personalization of the widget's template.</summary>
        IEnumerable<Guid> GetUsersWithPersonalizations(Guid widgetId);
    }
}
