// Stand-in for the application platform.
using System;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>Describes which classes and attributes of an object are read.</summary>
    public class DataDescriptor
    {
    }
}
