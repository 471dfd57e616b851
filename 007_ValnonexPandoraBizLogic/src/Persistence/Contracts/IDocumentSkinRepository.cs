using System;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored document skins (PDREmailSkinType).</summary>
    public interface IDocumentSkinRepository
    {
        /// <summary>Makes a skin the default (e-mail) skin, clearing the flag on every other skin.</summary>
        void SetDefault(Guid skinId);

        /// <summary>Makes a skin the default PDF skin, clearing the flag on every other skin.</summary>
        void SetDefaultPDF(Guid skinId);
    }
}
