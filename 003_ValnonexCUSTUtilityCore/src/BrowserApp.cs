namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Browser
    /// </summary>
    public enum BrowserApp
    {
        /// <summary>
        /// Chrome
        /// </summary>
        Chrome = 1,

        /// <summary>
        /// Edge
        /// </summary>
        Edge = 2,

        /// <summary>
        /// Firefox
        /// </summary>
        Firefox = 3,

        /// <summary>
        /// IE
        /// </summary>
        IE = 4,

        /// <summary>
        /// Citrix hosted virtual app
        /// </summary>
        Citrix = 100,

        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 254,

        /// <summary>
        /// Any
        /// </summary>
        Any = 255

    }
}
