// Stand-in for the application platform.
namespace Valnonex.Contracts.Platform.Schema.DataContracts
{
    /// <summary>Type of a validated query column: a scalar type, or a whole data definition or relation.</summary>
    public enum QueryAttributeType
    {
        Unknown,
        String,
        Text,
        Integer,
        LongInteger,
        Decimal,
        Double,
        Boolean,
        DateTime,
        Date,
        ID,
        DataDefinitionAttribute,
        RelationAttribute
    }
}
