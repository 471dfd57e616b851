// Stand-in for the application platform.
using System;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>Protection flags of a schema object.</summary>
    [Flags]
    public enum ProtectionLevel
    {
        None = 0,
        Exportable = 1
    }
}
