using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Persistence.Contracts;
using System;

namespace Valnonex.Pandora.BizLogic
{
    /// <summary> Contains bisness logic for document skins </summary>
    public class DocumentSkinService : IDocumentSkinService
    {
        /// <summary> Provides access to skins in  the persistence layer </summary>
        private readonly IDocumentSkinRepository _documentSkinRepository;

        /// <summary>Initialize a new instance of <see cref="DocumentSkinService"/></summary>
        /// <param name="documentSkinRepository">Repository of document skins</param>
        public DocumentSkinService(IDocumentSkinRepository documentSkinRepository)
        {
            _documentSkinRepository = documentSkinRepository;
        }

        /// <summary> Sets the provided skin as the default skin for a customer. </summary>
        /// <param name="skinId">Skin identifier.</param>
        public void SetDefault(Guid skinId)
        {
            // Any rule about clearing the previous default is left to the repository, because
            // nothing is checked here.
            _documentSkinRepository.SetDefault(skinId);
        }

        /// <summary> Sets the provided skin as the default skin for print of customer request.</summary>
        /// <param name="skinId">Skin identifier.</param>
        public void SetDefaultPDF(Guid skinId)
        {
            // The PDF default is stored separately from the default set by SetDefault, so the two
            // may name different skins.
            _documentSkinRepository.SetDefaultPDF(skinId);
        }
    }
}
