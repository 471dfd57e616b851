/*
 * Navigation entry that adds a StructureId, relative path, implementation type and optional node
 * Id to NavigationItemBase.
 */
namespace Valnonex.Pandora.Contracts
{
    using System;

    public class NavigationStructureItem : NavigationItemBase
    {
        public Guid StructureId { get; set; }

        public string RelativePath { get; set; }

        public string StructureImplementationType { get; set; }

        public Guid? NodeId { get; set; }
    }
}
