using System;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Selects the default skin; the PDF default is set separately from the general default.
    /// </summary>
    public interface IDocumentSkinService
    {
        /// <summary>
        /// Set the skin as default.
        /// </summary>
        /// <param name="skinId">Skin Id</param>
        void SetDefault(Guid skinId);

        /// <summary>
        /// Set the PDF skin as default.
        /// </summary>
        /// <param name="skinId">Skin Id</param>
        void SetDefaultPDF(Guid skinId);
    }
}
