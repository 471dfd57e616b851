using System.ComponentModel;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Byte columnns format
    /// </summary>
    public enum ByteFormat
    {
        /// <summary>
        /// 1000 = 1 KB (default)
        /// </summary>
        Decimal,

        /// <summary>
        /// 1024 = 1 KB
        /// </summary>
        [Description("Binary JEDEC")]
        BinaryJedec,

        /// <summary>
        /// 1024 = 1 KiB
        /// </summary>
        [Description("Binary IEC")]
        BinaryIec,

        [Description("Numeric SI")]
        NumericSI
    }
}
