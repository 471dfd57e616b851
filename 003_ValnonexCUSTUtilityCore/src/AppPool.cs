namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// List of potential IIS application pools
    /// </summary>
    public enum AppPool
    {
        /// <summary>
        /// Member names may be used as pool identifiers, so renaming changes them.
        /// </summary>
        Svc,
        Web,
        Mpm,
        Wm,
        Installer
    }
}
