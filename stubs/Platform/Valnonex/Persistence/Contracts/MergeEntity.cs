// Stand-in for the application platform.
using System;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>One change between two versions of an object's data.</summary>
    public class MergeEntity
    {
    }
}
