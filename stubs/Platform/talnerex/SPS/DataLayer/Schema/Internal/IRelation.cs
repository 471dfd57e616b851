// Stand-in for the application platform: a relation of the schema (its two ends).
using System;

namespace talnerex.SPS.DataLayer.Schema.Internal
{
    public interface IRelation
    {
        Guid ID { get; }

        string Name { get; }

        ObjectAttribute LeftAttribute { get; }

        ObjectAttribute RightAttribute { get; }
    }
}
