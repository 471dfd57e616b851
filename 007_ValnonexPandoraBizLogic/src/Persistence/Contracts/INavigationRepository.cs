using System;
using System.Collections.Generic;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts.DataContracts;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored navigation items (PDRNavigationItemType) and their structures (PDRContentStructureType).</summary>
    public interface INavigationRepository
    {
        NavigationItemData[] GetNavigationItems();

        /// <summary>The structures shown below the given navigation items.</summary>
        NavigationStructure[] GetStructures(IEnumerable<Guid> navigationItemIds);

        /// <summary>The structure of a list widget (null when it has none).</summary>
        NavigationStructure GetStructure(Guid widgetId);

        /// <summary>The nodes below a node of a widget's structure.</summary>
        NavigationStructureItem[] GetStructureItems(Guid widgetId, Guid parentId);

        /// <summary>The items whose visibility condition holds for the current user (items without one are kept).</summary>
        T[] FilterNavItemsByVisibilityCondition<T>(T[] navigationItems) where T : NavigationItemBase;

        Guid[] GetEditors(Guid objectId);

        void SetEditors(Guid objectId, Guid[] editors);

        /// <summary>Creates a navigation item below another item, opening the given list widget.</summary>
        NavigationItemRecord CreateChild(string title, Guid widgetId, Guid parentNavigationId, string icon);

        /// <summary>Creates a top navigation item of an application, opening the given list widget.</summary>
        NavigationItemRecord CreateRoot(string title, Guid widgetId, Guid applicationId, string icon);
    }
}
