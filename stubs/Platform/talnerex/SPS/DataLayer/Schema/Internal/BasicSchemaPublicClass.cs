// Stand-in for the application platform: what the schema's classes and types have in common.
using System;

namespace talnerex.SPS.DataLayer.Schema.Internal
{
    /// <summary>Implemented by <see cref="ObjectClass"/> and <see cref="ObjectType"/> (an interface here, so they keep their own members).</summary>
    public interface BasicSchemaPublicClass
    {
        Guid ID { get; }
        string Name { get; }
        string DisplayName { get; }
        SchemaMetaInfoCollection MetaInfo { get; }
    }
}
