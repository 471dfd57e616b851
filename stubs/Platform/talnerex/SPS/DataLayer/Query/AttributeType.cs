// Stand-in for the application platform: the value type of a query column.
namespace talnerex.SPS.DataLayer.Query
{
    public enum AttributeType
    {
        InvalidType = 0,
        StringType = 1,
        IntegerType = 2,
        DecimalType = 3,
        DateTimeType = 4,
        BooleanType = 5,
        GuidType = 6,
        ChoiceType = 7,
        ExpressionGuid = 8,
        VirtualRelationEnd = 9,
        Asterisk = 10,
        BooleanExpression = 11,
        ByteArray = 12,
        SystemAttributeObjectId = 13
    }
}
