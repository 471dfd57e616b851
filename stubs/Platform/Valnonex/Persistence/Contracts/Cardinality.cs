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
        ManyToMany,
        /// <summary>A class an object has exactly once.</summary>
        Mandatory = OneToOne,
        /// <summary>A class an object has at most once.</summary>
        Optional = ZeroToOne,
        OneOne = OneToOne,
        One = ZeroToOne
    }
}
