// Stand-in for the application platform.
using System;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>Data of one object or list in its smallest transfer form.</summary>
    public class MinimalEntity
    {
    }
}
