using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Reads, copies and lists themes for the old and new look.
    /// </summary>
    public interface IThemeService
    {
        /// <summary>
        /// Get theme parameters.
        /// </summary>
        /// <param name="themeId"></param>
        /// <param name="newLook">returns oldlook or new look parameters</param>
        /// <returns></returns>
        IDictionary<string, string> GetParameters(Guid? themeId, bool newLook);

        /// <summary>
        /// Creates a copy of the theme under the new name.
        /// </summary>
        void CopyTheme(Guid themeId, string name);

        /// <summary>
        /// Lists the themes for the selected look.
        /// </summary>
        ThemeInfo[] GetAvailableThemes(bool newLook);
    }
}
