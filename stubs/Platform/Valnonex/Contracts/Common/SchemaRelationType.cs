// Stand-in for the application platform.
using System;

namespace Valnonex.Contracts.Common
{
    public enum SchemaRelationType
    {
        Reference = 0,
        Links,
        DynamicValue
    }
}
