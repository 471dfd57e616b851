// Stand-in for the application platform.
using System;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>One fragment (class row) of a stored object.</summary>
    public class DbFragment
    {
    }
}
