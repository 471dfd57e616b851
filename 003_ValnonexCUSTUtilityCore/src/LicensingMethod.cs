namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Licensing method
    /// </summary>
    public enum LicensingMethod
    {
        /// <summary>
        /// Member order fixes the underlying values, so inserting one shifts the rest.
        /// </summary>
        Global,
        ByWorkplace,
        ByUser,
        ByComputer,
    }
}
