/*
 * Plain data contract describing a navigation structure. It does not derive from
 * NavigationItemBase and is tied to a navigation item only through the ParentNavigationItem Guid.
 */
namespace Valnonex.Pandora.Contracts
{
    using System;

    public class NavigationStructure
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Holds only a Guid reference; no navigation item object is kept here.
        /// </summary>
        public Guid ParentNavigationItem { get; set; }

        public string NodeFilterExpression { get; set; }

        public string NodeNameExpression { get; set; }

        public string ClassName { get; set; }

        public string NodeExpression { get; set; }

        public string ParentNodeExpression { get; set; }

        public string ImplementationType { get; set; }

        public string StructureImplementationType { get; set; }

        public string RouteTemplate { get; set; }

        public string RoutePrefix { get; set; }

        public Guid WidgetId { get; set; }
    }
}
