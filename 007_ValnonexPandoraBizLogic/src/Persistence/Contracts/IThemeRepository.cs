using System;
using Valnonex.Pandora.Persistence.Contracts.Entities;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored themes (PDRThemeType).</summary>
    public interface IThemeRepository
    {
        /// <summary>The delivered default theme (IsDefault).</summary>
        ThemeRecord GetDefaultTheme();

        /// <summary>Makes a theme the active one of a look (the new look when newLook), clearing the flag on every other theme.</summary>
        void SetActive(Guid themeId, bool newLook);

        /// <summary>Makes a theme the fallback theme, clearing the flag on every other theme.</summary>
        void SetFallback(Guid themeId);
    }
}
