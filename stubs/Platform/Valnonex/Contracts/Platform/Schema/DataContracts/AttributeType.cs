// Stand-in for the application platform.
using System;

namespace Valnonex.Contracts.Platform.Schema.DataContracts
{
    /// <summary>Data type of a schema attribute.</summary>
    public enum AttributeType
    {
        InvalidType = 0,
        String,
        Text,
        Integer,
        LongInteger,
        Decimal,
        Double,
        Boolean,
        DateTime,
        Date,
        Time,
        ID,
        Binary,
        Image,
        Enum,
        VarChar,
        BigVarChar,
        Memo,
        Int,
        Long,
        Float,
        Bool,
        Guid,
        Id,
        Amount,
        Currency,
        Choice
    }
}
