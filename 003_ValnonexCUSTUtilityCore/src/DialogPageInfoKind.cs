using System;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Dialog page kind
    /// </summary>
    public enum DialogPageInfoKind
    {
        /// <summary>
        /// Regular dialog
        /// </summary>
        Dialog,

        /// <summary>
        /// Preview type, with a QR-tab-code
        /// </summary>
        Preview,

        /// <summary>
        /// Landing-page type
        /// </summary>
        [Obsolete("This value is not supported", true)]
        LandingPage,

        /// <summary>
        /// On premise style with group boxes etc.
        /// </summary>
        Legacy
    }
}
