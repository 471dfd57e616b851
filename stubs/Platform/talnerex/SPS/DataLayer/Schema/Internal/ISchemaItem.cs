// Stand-in for the application platform: an item of the schema (type, class or attribute) by ID and name.
using System;

namespace talnerex.SPS.DataLayer.Schema.Internal
{
    public interface ISchemaItem
    {
        Guid ID { get; }

        string Name { get; }
    }
}
