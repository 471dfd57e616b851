// Stand-in for the application platform: the user experience configuration of the web client (themes).
using System;

namespace Valnonex.Auth.Contracts.Config
{
    public interface IUuxConfigManager
    {
        /// <summary>Drops the cached data of one theme, so the next request reads it again.</summary>
        void ResetThemesCache(Guid themeId);
    }
}
