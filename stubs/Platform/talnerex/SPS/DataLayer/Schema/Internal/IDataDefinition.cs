// Stand-in for the application platform: a data definition (class) of the schema.
using System;
using System.Collections.Generic;

namespace talnerex.SPS.DataLayer.Schema.Internal
{
    public interface IDataDefinition
    {
        Guid ID { get; }
        string Name { get; }
        string CurrentCultureDisplayName { get; }
        SchemaItemCollection<ObjectAttribute> AttributeTable { get; }
        string MainTableName { get; }
        ObjectClassType ClassType { get; }
        /// <summary>The relation attributes of other classes that point at this class.</summary>
        IEnumerable<ObjectAttribute> RelatedAttributesTable { get; }
        Valnonex.Persistence.Contracts.ProtectionLevel ProtectionLevel { get; }
        bool DisableHistory { get; }
        SchemaMetaInfoCollection MetaInfo { get; }
    }
}
