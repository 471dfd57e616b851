// Stand-in for the application platform.
using System;

namespace Valnonex.Services.Description.Contracts
{
    [Flags]
    public enum OperationType : byte
    {
        None = 0,
        Read = 1,
        List = 2,
        Create = 4,
        Insert = 8,
        Update = 16,
        InsertOrUpdate = Insert | Update
    }
}
