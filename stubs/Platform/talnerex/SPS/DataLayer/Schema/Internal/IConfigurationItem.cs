// Stand-in for the application platform: a configuration item (object type) of the schema.
using System;
using System.Collections.Generic;

namespace talnerex.SPS.DataLayer.Schema.Internal
{
    public interface IConfigurationItem
    {
        Guid ID { get; }
        string Name { get; }
        List<ObjectClass> RelatedClasses { get; }
    }
}
