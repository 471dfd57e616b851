/*
 * Names the value types a control property can hold, from plain values to object and enum
 * references.
 */
namespace Valnonex.Pandora.Contracts
{
    public enum ControlPropertyType
    {
        GuidType = 0,
        StringType = 1,
        BoolType = 2,
        DateType = 3,
        IntType = 4,
        FloatType = 5,
        DecimalType = 6,
        TextType = 7,
        ObjectReference = 8,
        EnumReference = 9,
        Fragment = 10,
        MultipleObjectReference = 11,
        CurrencyType = 12,
        /// <summary>
        /// ColorType is 15, so 13 and 14 match no member.
        /// </summary>
        ColorType = 15,
    }
}
