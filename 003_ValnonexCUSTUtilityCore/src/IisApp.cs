namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// List of known IIS virtual applications
    /// </summary>
    public enum IisApp
    {
        /// <summary>
        /// Member names may be used as application identifiers, so renaming changes them.
        /// </summary>
        Sps,
        Wm,
        Installer,
        Svc
    }
}
