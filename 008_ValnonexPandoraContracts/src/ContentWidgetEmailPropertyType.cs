/*
 * Names the value types a widget email property can have.
 */
namespace Valnonex.Pandora.Contracts
{
    public enum ContentWidgetEmailPropertyType
    {
        Guid = 0,
        String = 1,
        Boolean = 2,
        Date = 3,
        Integer = 4,
        Float = 5,
        Decimal = 6,
        /// <summary>
        /// The numbers have gaps, so Currency is 12 and ConfigurationItem 22; casts from stored
        /// integers must use these exact values.
        /// </summary>
        Currency = 12,
        ConfigurationItem = 22,
        DataDefinition = 23,
        // Members the business logic (part 007) uses.
        DateTime = 1000,
        ExtendedDecimal = 1001,
        Resource = 1002,
        ScriptItem = 1003,
    }
}
