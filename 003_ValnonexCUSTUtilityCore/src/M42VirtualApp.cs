using System.ComponentModel;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// List of known IIS virtual applications, physically deployed on the same hosts.
    /// The applications run either inside IIS or as dedicated service
    /// </summary>
    public enum M42VirtualApp
    {
        /// <summary>
        /// Name casing varies, so exact names must be kept wherever they are parsed or matched.
        /// </summary>
        [Description("Legacy Service-Store")]
        SPS,

        [Description("Services Hosting")]
        M42Services,

        [Description("Package Manager")]
        mpm,

        [Description("Workspace Management")]
        wm,

        [Description("Workspace Management Installer")]
        WMInstaller,

        /// <summary>
        /// The only member without a Description, so display falls back to its name.
        /// </summary>
        MSMQ,
    }
}
