// Stand-in for the application platform.
using System;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>Cardinality of a schema relation.</summary>
    public enum Cardinality
    {
        Unknown = 0,
        OneToOne,
        ZeroToOne,
        OneToZero,
        OneToMany,
        ZeroToMany,
        ManyToMany
    }
}
