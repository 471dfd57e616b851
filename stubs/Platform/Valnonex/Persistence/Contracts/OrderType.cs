// Stand-in for the application platform.
using System;

namespace Valnonex.Persistence.Contracts
{
    public enum OrderType
    {
        Ascending = 0,
        Descending = 1,
        Asc = Ascending,
        Desc = Descending
    }
}
