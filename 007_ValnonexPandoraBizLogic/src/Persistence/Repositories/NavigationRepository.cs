/*
 * Loads navigation items with their audiences and content structures, and creates new navigation
 * items. ToItem maps each item row from PDRNavigationItemClassBase, and then every item gets an
 * audience from one batched call to the audience repository, keyed by object ID. A structure names
 * a data class and the expressions that turn its rows into nodes, and GetStructureItems builds a
 * where clause from those expressions to list one level of nodes. New items are added through the
 * generic record repository. Editor lists are kept as comma-separated GUID text in the Editors
 * column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Common;
using Valnonex.Contracts.Common.Security;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Pandora.Persistence.Contracts.DataContracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>
    /// Navigation items from class PDRNavigationItemClassBase (controller columns from
    /// PDRControllerClass, audience from PDRAudienceClass); editors as a comma separated ID list.
    /// </summary>
    public class NavigationRepository : RepositoryBase, INavigationRepository
    {
        /// <summary>
        /// Used for both the reads and the raw UPDATE in SetEditors, so both work on the same
        /// class.
        /// </summary>
        private const string ItemClass = "PDRNavigationItemClassBase";
        private const string StructureClass = "PDRContentStructureClassBase";
        /// <summary>
        /// Supplies the record repository that Create uses to add new navigation items.
        /// </summary>
        private readonly IGenericRecordRepositoryProvider _recordRepositoryProvider;
        /// <summary>
        /// Source of audience info, queried once per GetNavigationItems call for all items
        /// together.
        /// </summary>
        private readonly IAudienceRepository _audienceRepository;

        public NavigationRepository(IDbProvider dbProvider, IGenericRecordRepositoryProvider recordRepositoryProvider, IAudienceRepository audienceRepository) : base(dbProvider)
        {
            _recordRepositoryProvider = recordRepositoryProvider;
            _audienceRepository = audienceRepository;
        }

        /// <summary>
        /// Items come back ordered by Position. Every item gets an Audience: a new empty
        /// AudienceInfo when the repository returned no entry for its object ID, so Audience is
        /// never left null here.
        /// </summary>
        public NavigationItemData[] GetNavigationItems()
        {
            // The two T(PDRControllerClass) expressions are aliased to Controller and
            // ControllerUrl so that ToItem can read them by those plain names.
            var items = DbProvider.GetUnsecureData(ItemClass,
                "ID, [Expression-ObjectID], Name, Title, Description, Parent, Application, Widget, Owner, ImplementationType, Enabled, VisibilityCondition, " +
                "Url, Icon, Position, DataQuery, DefaultFilter, AvailableInSearch, Disabled, OpenInNewWindow, HideLeftSideNavigation, M42UserRequired, Look, " +
                "T(PDRControllerClass).Controller AS Controller, T(PDRControllerClass).ControllerUrl AS ControllerUrl",
                new QueryOptions { OrderBy = new[] { new Order { Column = "Position" } } }, ToItem).ToArray();
            var audiences = _audienceRepository.GetAudience(items.Select(i => i.ObjectId).ToArray());
            foreach (var item in items)
            {
                item.Audience = audiences.TryGetValue(item.ObjectId, out var audience) ? audience : new AudienceInfo();
            }
            return items;
        }

        /// <summary>
        /// The IDs are materialized once so the sequence is enumerated once. An empty list returns
        /// an empty array without building an IN condition or querying.
        /// </summary>
        public NavigationStructure[] GetStructures(IEnumerable<Guid> navigationItemIds)
        {
            var ids = navigationItemIds.ToArray();
            return ids.Length == 0 ? Array.Empty<NavigationStructure>() : ReadStructures(AsqlHelper.BuildInCondition("ParentNavigationItem", ids));
        }

        /// <summary>
        /// Returns the first structure bound to the widget, or null when there is none. The GUID is
        /// written in D format (hyphens, no braces) inside quotes.
        /// </summary>
        public NavigationStructure GetStructure(Guid widgetId) => ReadStructures($"Widget = '{widgetId:D}'").FirstOrDefault();

        public NavigationStructureItem[] GetStructureItems(Guid widgetId, Guid parentId)
        {
            var structure = GetStructure(widgetId);
            // Without a structure for the widget there is no class to read nodes from, so an empty
            // array is returned.
            if (structure == null) return Array.Empty<NavigationStructureItem>();
            // A parentId equal to the structure's own ID asks for top-level nodes, meaning those
            // whose parent expression is null. Any other ID asks for its children. For example,
            // with ParentNodeExpression "Parent" and a child ID g this gives "Parent = 'g'".
            string where = parentId == structure.Id ? $"{structure.ParentNodeExpression} IS NULL" : $"{structure.ParentNodeExpression} = '{parentId:D}'";
            // The node filter is wrapped in parentheses so that an OR inside it cannot bind to the
            // parent test. For example, "A OR B" becomes "(A OR B) AND Parent IS NULL".
            if (!string.IsNullOrWhiteSpace(structure.NodeFilterExpression)) where = $"({structure.NodeFilterExpression}) AND {where}";
            // Reads through GetData, where the other reads here use GetUnsecureData. Id and NodeId
            // both take the node ID, and Name and Title both take the name text. Each item also
            // carries the parent, structure and widget it was listed under.
            return DbProvider.GetData(structure.ClassName, $"{structure.NodeExpression} AS NodeId, {structure.NodeNameExpression} AS Name", where,
                    r => new NavigationStructureItem
                    {
                        Id = r.Field<Guid>("NodeId"),
                        NodeId = r.Field<Guid>("NodeId"),
                        Name = r["Name"]?.ToString(),
                        Title = r["Name"]?.ToString(),
                        Parent = parentId,
                        StructureId = structure.Id,
                        Widget = widgetId,
                        ImplementationType = structure.ImplementationType,
                        StructureImplementationType = structure.StructureImplementationType,
                    })
                .ToArray();
        }

        /// <summary>
        /// Keeps items with no condition, and items whose condition, ANDed with a match on the
        /// current user's object ID, counts at least one user record. One count query runs per
        /// conditional item.
        /// </summary>
        public T[] FilterNavItemsByVisibilityCondition<T>(T[] navigationItems) where T : NavigationItemBase =>
            navigationItems.Where(item => string.IsNullOrWhiteSpace(item.VisibilityCondition)
                                          || DbProvider.GetRecordCount("SPSUserClassBase", $"([Expression-ObjectID] = CURRENTUSERID()) AND ({item.VisibilityCondition})") > 0)
                .ToArray();

        /// <summary>
        /// Reads Editors of the item with this object ID. A missing row or a non-string value such
        /// as DBNull gives an empty array, "a,b" gives two GUIDs, and malformed text makes
        /// Guid.Parse throw.
        /// </summary>
        public Guid[] GetEditors(Guid objectId) =>
            ParseIds(DbProvider.GetUnsecureData(ItemClass, "Editors", $"[Expression-ObjectID] = '{objectId:D}'").Rows.Cast<DataRow>().FirstOrDefault()?["Editors"]);

        /// <summary>
        /// Replaces the whole list. A null array stores an empty string, and otherwise the GUIDs
        /// are joined by commas in D format.
        /// </summary>
        public void SetEditors(Guid objectId, Guid[] editors) =>
            Sql($"UPDATE {ItemClass} SET Editors = @editors WHERE [Expression-ObjectID] = @id", ("@editors", JoinIds(editors)), ("@id", objectId));

        public NavigationItemRecord CreateChild(string title, Guid widgetId, Guid parentNavigationId, string icon) =>
            Create(title, widgetId, icon, f => f.Parent = parentNavigationId);

        public NavigationItemRecord CreateRoot(string title, Guid widgetId, Guid applicationId, string icon) =>
            Create(title, widgetId, icon, f => f.Application = applicationId);

        /// <summary>
        /// Common creation path for CreateChild and CreateRoot. It sets title, widget, icon and a
        /// fixed ImplementationType, lets the caller's action set the placement, then adds the
        /// record and returns it.
        /// </summary>
        private NavigationItemRecord Create(string title, Guid widgetId, string icon, Action<NavigationItemFragment> place)
        {
            var repository = _recordRepositoryProvider.GetRepository<NavigationItemRecord>("PDRNavigationItemType");
            var record = repository.GetNewRecord();
            record.NavigationItemFragment.Title = title;
            record.NavigationItemFragment.Widget = widgetId;
            record.NavigationItemFragment.ImplementationType = "D";
            record.NavigationItemFragment.Icon = icon;
            // Placement runs before Add so the record is stored with its Parent or Application
            // already set.
            place(record.NavigationItemFragment);
            repository.Add(record);
            return record;
        }

        /// <summary>
        /// Used by GetStructures and GetStructure. ParentNavigationItem and Widget go through
        /// GuidOf, so a null in either becomes Guid.Empty instead of failing.
        /// </summary>
        private NavigationStructure[] ReadStructures(string where) =>
            DbProvider.GetUnsecureData(StructureClass,
                "ID, Name, Description, ParentNavigationItem, NodeFilterExpression, NodeNameExpression, ClassName, NodeExpression, ParentNodeExpression, " +
                "ImplementationType, StructureImplementationType, RouteTemplate, RoutePrefix, Widget", where,
                r => new NavigationStructure
                {
                    Id = r.Field<Guid>("ID"),
                    Name = r.Field<string>("Name"),
                    Description = r.Field<string>("Description"),
                    ParentNavigationItem = GuidOf(r, "ParentNavigationItem"),
                    NodeFilterExpression = r.Field<string>("NodeFilterExpression"),
                    NodeNameExpression = r.Field<string>("NodeNameExpression"),
                    ClassName = r.Field<string>("ClassName"),
                    NodeExpression = r.Field<string>("NodeExpression"),
                    ParentNodeExpression = r.Field<string>("ParentNodeExpression"),
                    ImplementationType = r.Field<string>("ImplementationType"),
                    StructureImplementationType = r.Field<string>("StructureImplementationType"),
                    RouteTemplate = r.Field<string>("RouteTemplate"),
                    RoutePrefix = r.Field<string>("RoutePrefix"),
                    WidgetId = GuidOf(r, "Widget"),
                }).ToArray();

        /// <summary>
        /// Application, Widget, Owner and DefaultFilter become null when null, but Parent and
        /// DataQuery become Guid.Empty. A null Enabled counts as true, while null fields read
        /// through Flag count as false, and a null Position or Look becomes 0.
        /// </summary>
        private static NavigationItemData ToItem(DataRow r) => new NavigationItemData
        {
            Id = r.Field<Guid>("ID"),
            ObjectId = r.Field<Guid>("Expression-ObjectID"),
            Name = r.Field<string>("Name"),
            Title = r.Field<string>("Title"),
            Description = r.Field<string>("Description"),
            Parent = GuidOf(r, "Parent"),
            Application = r.IsNull("Application") ? (Guid?)null : GuidOf(r, "Application"),
            Widget = r.IsNull("Widget") ? (Guid?)null : GuidOf(r, "Widget"),
            Owner = r.IsNull("Owner") ? (Guid?)null : GuidOf(r, "Owner"),
            ImplementationType = r.Field<string>("ImplementationType"),
            Enabled = r.IsNull("Enabled") || Convert.ToBoolean(r["Enabled"]),
            VisibilityCondition = r.Field<string>("VisibilityCondition"),
            Url = r.Field<string>("Url"),
            Icon = r.Field<string>("Icon"),
            Position = r.IsNull("Position") ? 0 : Convert.ToInt32(r["Position"]),
            DataQuery = GuidOf(r, "DataQuery"),
            DefaultFilter = r.IsNull("DefaultFilter") ? (Guid?)null : GuidOf(r, "DefaultFilter"),
            AvailableInSearch = Flag(r, "AvailableInSearch"),
            Disabled = Flag(r, "Disabled"),
            OpenInNewWindow = Flag(r, "OpenInNewWindow"),
            HideLeftSideNavigation = Flag(r, "HideLeftSideNavigation"),
            M42UserRequired = Flag(r, "M42UserRequired"),
            Look = r.IsNull("Look") ? 0 : Convert.ToInt32(r["Look"]),
            Controller = r.Field<string>("Controller"),
            ControllerUrl = r.Field<string>("ControllerUrl"),
        };

        /// <summary>
        /// Accepts a stored Guid or text parsed as one. DBNull gives Guid.Empty, and unparsable
        /// text throws.
        /// </summary>
        private static Guid GuidOf(DataRow r, string column) => r.IsNull(column) ? Guid.Empty : r[column] is Guid g ? g : Guid.Parse(r[column].ToString());

        /// <summary>
        /// Null reads as false, and other values go through Convert.ToBoolean, so for example 1
        /// gives true.
        /// </summary>
        private static bool Flag(DataRow r, string column) => !r.IsNull(column) && Convert.ToBoolean(r[column]);
    }
}
