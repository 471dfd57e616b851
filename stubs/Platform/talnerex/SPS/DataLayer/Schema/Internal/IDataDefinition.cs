// Stand-in for the application platform: a data definition (class) of the schema.
using System;

namespace talnerex.SPS.DataLayer.Schema.Internal
{
    public interface IDataDefinition
    {
        Guid ID { get; }
        string Name { get; }
        SchemaItemCollection<ObjectAttribute> AttributeTable { get; }
    }
}
