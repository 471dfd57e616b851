namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Color component format
    /// </summary>
    public enum ColorFormat
    {
        /// <summary>
        /// Int, Hex and Grey are whole-value formats, not channel orders.
        /// </summary>
        RGB,
        BGR,
        ARGB,
        ABGR,
        RGBA,
        BGRA,
        Int,
        Hex,
        Grey
    }
}
