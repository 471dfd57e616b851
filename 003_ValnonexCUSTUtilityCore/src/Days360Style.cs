namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Days-360 calculation style
    /// </summary>
    public enum Days360Style
    {
        /// <summary>
        /// ISDA
        /// </summary>
        European,

        /// <summary>
        /// US NASD
        /// </summary>
        USA,
    }
}
