using System.ComponentModel;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// UI presentation style
    /// </summary>
    public enum EnumStringChoice
    {
        /// <summary>
        /// Display value is returned verbatim
        /// </summary>
        Standard,

        /// <summary>
        /// Integer value of enumeration
        /// </summary>
        Integer,

        /// <summary>
        /// Description of current enumeration
        /// </summary>
        Description,

        /// <summary>
        /// Integer followed by Descritption in parentheses
        /// </summary>
        IntegerAndDescription,

        /// <summary>
        /// Description followed by Integer in parentheses
        /// </summary>
        DescriptionAndInteger,

        /// <summary>
        /// Display value is combined with Description in parentheses
        /// </summary>
        StandardAndDescription
    }
}
