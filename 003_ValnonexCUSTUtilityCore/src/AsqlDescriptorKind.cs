namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// ASQL kind
    /// </summary>
    public enum AsqlDescriptorKind
    {
        /// <summary>
        /// RequestBase
        /// </summary>
        RequestBase,

        /// <summary>
        /// RequestReport
        /// </summary>
        RequestReport
    }
}
