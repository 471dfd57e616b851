// Stand-in for the application platform: the data types of schema attributes.
namespace talnerex.SPS.DataLayer.Schema
{
    public enum AttributeType
    {
        Unknown = 0,
        String = 1,
        Integer = 2,
        Float = 3,
        Date = 4,
        Boolean = 5,
        Guid = 6,
        Text = 7,
        ShortString = 8,
        ShorterString = 9,
        Decimal = 10,
        Currency = 11,
        CurrencyCode = 12,
        Collection = 13,
        VirtualRelationEnd = 14,
        ExpressionGuid = 15,
        VariableBinary = 16,
        VarChar = 17,
        Time = 18,
        NToOneRelation = 19,
        NToMRelation = 20,
        Memo = 21,
        LongInteger = 22,
        ID = 23,
        Double = 24,
        DateTime = 25,
        Blob = 26,
        Bit = 27,
        BigVarChar = 28,
        VirtualAttribute = 29,
        VarBinary = 30,
    }
}
